// The host's part: the game starts with the NPC API as its BepInEx plugin; BUNDLE is loaded as a mod using the
// API loads its own, and its NPC is spawned; the player's actions come from standard input, one a line, and
// after each the example prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameTec;
using GameNetcodeStuff;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Object = UnityEngine.Object;

// Drives a hosted game from the console: it loads the bundle, hosts with the plugin assembly and
// the bundle's item list, spawns the NPC, then reads commands until input ends or a line is
// "quit". A known command calls into the chat, shop, HUD or save code, and when it completes Show
// prints what the player now sees; an unknown or failing command prints only the usage. Click and
// Next are local functions inside the loop because they read the current line's words.
const string usage = "usage: talk | respond N | page next|prev | buy N | sell N | trade N | buypage|sellpage|tradepage next|prev | hold ITEM VALUE | close | save | quit";
// A path in args[0] replaces the default bundle file beside the program.
AssetBundle bundle = AssetBundle.LoadFromFile(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "samplebundle"));
GameObject prefab = bundle.LoadAsset<GameObject>("Assets/Example/NPC.prefab");
// Hosting must come first, because it makes the network manager that Spawn uses and the player
// read below.
GameStart.Host(typeof(Plugin).Assembly, bundle.LoadAsset<AllItemsList>("Assets/Game/AllItemsList.asset"));
NPC npc = Object.Instantiate(prefab, new Vector3(10, 0, 5), Quaternion.identity).GetComponent<NPC>();
npc.NetworkObject.Spawn();
PlayerControllerB player = GameNetworkManager.Instance.localPlayerController;
// Holds the scrap that Show has already reported; Add returns false for one seen before, so each
// is printed once.
HashSet<GrabbableObject> appeared = new HashSet<GrabbableObject>();
Show();

// A blank line has no words, so FirstOrDefault gives null and the default case prints the usage.
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try
	{
		switch (words.FirstOrDefault())
		{
			case "talk": npc.Welcome(); break;
			case "respond": Click(NPCChat.Instance.responseSelect, NPCChat.Instance.Respond); break;
			case "page": NPCChat.Instance.Page(Next()); break;
			case "buy": Click(NPCShop.Instance.buySelect, NPCShop.Instance.Buy); break;
			case "sell": Click(NPCShop.Instance.sellSelect, NPCShop.Instance.Sell); break;
			case "trade": Click(NPCShop.Instance.tradeSelect, NPCShop.Instance.Trade); break;
			case "buypage": NPCShop.Instance.BuyPage(Next()); break;
			case "sellpage": NPCShop.Instance.SellPage(Next()); break;
			case "tradepage": NPCShop.Instance.TradePage(Next()); break;
			// Every word between the first and the last forms the item name, so "hold Gold bar 40"
			// holds "Gold bar" worth 40.
			case "hold": Hold(string.Join(' ', words[1..^1]), int.Parse(words[^1])); break;
			case "close": HUDManager.Instance.CloseSpecialMenus(); break;
			case "save": GameNetworkManager.Instance.SaveGameValues(); break;
			default: Console.WriteLine(usage); continue;
		}
	}
	catch (Exception e)
	{
		// GetBaseException reports the innermost error, such as the one that a reflected call
		// wraps.
		Console.WriteLine("error: " + e.GetBaseException().Message);
		Console.WriteLine(usage);
		continue;
	}
	Show();

	// The player can only press a button that the screen shows.
	void Click(TMP_Text[] buttons, Action<int> press)
	{
		int button = int.Parse(words[1]);
		// With three buttons, "buy 3" or the index of a hidden button throws here, before the shop
		// is called.
		if (button < 0 || button >= buttons.Length || !buttons[button].transform.parent.gameObject.activeInHierarchy)
			throw new ArgumentException("button " + button + " is not on the screen");
		press(button);
	}

	// Any word other than next or prev throws, and the catch prints "error: next or prev".
	bool Next() => words[1] == "next" || (words[1] == "prev" ? false : throw new FormatException("next or prev"));
}

void Hold(string itemName, int value)
{
	Item item = StartOfRound.Instance.allItemsList.itemsList.Find(i => i.itemName == itemName) ?? throw new ArgumentException("no item " + itemName);
	NetworkObject held = Object.Instantiate(item.spawnPrefab, player.transform.position, Quaternion.identity).GetComponent<NetworkObject>();
	// Spawning gives the object the id through which the reference passed to GrabObjectClientRpc
	// finds it again.
	held.Spawn();
	held.GetComponent<GrabbableObject>().SetScrapValue(value);
	player.GrabObjectClientRpc(true, held);
}

void Show()
{
	foreach (MonoBehaviour screen in new MonoBehaviour[] { NPCChat.Instance, NPCShop.Instance })
		if (screen.gameObject.activeInHierarchy)
		{
			Console.WriteLine("[" + screen.gameObject.name + "]");
			foreach (TMP_Text text in screen.GetComponentsInChildren<TMP_Text>())
				Console.WriteLine("  " + text.gameObject.name + ": " + text.text);
		}
	GrabbableObject held = player.currentlyHeldObjectServer;
	Console.WriteLine("credits: " + Object.FindObjectOfType<Terminal>().groupCredits + "  quota: " + TimeOfDay.Instance.quotaFulfilled
		+ "  held: " + (held == null ? "nothing" : held.itemProperties.itemName + " (" + held.scrapValue + ")"));
	if (HUDManager.Instance.tipsPanelBody != "")
		Console.WriteLine("tip: " + HUDManager.Instance.tipsPanelHeader + " " + HUDManager.Instance.tipsPanelBody);
	// Clearing the body after printing shows each tip once, rather than after every later command.
	HUDManager.Instance.tipsPanelBody = "";
	foreach (GrabbableObject item in RoundManager.Instance.spawnedScrapContainer.GetComponentsInChildren<GrabbableObject>().Where(appeared.Add))
	{
		Vector3 at = item.transform.position;
		Console.WriteLine("appeared: " + item.itemProperties.itemName + " worth " + item.scrapValue + " at (" + at.x + ", " + at.y + ", " + at.z + ")");
	}
	// Skip(1) drops the NPC's own transform, which comes first, leaving only the objects beneath
	// it.
	Console.WriteLine("NPC shows: " + string.Join(", ", npc.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.gameObject.name)));
}
