/*
 * Contract for producing a Resource from a string id plus optional extra arguments.
 */
namespace TDCore
{
	public interface IResourceLoader
	{
		Resource Load(string id, params object[] parameters);
	}
}
