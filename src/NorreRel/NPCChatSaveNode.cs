/*
 * A dialogue node whose locked reply indices are kept per save file and shared over the network.
 * Locking and unlocking send the whole list to the server, using this node's index in
 * NPCManager.savedResponses. The host loads the list once per save file, from the file or from
 * lockedResponsesIndex when none is stored, and sends it to clients. SaveData writes it under the
 * asset's name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrameTec
{
	[CreateAssetMenu(menuName = "ScriptableObjects/DrameTec/NPCChatSaveNode")]
	public class NPCChatSaveNode : NPCChatNode
	{
		public List<int> lockedResponsesIndex = new List<int>();
		internal List<int> lockedResponses = new List<int>();
		internal string loaded = null;

		public void UnlockDialogue(int index)
		{
			lockedResponses.Remove(index);
			NPCManager.Instance.ChatServerRpc(NPCManager.savedResponses.IndexOf(this), lockedResponses.ToArray());
		}

        public void LockDialogue(int index)
        {
			lockedResponses.Add(index);
			NPCManager.Instance.ChatServerRpc(NPCManager.savedResponses.IndexOf(this), lockedResponses.ToArray());
        }

        internal override void OnEnable()
		{
			// A copy, so later changes to responses leave the asset's allResponses untouched.
			if (allResponses.Count != 0) responses = new List<NPCChatNode>(allResponses);
			NPCManager.savedResponses.Add(this);
        }

		internal void LoadData()
		{
            // Skipped on clients and when this save file is already loaded.
            if (loaded == GameNetworkManager.Instance.currentSaveFileName || !GameNetworkManager.Instance.isHostingGame) return;
			try
			{
				if (ES3.KeyExists(name, GameNetworkManager.Instance.currentSaveFileName))
				{
					lockedResponses = ES3.Load<List<int>>(name, GameNetworkManager.Instance.currentSaveFileName);
					NPCManager.Instance.ChatClientRpc(NPCManager.savedResponses.IndexOf(this), lockedResponses.ToArray());
				}
				else
				{
					lockedResponses.Clear();
					lockedResponses.AddRange(lockedResponsesIndex);
					NPCManager.Instance.ChatClientRpc(NPCManager.savedResponses.IndexOf(this), lockedResponses.ToArray());
				}
			}
			catch
			{
				Plugin.mls.LogError("Error while loading NPC chat node data for " + name + ". Aborting to prevent save break.");
			}
			// Set even after a failed load, so a failing file is not retried.
			loaded = GameNetworkManager.Instance.currentSaveFileName;
        }

		internal void SaveData()
		{
			if (!GameNetworkManager.Instance.isHostingGame) return;
			try
			{
				ES3.Save(name, lockedResponses, GameNetworkManager.Instance.currentSaveFileName);
			}
			catch
			{
				Plugin.mls.LogError("Error while saving NPC chat node data for " + name + ". Aborting to prevent save break.");
			}
		}
	}
}
