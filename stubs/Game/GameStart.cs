// Stand-in for how Lethal Company starts a hosted game: BepInEx loads the plugins, the menu scene's
// GameNetworkManager starts and hosts, then the game scene's objects wake and start (StartOfRound first).
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using GameNetcodeStuff;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Root objects left over from an earlier Host are destroyed, except the plugin manager. A frame
/// runs before StartHost so that the managers have started, and a last frame starts the scene
/// objects.
/// </summary>
public static class GameStart
{
	public static void Host(Assembly plugins, AllItemsList items, string saveFile = "LCSaveFile1")
	{
		Chainloader.Start(plugins);
		foreach (GameObject old in GameObject.live.Where(g => g.transform.parent == null && g != Chainloader.ManagerObject).ToArray())
			Object.Destroy(old);

		GameObject menu = new GameObject("NetworkManager");
		NetworkManager network = menu.AddComponent<NetworkManager>();
		GameNetworkManager game = menu.AddComponent<GameNetworkManager>();
		game.currentSaveFileName = saveFile;
		MonoBehaviour.Frame();
		game.isHostingGame = network.StartHost();

		new GameObject("StartOfRound").AddComponent<StartOfRound>().allItemsList = items;
		HUDManager hud = new GameObject("HUDManager").AddComponent<HUDManager>();
		hud.HUDContainer = new GameObject("HUDContainer");
		hud.UIAudio = hud.gameObject.AddComponent<AudioSource>();
		new GameObject("Terminal").AddComponent<Terminal>().groupCredits = 60;
		new GameObject("TimeOfDay").AddComponent<TimeOfDay>();
		new GameObject("RoundManager").AddComponent<RoundManager>().spawnedScrapContainer = new GameObject("SpawnedScrap").transform;
		GameObject player = new GameObject("Player");
		player.AddComponent<NetworkObject>();
		game.localPlayerController = player.AddComponent<PlayerControllerB>();
		game.localPlayerController.localItemHolder = new GameObject("LocalItemHolder").transform;
		game.localPlayerController.cursorIcon = new GameObject("CursorIcon").AddComponent<Image>();
		game.localPlayerController.cursorTip = new GameObject("CursorTip").AddComponent<TMP_Text>();
		player.GetComponent<NetworkObject>().Spawn();
		MonoBehaviour.Frame();
	}
}
