namespace TDCore
{
	/// <summary>
	/// The shared group names; screens also pass group names of their own.
	/// </summary>
	public static class ResourceGroup
	{
		public const string General = "General";
		public const string Game = "Game";
		public const string Level = "Level";
	}
}
