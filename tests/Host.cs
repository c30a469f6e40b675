// Starts a hosted game through the game stand-in's start, with the plugin and the example's sample bundle,
// and spawns the sample NPC, as the example does.
using System;
using System.IO;
using System.Linq;
using DrameTec;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared setup for every test. The static fields load the sample bundle and the NPC prefab once
/// and keep them for the whole run. The tests share singletons such as NPCChat.Instance and
/// GameNetworkManager.Instance, and the assembly attribute above runs them one at a time.
/// </summary>
static class Host
{
	internal static readonly AssetBundle Sample = AssetBundle.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "samplebundle"));
	static readonly GameObject npc = Sample.LoadAsset<GameObject>("Assets/Example/NPC.prefab");

	/// <summary>
	/// With fresh true, the save file under the base directory is deleted first, so the host starts
	/// with no saved state. Pass false to read back what an earlier host saved. The NPC is then
	/// placed at (10, 0, 5) and spawned on the network.
	/// </summary>
	internal static NPC Start(string saveFile, bool fresh = true)
	{
		if (fresh)
			File.Delete(Path.Combine(AppContext.BaseDirectory, saveFile));
		GameStart.Host(typeof(Plugin).Assembly, Sample.LoadAsset<AllItemsList>("Assets/Game/AllItemsList.asset"), saveFile);
		NPC spawned = Object.Instantiate(npc, new Vector3(10, 0, 5), Quaternion.identity).GetComponent<NPC>();
		spawned.NetworkObject.Spawn();
		return spawned;
	}

	/// <summary>
	/// Loads an example asset by its name, for example "Quest" gives Assets/Example/Quest.asset.
	/// </summary>
	internal static T Node<T>(string name) where T : Object => Sample.LoadAsset<T>("Assets/Example/" + name + ".asset");

	/// <summary>
	/// Writes JSON that maps asset paths to a type and optional fields into a temp file and loads
	/// it as a bundle, so a test can build assets the sample bundle lacks.
	/// </summary>
	internal static AssetBundle Bundle(string json)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, json);
		return AssetBundle.LoadFromFile(path);
	}

	/// <summary>
	/// Spawns the named item with the given scrap value and has the local player grab it. A name
	/// missing from the list leaves item null, and the next line throws.
	/// </summary>
	internal static void Hold(string itemName, int value)
	{
		Item item = StartOfRound.Instance.allItemsList.itemsList.Find(i => i.itemName == itemName);
		NetworkObject held = Object.Instantiate(item.spawnPrefab, Vector3.zero, Quaternion.identity).GetComponent<NetworkObject>();
		held.Spawn();
		held.GetComponent<GrabbableObject>().SetScrapValue(value);
		GameNetworkManager.Instance.localPlayerController.GrabObjectClientRpc(true, held);
	}

	/// <summary>
	/// Gives the texts of every TMP_Text under the screen in hierarchy order, so a test can compare
	/// a whole screen as one array.
	/// </summary>
	internal static string[] Shown(MonoBehaviour screen) => screen.GetComponentsInChildren<TMP_Text>().Select(text => text.text).ToArray();

	/// <summary>
	/// Captures what the action writes to the console. The finally block puts the old writer back
	/// even if the action throws; the exception then passes on and the capture is lost.
	/// </summary>
	internal static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
