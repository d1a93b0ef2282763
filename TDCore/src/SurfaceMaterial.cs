namespace TDCore
{
	/// <summary>
	/// What a hit body is made of, for the impact sound: World reports metal hits as STONE and
	/// straw hits as WOOD; GRASS makes no sound.
	/// </summary>
	public static class SurfaceMaterial
	{
		public const byte WOOD = 0;
		public const byte STONE = 1;
		public const byte GRASS = 2;
	}
}
