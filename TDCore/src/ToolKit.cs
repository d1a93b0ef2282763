using System;
using System.Collections.Generic;

namespace TDCore
{
	/// <summary>
	/// The services of the running program: the graphics system and the resource manager. The
	/// platform layer sets Graphics and registers the loaders before the game starts.
	/// </summary>
	public static class ToolKit
	{
		public static GraphicsSystem Graphics;

		/// <summary>
		/// Loads each file once per group and keeps it until the group, or the file, is unloaded.
		/// A file is read by the loader registered for the type asked for, from its path under
		/// ApplicationBase.Path.
		/// </summary>
		public static class ResourceManager
		{
			private static Dictionary<string, Dictionary<string, Resource>> groups_ = new Dictionary<string, Dictionary<string, Resource>>();
			private static Dictionary<Type, IResourceLoader> loaders_ = new Dictionary<Type, IResourceLoader>();

			public static void RegisterLoader(Type type, IResourceLoader loader)
			{
				loaders_[type] = loader;
			}

			/// <summary>
			/// The parameters go to the loader as they are. A type with no loader throws; a missing
			/// or unreadable file throws from the loader.
			/// </summary>
			public static T Load<T>(string group, string file, params object[] parameters) where T : Resource
			{
				Dictionary<string, Resource> resources;
				if (!groups_.TryGetValue(group, out resources))
				{
					resources = new Dictionary<string, Resource>();
					groups_[group] = resources;
				}

				Resource resource;
				if (!resources.TryGetValue(file, out resource))
				{
					IResourceLoader loader;
					if (!loaders_.TryGetValue(typeof(T), out loader))
					{
						throw new InvalidOperationException("No loader for " + typeof(T).Name + " to load " + file);
					}
					resource = loader.Load(System.IO.Path.Combine(ApplicationBase.Path, file), parameters);
					resource.Name = file;
					resource.Group = group;
					resources[file] = resource;
				}
				return (T)resource;
			}

			/// <summary>
			/// Does nothing when the group does not hold this resource.
			/// </summary>
			public static void Unload(string group, Resource resource)
			{
				Dictionary<string, Resource> resources;
				Resource loaded;
				if (groups_.TryGetValue(group, out resources) &&
					resources.TryGetValue(resource.Name, out loaded) && loaded == resource)
				{
					resources.Remove(resource.Name);
					resource.Dispose();
				}
			}

			public static void UnloadResourceGroup(string group)
			{
				Dictionary<string, Resource> resources;
				if (groups_.TryGetValue(group, out resources))
				{
					groups_.Remove(group);
					foreach (Resource resource in resources.Values)
					{
						resource.Dispose();
					}
				}
			}
		}
	}
}
