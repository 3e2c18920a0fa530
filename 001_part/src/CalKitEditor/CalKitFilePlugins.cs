using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CalKitEditor
{
	/// <summary>
	/// The registry of cal kit file-format plugins shared by the editor and the native host.
	/// </summary>
	public class CalKitFilePlugins
	{
		public static readonly CalKitFilePlugins Instance = new CalKitFilePlugins();

		public List<ICalKitFileFormat> Plugins { get; } = new List<ICalKitFileFormat>();

		public PluginHost.EMExecutionEnvironment ExecutionEnvironment { get; set; }

		/// <summary>
		/// Adds an instance of each concrete ICalKitFileFormat class of the assembly that has a
		/// public parameterless constructor; false when the assembly cannot be loaded.
		/// </summary>
		public bool LoadCalKitFilePluginsFromAssembly(string path)
		{
			try
			{
				foreach (Type type in Assembly.LoadFrom(path).GetTypes())
				{
					if (typeof(ICalKitFileFormat).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
					{
						Plugins.Add((ICalKitFileFormat)Activator.CreateInstance(type));
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Loads each assembly (.dll, .exe) of the folder; false when the folder does not exist or
		/// one of them cannot be loaded.
		/// </summary>
		public bool LoadCalKitFilePluginsFromDirectory(string directory)
		{
			if (!Directory.Exists(directory))
			{
				return false;
			}
			bool loaded = true;
			foreach (string path in Directory.GetFiles(directory))
			{
				string extension = Path.GetExtension(path).ToLowerInvariant();
				if (extension == ".dll" || extension == ".exe")
				{
					loaded &= LoadCalKitFilePluginsFromAssembly(path);
				}
			}
			return loaded;
		}
	}
}
