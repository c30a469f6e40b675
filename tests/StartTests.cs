/*
 * Checks plugin start-up in a hosted game. It covers the plugin object, its logger name, its
 * bundle and the five game methods patched under its Harmony id. It covers registering the spawner
 * prefab with the network manager. It covers round start, which puts the chat and shop screens
 * under the HUD, hides them, spawns one NPC manager and loads nodes from the save. Bad saved
 * entries are logged, and start-up goes on.
 */
using System.IO;
using System.Linq;
using DrameTec;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BepInExCreatesThePluginWhichLoadsItsBundleAndPatches()
	{
		Host.Start("Start1");

		Assert.Same(Plugin.instance, Object.FindObjectOfType<Plugin>());
		Assert.Equal("ObleDor - NPC API", Plugin.mls.SourceName);
		Assert.NotNull(Plugin.bundle.LoadAsset<AudioClip>("Assets/LorrolorNPC/Audio/PurchaseSFX.ogg"));
		// The methods patched under the plugin's id, named as Type.Method and sorted, must be
		// exactly these five.
		Assert.Equal(
			new[] { "GameNetworkManager.SaveGameValues", "GameNetworkManager.Start", "HUDManager.CloseSpecialMenus", "HUDManager.Start", "StartOfRound.Start" },
			Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains("ObleDor.NPCAPI")).Select(m => m.DeclaringType.Name + "." + m.Name).Order());
	}

	[Fact]
	public void GameNetworkManagerStartRegistersTheSpawnerPrefab()
	{
		Host.Start("Start2");

		Assert.Contains(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/MMNPCSpawn.prefab"), NetworkManager.Singleton.prefabs);
	}

	[Fact]
	public void RoundStartPutsTheScreensUnderTheHudSpawnsTheManagerAndLoadsSavedNodes()
	{
		// A quest from an ad hoc bundle, loaded before the host starts, is picked up as well, so
		// the quest list holds it next to the sample's Quest.
		Host.Bundle("{ \"Assets/AQuest.asset\": { \"type\": \"DrameTec.NPCQuestNode\" } }").LoadAsset<NPCQuestNode>("Assets/AQuest.asset");
		// The file is cleared by hand and given ES3 entries, then the host starts with fresh:
		// false so they are read. The key Quest marks the quest claimed, and Quest.Condition0
		// holds the first condition's progress as a short.
		File.Delete(Path.Combine(System.AppContext.BaseDirectory, "Start3"));
		ES3.Save("Quest", true, "Start3");
		ES3.Save("Quest.Condition0", (short)2, "Start3");

		Host.Start("Start3", fresh: false);

		Transform hud = HUDManager.Instance.HUDContainer.transform;
		Assert.Same(hud, NPCChat.Instance.transform.parent);
		Assert.Same(hud, NPCShop.Instance.transform.parent);
		Assert.False(NPCChat.Instance.gameObject.activeSelf);
		Assert.False(NPCShop.Instance.gameObject.activeSelf);
		Assert.Same(Object.FindObjectOfType<Terminal>(), NPCManager.Instance.terminal);
		// Exactly one spawned network object carries the NPCManager.
		Assert.Single(NetworkManager.Singleton.spawned.Values, spawned => spawned.GetComponent<NPCManager>() != null);
		Assert.Equal(new[] { "AQuest", "Quest" }, NPCManager.quests.Select(q => q.name));
		Assert.True(Host.Node<NPCQuestNode>("Quest").claimed);
		Assert.Equal(2, Host.Node<NPCQuestNode>("Quest").conditions[0].progress);
	}

	[Fact]
	public void ABrokenSaveEntryIsLoggedAndTheRoundGoesOn()
	{
		NPCChatSaveNode broken = Host.Bundle("{ \"Assets/Broken.asset\": { \"type\": \"DrameTec.NPCChatSaveNode\", \"fields\": { \"allResponses\": [\"@Assets/Back.asset\"] } }, " +
			"\"Assets/Back.asset\": { \"type\": \"DrameTec.NPCChatNode\" } }").LoadAsset<NPCChatSaveNode>("Assets/Broken.asset");
		File.Delete(Path.Combine(System.AppContext.BaseDirectory, "Start4"));
		// Both entries hold a string where a list of responses is expected, so loading Welcome
		// fails with the logged error.
		ES3.Save("Welcome", "not a list", "Start4");
		ES3.Save("Broken", "not a list", "Start4");

		string log = Host.Logged(() => Host.Start("Start4", fresh: false));

		Assert.Contains("[Error  :ObleDor - NPC API] Error while loading NPC chat node data for Welcome. Aborting to prevent save break.", log);
		// Start-up carried on past the error: the manager and the chat screen exist.
		Assert.NotNull(NPCManager.Instance);
		Assert.NotNull(NPCChat.Instance);
		// The broken node ends up with all of its responses.
		Assert.Equal(broken.allResponses, broken.responses);
	}
}
