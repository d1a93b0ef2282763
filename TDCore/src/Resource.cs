namespace TDCore
{
	/// <summary>
	/// ToolKit.ResourceManager sets Name (the file) and Group when it loads one.
	/// </summary>
	public abstract class Resource
	{
		public string Name;
		public string Group;

		public virtual void Dispose()
		{
		}
	}
}
