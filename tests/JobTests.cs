/*
 * Plays the example NPC through the plugin's chat, shop, quest, reward, unlock and save paths, and
 * checks the shown texts, credits, quota, held items and ES3 entries. Each test starts a host on
 * its own save file name, so Host.Start wipes only that file. A test of saving saves the game,
 * starts a second host on another file to show the state is reset, then restarts the first with
 * fresh: false to show it is loaded back. Node assets come from the one shared sample bundle, so a
 * reference taken before a restart sees what each later start puts into it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameTec;
using GameNetcodeStuff;
using UnityEngine;
using Xunit;

public class JobTests
{
	const string welcome = "Welcome to my stall, traveller. What brings you here?";
	static PlayerControllerB Player => GameNetworkManager.Instance.localPlayerController;
	static Terminal Terminal => Object.FindObjectOfType<Terminal>();
	/// <summary>
	/// Scrap spawned by the round manager, found under its container; tests look here for
	/// purchases, trades and rewards placed beside the NPC.
	/// </summary>
	static GrabbableObject[] Appeared => RoundManager.Instance.spawnedScrapContainer.GetComponentsInChildren<GrabbableObject>();
	/// <summary>
	/// Names of the NPC's descendant transforms. Skip(1) drops the NPC's own transform, which
	/// GetComponentsInChildren lists first.
	/// </summary>
	static string[] Shows(NPC npc) => npc.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.gameObject.name).ToArray();

	/// <summary>
	/// Response 1 of the welcome node is "Show me your wares.", so this ends in the open shop.
	/// </summary>
	static NPC OpenShop(string saveFile)
	{
		NPC npc = Host.Start(saveFile);
		npc.Welcome();
		NPCChat.Instance.Respond(1);
		return npc;
	}

	[Fact]
	public void TalkingClosesOtherMenusAndOpensTheChatWithTheNPCsNameAndWelcome()
	{
		NPC npc = OpenShop("Talk");

		// A second Welcome while the shop is open must close the shop and open the chat again.
		npc.Welcome();

		Assert.False(NPCShop.Instance.gameObject.activeSelf);
		// The texts run as name, message, up to four responses, then the page number; the other
		// three welcome responses are on page 1.
		Assert.Equal(new[] { "Gallen", welcome, "Do you need anything?", "Show me your wares.", "Who are you?", "Tell me about this moon.", "0" }, Host.Shown(NPCChat.Instance));
		RectTransform box = (RectTransform)NPCChat.Instance.nameBox.transform.parent;
		Assert.Equal(new Vector2(65, 0), box.sizeDelta);
		Assert.Equal(new Vector2(-275, 120), box.anchoredPosition);
		// The scrap spawn point is the NPC's position (10, 0, 5) moved by (0, 1, 2).
		Assert.Equal(new Vector3(10, 1, 7), NPCShop.Instance.spawnScrapPos);
		Assert.Equal(Animator.StringToHash("Talk"), npc.GetComponent<Animator>().state);
		Assert.True(Player.inSpecialMenu);
	}

	[Fact]
	public void DialogueTypesEachNodePagesItsResponsesAndClosesOnANodeWithoutResponses()
	{
		NPC npc = Host.Start("Dialogue");
		npc.Welcome();

		NPCChat.Instance.Page(true);
		Assert.Equal(new[] { "Gallen", welcome, "How is the weather?", "Your stall looks bare.", "Goodbye.", "1" }, Host.Shown(NPCChat.Instance));
		NPCChat.Instance.Page(false);
		NPCChat.Instance.Respond(2);
		Assert.Equal(new[] { "Gallen", "I am Gallen. I trade in secrets too; ask me about them.", "Back.", "0" }, Host.Shown(NPCChat.Instance));
		TMPro.TMP_Text message = NPCChat.Instance.GetComponentsInChildren<TMPro.TMP_Text>()[1];
		// The message is expected to be fully typed out by now.
		Assert.Equal(message.text.Length, message.maxVisibleCharacters);
		// "Back." returns to the welcome node. Its response 3, about the moon, leads to a node
		// with no responses, which closes the chat and takes the player out of the menu.
		NPCChat.Instance.Respond(0);
		NPCChat.Instance.Respond(3);
		Assert.False(NPCChat.Instance.gameObject.activeSelf);
		Assert.False(Player.inSpecialMenu);

		npc.Welcome();
		// The game's close-all-menus method is one the plugin patches, and it closes the chat as
		// well.
		HUDManager.Instance.CloseSpecialMenus();
		Assert.False(NPCChat.Instance.gameObject.activeSelf);
	}

	[Fact]
	public void AResponseChosenOnTheSecondPageLeadsToItsOwnNode()
	{
		Host.Start("Page").Welcome();

		NPCChat.Instance.Page(true);
		// Index 0 on page 1 picks "How is the weather?", not the first response of page 0.
		NPCChat.Instance.Respond(0);

		Assert.Contains("Eclipsed, by the look of it. Stay inside.", Host.Shown(NPCChat.Instance));
	}

	[Fact]
	public void AShopNodeOpensTheShopWithItsListsFiveAPage()
	{
		OpenShop("Shop");

		Assert.False(NPCChat.Instance.gameObject.activeSelf);
		// First the buy list with five entries and page 0, then the sell list, its page and quota
		// note, then the trade list, its page and note.
		Assert.Equal(new[] { "[ 30 Credits -> Shovel ]", "[ 15 Credits -> Flashlight ]", "[ 5 Credits -> Key ]", "[ 12 Credits -> Walkie-talkie ]", "[ 25 Credits -> Stun grenade ]", "0",
			"[ Shovel -> 80% Value ]", "[ Gold bar -> 150% Value ]", "0", "Progresses Quota!", "[ Key -> Flashlight ]", "0", "Does NOT Progress Quota!" }, Host.Shown(NPCShop.Instance));
		// Paging the buy list shows page 1 with the Gold bar, while the sell list stays as it was.
		NPCShop.Instance.BuyPage(true);
		Assert.Equal(new[] { "[ 90 Credits -> Gold bar ]", "1", "[ Shovel -> 80% Value ]" }, Host.Shown(NPCShop.Instance).Take(3));
	}

	[Fact]
	public void BuyingSpawnsTheItemAtTheNPCAndTakesTheCredits()
	{
		OpenShop("Buy");

		NPCShop.Instance.Buy(0);

		GrabbableObject shovel = Assert.Single(Appeared);
		Assert.Equal("Shovel", shovel.itemProperties.itemName);
		// The bought item gets a random scrap value; the test only bounds it to 20 through 39.
		Assert.InRange(shovel.scrapValue, 20, 39);
		Assert.Equal(new Vector3(10, 1, 7), shovel.transform.position);
		// From the 60 credits the host starts with, the 30-credit Shovel leaves 30.
		Assert.Equal(30, Terminal.groupCredits);
		// Exactly one sound, the plugin's purchase clip, goes through the HUD's UI audio.
		Assert.Equal(Plugin.bundle.LoadAsset<AudioClip>("Assets/LorrolorNPC/Audio/PurchaseSFX.ogg"), Assert.Single(HUDManager.Instance.UIAudio.played));
	}

	[Fact]
	public void SellingTheHeldItemGivesCreditsAndQuota()
	{
		OpenShop("Sell");
		Host.Hold("Shovel", 40);

		NPCShop.Instance.Sell(0);

		// A Shovel worth 40 sold at 80% gives 32. That is added to the 60 credits, giving 92, and
		// to the quota.
		Assert.Equal(92, Terminal.groupCredits);
		Assert.Equal(32, TimeOfDay.Instance.quotaFulfilled);
		Assert.False(Player.isHoldingObject);
		// The sold item is destroyed, not just dropped.
		Assert.Null(Object.FindObjectOfType<GrabbableObject>());
	}

	[Fact]
	public void TradingTheHeldItemGivesTheOtherItem()
	{
		OpenShop("Trade");
		Host.Hold("Key", 5);

		NPCShop.Instance.Trade(0);

		Assert.Equal("Flashlight", Assert.Single(Appeared).itemProperties.itemName);
		Assert.False(Player.isHoldingObject);
		// A trade changes neither quota nor credits.
		Assert.Equal(0, TimeOfDay.Instance.quotaFulfilled);
		Assert.Equal(60, Terminal.groupCredits);
	}

	[Fact]
	public void ShopMistakesShowATipAndChangeNothing()
	{
		OpenShop("Mistakes");
		Host.Hold("Flashlight", 10);

		// Page 1's first entry is the 90-credit Gold bar, more than the 60 credits held. The held
		// Flashlight is neither the Shovel to sell nor the Key to trade.
		NPCShop.Instance.BuyPage(true);
		NPCShop.Instance.Buy(0);
		Assert.Equal("Not enough credits!", HUDManager.Instance.tipsPanelBody);
		NPCShop.Instance.Sell(0);
		Assert.Equal("Not holding sell item!", HUDManager.Instance.tipsPanelBody);
		NPCShop.Instance.Trade(0);
		Assert.Equal("Not holding trade item!", HUDManager.Instance.tipsPanelBody);

		// None of the three failed actions changed credits, quota or the held item, or spawned
		// anything.
		Assert.Equal(60, Terminal.groupCredits);
		Assert.Equal(0, TimeOfDay.Instance.quotaFulfilled);
		Assert.Equal("Flashlight", Player.currentlyHeldObjectServer.itemProperties.itemName);
		Assert.Empty(Appeared);
	}

	[Fact]
	public void AQuestProgressesCompletesIsClaimedOnceAndIsSaved()
	{
		NPC npc = Host.Start("Quest");
		NPCQuestNode quest = Host.Node<NPCQuestNode>("Quest");
		// Two rounds, each handing in a shovel worth 30, bring the quest condition to a progress
		// of 2.
		for (int i = 0; i < 2; i++)
		{
			Host.Hold("Shovel", 30);
			npc.Welcome();
			// Holding a shovel puts the quest response ahead of the usual ones.
			Assert.Equal(new[] { "Here is a shovel.", "Do you need anything?" }, Host.Shown(NPCChat.Instance).Skip(2).Take(2));
			NPCChat.Instance.Respond(0);
			Assert.False(Player.isHoldingObject);
		}
		npc.Welcome();
		// After two hand-ins the quest offers its claim response, which puts a Gold bar in the
		// player's hands.
		Assert.Equal("About those shovels...", Host.Shown(NPCChat.Instance)[2]);
		NPCChat.Instance.Respond(0);
		Assert.Equal("Gold bar", Player.currentlyHeldObjectServer.itemProperties.itemName);
		npc.Welcome();
		// Once the quest is claimed, its response is gone and the welcome list starts as usual.
		Assert.Equal("Show me your wares.", Host.Shown(NPCChat.Instance)[2]);
		GameNetworkManager.Instance.SaveGameValues();

		// Quest2 is a fresh file, so the same quest asset is reset. Reopening Quest without
		// deleting it restores the claim and the progress.
		Host.Start("Quest2");
		Assert.False(quest.claimed);
		Assert.Equal(0, quest.conditions[0].progress);
		Host.Start("Quest", fresh: false);
		Assert.True(quest.claimed);
		Assert.Equal(2, quest.conditions[0].progress);
	}

	[Fact]
	public void ARewardGoesIntoTheHandsOrBesideTheNPCWhenTheyAreFull()
	{
		Host.Start("Reward").Welcome();
		NPCChatRewardNode reward = Host.Node<NPCChatRewardNode>("QuestReward");

		reward.GiveItem();
		GrabbableObject gold = Player.currentlyHeldObjectServer;
		Assert.Equal("Gold bar", gold.itemProperties.itemName);
		// The Gold bar's random value is bounded to 60 through 89, and it raises the carry weight
		// to 1.5.
		Assert.InRange(gold.scrapValue, 60, 89);
		Assert.Equal(1.5f, Player.carryWeight);

		// Three keys on top of the Gold bar fill the hands, so the next reward is spawned beside
		// the NPC at the scrap spawn point (10, 1, 7).
		for (int i = 0; i < 3; i++)
			Host.Hold("Key", 5);
		reward.GiveItem();
		GrabbableObject spawned = Appeared.Single(item => !Player.ItemSlots.Contains(item));
		Assert.Equal("Gold bar", spawned.itemProperties.itemName);
		Assert.Equal(new Vector3(10, 1, 7), spawned.transform.position);
	}

	[Fact]
	public void ALockedResponseShowsOnceUnlockedAndTheLockIsSaved()
	{
		NPC npc = Host.Start("Locks");
		NPCChatSaveNode node = Host.Node<NPCChatSaveNode>("Welcome");
		NPCChatNode secret = Host.Node<NPCChatNode>("Secret");
		// The secret response starts locked.
		Assert.DoesNotContain(secret, node.responses);

		npc.Welcome();
		// Going to Gallen's node and back again unlocks the secret response, which then shows on
		// page 1.
		NPCChat.Instance.Respond(2);
		NPCChat.Instance.Respond(0);
		NPCChat.Instance.Page(true);
		Assert.Contains("What secrets?", Host.Shown(NPCChat.Instance));
		GameNetworkManager.Instance.SaveGameValues();

		Host.Start("Locks2");
		Assert.DoesNotContain(secret, node.responses);
		Host.Start("Locks", fresh: false);
		Assert.Contains(secret, node.responses);
	}

	[Fact]
	public void UnlockedObjectsShowOnTheNPCAndAreSaved()
	{
		NPC npc = Host.Start("Unlock");
		// Only the counter shows before anything is unlocked.
		Assert.Equal(new[] { "Counter" }, Shows(npc));

		npc.Welcome();
		// This response unlocks two objects. Banner keeps its name, while the "(Clone)" suffix
		// shows that Lantern was instantiated.
		NPCChat.Instance.Respond(5);
		Assert.Equal(new[] { "Counter", "Banner", "Lantern(Clone)" }, Shows(npc));
		GameNetworkManager.Instance.SaveGameValues();

		Assert.Equal(new[] { "Counter" }, Shows(Host.Start("Unlock2")));
		Assert.Equal(new[] { "Counter", "Banner", "Lantern(Clone)" }, Shows(Host.Start("Unlock", fresh: false)));
	}

	[Fact]
	public void AnUnsaveableNPCNodeRecordsNothing()
	{
		Host.Start("Unsaveable");
		// A node built from an ad hoc bundle is not registered for saving, so unlocking records
		// nothing and does not add it to saveNPCs.
		NPCNode plain = Host.Bundle("{ \"Assets/Plain.asset\": { \"type\": \"DrameTec.NPCNode\" } }").LoadAsset<NPCNode>("Assets/Plain.asset");

		plain.UnlockObject(0);

		Assert.Empty(plain.unlockedObjects);
		Assert.DoesNotContain(plain, NPCManager.saveNPCs);
	}

	[Fact]
	public void SavingTheGameSavesEveryNodeAndLogsInsteadOfThrowing()
	{
		Host.Start("Save");
		GameNetworkManager.Instance.SaveGameValues();
		// ES3 keys are the node names inside the save file: Welcome's saved responses, the
		// unclaimed quest, and Stall's empty unlock list.
		Assert.Equal(new[] { 5 }, ES3.Load<List<int>>("Welcome", "Save"));
		Assert.False(ES3.Load<bool>("Quest", "Save"));
		Assert.Empty(ES3.Load<List<int>>("Stall", "Save"));

		// fresh: false is needed here, because File.Delete throws DirectoryNotFoundException for a
		// path in a missing folder. Saving to that path then fails for each node, and each failure
		// is logged.
		Host.Start(Path.Combine("missing", "Save"), fresh: false);
		string log = Host.Logged(GameNetworkManager.Instance.SaveGameValues);
		Assert.Contains("Error while saving NPC chat node data for Welcome.", log);
		Assert.Contains("Error while saving NPC quest node for Quest.", log);
	}

	[Fact]
	public void TheHostAnswersAJoiningClientsRequestsWithItsState()
	{
		NPC npc = Host.Start("Join");
		npc.Welcome();
		NPCChat.Instance.Respond(2);
		NPCChatSaveNode node = Host.Node<NPCChatSaveNode>("Welcome");
		NPCQuestNode quest = Host.Node<NPCQuestNode>("Quest");
		quest.Progress(0);
		// The host's state is changed and the response list cleared. Each ServerRpc, given the
		// node's index in the manager's static list, must put the node back to the host's state.
		node.responses.Clear();

		NPCManager.Instance.ChatServerRpc(NPCManager.savedResponses.IndexOf(node));
		NPCManager.Instance.QuestServerRpc(NPCManager.quests.IndexOf(quest));
		NPCManager.Instance.NPCServerRpc(NPCManager.saveNPCs.IndexOf(Host.Node<NPCNode>("Stall")));

		// The secret unlocked through Gallen's node counts, so every response comes back.
		Assert.Equal(node.allResponses, node.responses);
		Assert.Equal(1, quest.conditions[0].progress);
		Assert.Empty(Host.Node<NPCNode>("Stall").unlockedObjects);
	}
}
