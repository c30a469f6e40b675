// Stand-in for Lethal Company's own classes (Assembly-CSharp), holding just what the plugin reads, writes,
// calls and patches, with the game's plain behaviour; not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singletons set Instance in Awake; the player has four slots, a grab fills the first empty one
/// and despawning clears it, and other game calls only set fields or do nothing.
/// </summary>
public class Item : ScriptableObject
{
	public string itemName;
	public GameObject spawnPrefab;
	public int minValue;
	public int maxValue;
	public float weight = 1f;
}

public class AllItemsList : ScriptableObject
{
	public List<Item> itemsList;
}

public class GrabbableObject : NetworkBehaviour
{
	public Item itemProperties;
	public int scrapValue;
	public bool heldByPlayerOnServer;
	public Transform parentObject;

	public void SetScrapValue(int setValueTo) => scrapValue = setValueTo;

	// One process is one client: there is no other owner to hand the prop to.
	public void ChangeOwnershipOfPropServerRpc(ulong newOwnerClientId)
	{
	}

	// The client's side of a grab is its animation and sound, which this stand-in does not play.
	public void GrabItemOnClient()
	{
	}
}

public class InteractTrigger : MonoBehaviour
{
}

public class Terminal : NetworkBehaviour
{
	public int groupCredits;
}

public class TimeOfDay : NetworkBehaviour
{
	public static TimeOfDay Instance { get; private set; }
	public int quotaFulfilled;

	void Awake() => Instance = this;
}

public class RoundManager : NetworkBehaviour
{
	public static RoundManager Instance { get; private set; }
	public Transform spawnedScrapContainer;

	void Awake() => Instance = this;
}

public class StartOfRound : NetworkBehaviour
{
	public static StartOfRound Instance { get; private set; }
	public AllItemsList allItemsList;

	void Awake() => Instance = this;

	void Start()
	{
	}
}

public class HUDManager : NetworkBehaviour
{
	public static HUDManager Instance { get; private set; }
	public GameObject HUDContainer;
	public AudioSource UIAudio;
	public string tipsPanelHeader;
	public string tipsPanelBody;

	void Awake() => Instance = this;

	void Start()
	{
	}

	/// <summary>
	/// Here it only stores the header and body and ignores isWarning, useSave and prefsKey; the
	/// game's HUD shows the tip panel.
	/// </summary>
	public void DisplayTip(string headerText, string bodyText, bool isWarning = false, bool useSave = false, string prefsKey = "LC_Tip1")
	{
		tipsPanelHeader = headerText;
		tipsPanelBody = bodyText;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void CloseSpecialMenus() => GameNetworkManager.Instance.localPlayerController.SetInSpecialMenu(false);
}

public class GameNetworkManager : MonoBehaviour
{
	public static GameNetworkManager Instance { get; private set; }
	public bool isHostingGame;
	public string currentSaveFileName = "LCSaveFile1";
	public GameNetcodeStuff.PlayerControllerB localPlayerController;

	void Awake() => Instance = this;

	void Start()
	{
	}

	// The game's own values are not kept by this stand-in; the plugin saves its nodes here.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SaveGameValues()
	{
	}
}

namespace GameNetcodeStuff
{
	public class PlayerControllerB : NetworkBehaviour
	{
		public GrabbableObject[] ItemSlots = new GrabbableObject[4];
		public bool isHoldingObject;
		public GrabbableObject currentlyHeldObjectServer;
		public ulong actualClientId;
		public float carryWeight = 1f;
		public Transform localItemHolder;
		public bool inSpecialMenu;
		public Image cursorIcon;
		public TMP_Text cursorTip;
		public InteractTrigger hoveringOverTrigger;
		public InteractTrigger previousHoveringOverTrigger;

		public int FirstEmptyItemSlot() => Array.IndexOf(ItemSlots, null);

		public void GrabObjectClientRpc(bool grabValidated, NetworkObjectReference grabbedObject)
		{
			int slot = FirstEmptyItemSlot();
			if (!grabValidated || slot == -1 || !grabbedObject.TryGet(out NetworkObject networkObject))
				return;
			ItemSlots[slot] = currentlyHeldObjectServer = networkObject.GetComponent<GrabbableObject>();
			isHoldingObject = true;
		}

		public void DespawnHeldObject()
		{
			if (currentlyHeldObjectServer == null)
				return;
			ItemSlots[Array.IndexOf(ItemSlots, currentlyHeldObjectServer)] = null;
			Destroy(currentlyHeldObjectServer.gameObject);
			currentlyHeldObjectServer = null;
			isHoldingObject = false;
		}

		public void SetInSpecialMenu(bool setInMenu) => inSpecialMenu = setInMenu;
	}
}
