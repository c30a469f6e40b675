/*
 * A dialogue node that hands out an item reward. GiveItem calls GrabServerRpc with the player and
 * item index when the player has a free slot. Otherwise it spawns the item at the shop's drop
 * position. LoadData can pick the item by its name instead.
 */
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace DrameTec
{
	[CreateAssetMenu(menuName = "ScriptableObjects/DrameTec/NPCChatRewardNode")]
	public class NPCChatRewardNode : NPCChatNode
	{
		public Item itemReward;
		public string itemByName;
		internal string loaded = null;

		public void SpawnItem()
		{
			Vector3 pos = NPCShop.Instance.spawnScrapPos;
			int n = StartOfRound.Instance.allItemsList.itemsList.IndexOf(itemReward);
			// An item missing from the game's item list spawns nothing.
			if (n == -1) return;
			NPCManager.Instance.SpawnItemServerRpc(n, pos.x, pos.y, pos.z);
        }

		public void GiveItem()
		{
			if (GameNetworkManager.Instance.localPlayerController.FirstEmptyItemSlot() == -1)
				SpawnItem();
            else NPCManager.Instance.GrabServerRpc(GameNetworkManager.Instance.localPlayerController.NetworkObject, StartOfRound.Instance.allItemsList.itemsList.IndexOf(itemReward));
		}

		internal void LoadData()
		{
			if (itemByName != string.Empty)
				foreach (Item item in StartOfRound.Instance.allItemsList.itemsList)
				{
					if (item.itemName == itemByName)
					{
						itemReward = item;
						break;
					}
				}
		}

		internal override void OnEnable()
		{
			if (allResponses.Count != 0) responses = allResponses;
			// Registering here lets the round-start patch run LoadData on this node.
			NPCManager.chatReward.Add(this);
		}
	}
}
