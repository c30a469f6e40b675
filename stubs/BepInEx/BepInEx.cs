// Stand-in for BepInEx: the plugin attribute and base class, its log sources, and the chainloader that
// creates each plugin of an assembly once, on an object that outlives the game's scenes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
	/// <summary>
	/// The chainloader attaches every BepInPlugin class of an assembly to one shared manager
	/// object, skipping any assembly it has already loaded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public string GUID { get; }
		public string Name { get; }
		public string Version { get; }

		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}
	}

	public class BaseUnityPlugin : MonoBehaviour
	{
		protected Logging.ManualLogSource Logger { get; }

		protected BaseUnityPlugin() => Logger = Logging.Logger.CreateLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
	}
}

namespace BepInEx.Bootstrap
{
	public static class Chainloader
	{
		static readonly List<Assembly> loaded = new List<Assembly>();
		internal static GameObject ManagerObject;

		internal static void Start(Assembly plugins)
		{
			if (loaded.Contains(plugins))
				return;
			loaded.Add(plugins);
			ManagerObject ??= new GameObject("BepInEx_Manager");
			foreach (Type type in plugins.GetTypes())
				if (type.IsDefined(typeof(BepInPlugin)))
					ManagerObject.AddComponent(type);
		}
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		public string SourceName { get; }

		public ManualLogSource(string sourceName) => SourceName = sourceName;

		/// <summary>
		/// Prints directly to the console; BepInEx's log source passes its entries to its
		/// listeners.
		/// </summary>
		public void LogError(object data) => Console.WriteLine("[Error  :" + SourceName + "] " + data);
	}

	public static class Logger
	{
		public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
	}
}
