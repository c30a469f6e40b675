/*
 * Tracks which object indices an NPC has unlocked and, for nodes marked saveableData, keeps that
 * list in the ES3 save file. OnEnable adds saveable nodes to NPCManager.saveNPCs, and their
 * position in that list identifies the node in every NPC RPC. UnlockObject sends the updated list
 * to the server and to the bound NPC. LoadData and SaveData act only on the host and store the
 * list under the asset name in the current save file.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrameTec
{
    [CreateAssetMenu(menuName = "ScriptableObjects/DrameTec/NPCNode")]
    public class NPCNode : ScriptableObject
	{
		internal NPC npc;
		internal List<int> unlockedObjects = [];
		private string loaded;
		[SerializeField] bool saveableData = false;

		public void UnlockObject(int index)
		{
			if (!saveableData)
				return;
			// Duplicates are skipped, so unlocking the same index twice sends the same list again
			// without growing it.
			if (!unlockedObjects.Contains(index))
				unlockedObjects.Add(index);
			NPCManager.Instance.NPCServerRpc(NPCManager.saveNPCs.IndexOf(this), [.. unlockedObjects]);
			if (npc != null)
				npc.ObjectServerRpc([.. unlockedObjects]);
		}

		internal void LoadData()
		{
			// The loaded check limits loading to once per save file name; switching saves triggers
			// a fresh load.
			if (!saveableData || !GameNetworkManager.Instance.isHostingGame || loaded == GameNetworkManager.Instance.currentSaveFileName)
				return;
			try
			{
				if (ES3.KeyExists(name, GameNetworkManager.Instance.currentSaveFileName))
				{
					unlockedObjects = ES3.Load<List<int>>(name, GameNetworkManager.Instance.currentSaveFileName);
					NPCManager.Instance.NPCClientRpc(NPCManager.saveNPCs.IndexOf(this), [.. unlockedObjects]);
				}
				else
				{
					// With no stored key the list is cleared, so unlocks from a previously loaded
					// save do not carry into this one.
					unlockedObjects.Clear();
					NPCManager.Instance.NPCClientRpc(NPCManager.saveNPCs.IndexOf(this), [.. unlockedObjects]);
				}
			}
			catch
			{
				Plugin.mls.LogError("Error while loading NPC node data for " + name + ". Aborting to prevent save break.");
			}
			// This is set even after a caught failure, so a failed load is not retried for the
			// same save file.
			loaded = GameNetworkManager.Instance.currentSaveFileName;
		}
		internal void SaveData()
		{
			if (!saveableData || !GameNetworkManager.Instance.isHostingGame)
				return;
			try
			{
				ES3.Save(name, unlockedObjects, GameNetworkManager.Instance.currentSaveFileName);
			}
			catch
			{
				Plugin.mls.LogError("Error while saving NPC node data for " + name + ". Aborting to prevent save break.");
			}
		}
		private void OnEnable()
		{
			if (saveableData)
				NPCManager.saveNPCs.Add(this);
		}
	}

}
