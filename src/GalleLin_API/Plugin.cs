/*
 * Plugin entry point for the mod. On Awake it first invokes, with no target or arguments, each
 * non-public method in this assembly that carries RuntimeInitializeOnLoadMethod. It then stores
 * the instance and logger, loads the asset bundle that sits beside the assembly, and finally
 * applies the Harmony patches declared in HarmonyPatches.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace DrameTec
{
	[BepInPlugin(GUID, NAME, VERSION)]
	public class Plugin : BaseUnityPlugin
	{
		const string GUID = "ObleDor.NPCAPI", NAME = "ObleDor - NPC API", VERSION = "1.2.0";
		public const string NAMESPACE = "lorrolornpcapi";
		readonly Harmony harmony = new Harmony(GUID);
		internal static ManualLogSource mls;
		public static AssetBundle bundle;

		public static Plugin instance;

		private void Awake()
		{
			Type[] types = Assembly.GetExecutingAssembly().GetTypes();
			foreach (Type type in types)
			{
				MethodInfo[] methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
				foreach (MethodInfo method in methods)
				{
					object[] attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);
					if (attributes.Length > 0)
					{
						method.Invoke(null, null);
					}
				}
			}

			instance = this;
			mls = BepInEx.Logging.Logger.CreateLogSource(NAME);
			mls = Logger;
			// The bundle file is named by NAMESPACE and sits in the plugin's own folder;
			// NPCShop.Awake loads its purchase sound from this bundle, so it must be loaded first.
			string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), NAMESPACE);
			bundle = AssetBundle.LoadFromFile(path);
			harmony.PatchAll(typeof(HarmonyPatches));
		}
	}
}
