/*
 * A quest asset holds its conditions, chat nodes for each stage, a completion event and a claimed
 * flag. OnEnable adds it to NPCManager.quests, and its position there identifies it in every quest
 * RPC. LoadData first resolves item names against the game's master list once per asset. On the
 * host it then loads claimed and each condition's progress once per save file and pushes the
 * values to clients. SaveData writes them back under the asset name and a per-condition key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DrameTec
{
    [CreateAssetMenu(menuName = "ScriptableObjects/DrameTec/NPCQuestNode")]
    public class NPCQuestNode : ScriptableObject
	{
		/// <summary>
		/// ES3NonSerializable keeps these references out of ES3 serialization; only claimed and
		/// progress are written, explicitly by SaveData.
		/// </summary>
		[ES3NonSerializable] public UnityEvent completeEvent;
		[ES3NonSerializable] public List<NPCQuestCondition> conditions = [];
		[ES3NonSerializable] public NPCChatNode questDefault;
		[ES3NonSerializable] public NPCChatNode questProgress;
		[ES3NonSerializable] public NPCChatNode questComplete;
		public bool claimed = false;
		private bool loadedItems = false;
		private string loaded;

		/// <summary>
		/// An index outside conditions throws ArgumentOutOfRangeException from the list indexer.
		/// </summary>
		public void Progress(int index)
		{
			if (conditions[index].progress <= conditions[index].progressMax)
			{
				conditions[index].progress++;
				NPCManager.Instance.QuestServerRpc(NPCManager.quests.IndexOf(this), index, conditions[index].progress);
			}
		}
		public void DespawnHeld() => GameNetworkManager.Instance.localPlayerController.DespawnHeldObject();
		public void ClaimQuest(bool claim) => NPCManager.Instance.QuestServerRpc(NPCManager.quests.IndexOf(this), claim);

		/// <summary>
		/// An empty conditions list counts as complete.
		/// </summary>
		internal bool IsComplete()
		{
			foreach (NPCQuestCondition condition in conditions)
				if (condition.progress < condition.progressMax)
					return false;
			return true;
		}
		internal void LoadData()
		{
			if (!loadedItems)
			{
				foreach (NPCQuestCondition condition in conditions)
				{
					// Name lookups stop at the first item whose itemName matches; an unmatched
					// name leaves the field as it was.
					if (condition.itemByName != string.Empty)
						foreach (Item masterItem in StartOfRound.Instance.allItemsList.itemsList)
							if (masterItem.itemName == condition.itemByName)
							{
								condition.item = masterItem;
								break;
							}
					if (condition.item != null)
						condition.items.Add(condition.item);
					foreach (string itemByName in condition.itemsByName)
						foreach (Item masterItem2 in StartOfRound.Instance.allItemsList.itemsList)
							if (masterItem2.itemName == itemByName)
							{
								condition.items.Add(masterItem2);
								break;
							}
				}
				// Set after one pass, so later calls, including those for new save files, never
				// append the same items again.
				loadedItems = true;
			}

			if (!GameNetworkManager.Instance.isHostingGame || loaded == GameNetworkManager.Instance.currentSaveFileName)
				return;
			try
			{
				if (ES3.KeyExists(name, GameNetworkManager.Instance.currentSaveFileName))
				{
					claimed = ES3.Load<bool>(name, GameNetworkManager.Instance.currentSaveFileName);
					NPCManager.Instance.QuestClientRpc(NPCManager.quests.IndexOf(this), claimed);
					// A condition with no stored key keeps its in-memory progress, but that value
					// is still sent to clients.
					for (int i = 0; i < conditions.Count; i++)
					{
						// Condition keys look like "QuestAsset.Condition0",
						// "QuestAsset.Condition1", and so on, matching the keys SaveData writes.
						if (ES3.KeyExists(string.Format("{0}.Condition{1}", name, i), GameNetworkManager.Instance.currentSaveFileName))
							conditions[i].progress = ES3.Load<short>(string.Format("{0}.Condition{1}", name, i), GameNetworkManager.Instance.currentSaveFileName);
						NPCManager.Instance.QuestClientRpc(NPCManager.quests.IndexOf(this), i, conditions[i].progress);
					}
				}
				else
				{
					// With no saved key the quest resets: unclaimed and every condition at zero.
					claimed = false;
					for (int i = 0; i < conditions.Count; i++)
					{
						conditions[i].progress = 0;
						NPCManager.Instance.QuestClientRpc(NPCManager.quests.IndexOf(this), i, conditions[i].progress);
					}
				}
			}
			catch
			{
				Plugin.mls.LogError("Error while loading NPC quest node data for " + name + ". Aborting to prevent save break.");
			}
			// This is set even after a caught failure, so that save file is not loaded again.
			loaded = GameNetworkManager.Instance.currentSaveFileName;
		}
		internal void SaveData()
		{
			if (!GameNetworkManager.Instance.isHostingGame)
				return;
			try
			{
				// The bool goes under the bare asset name and each condition's short progress
				// under "name.ConditionN".
				ES3.Save(name, claimed, GameNetworkManager.Instance.currentSaveFileName);
				for (int i = 0; i < conditions.Count; i++)
					ES3.Save(string.Format("{0}.Condition{1}", name, i), conditions[i].progress, GameNetworkManager.Instance.currentSaveFileName);
			}
			catch
			{
				Plugin.mls.LogError("Error while saving NPC quest node for " + name + ". Aborting to prevent save break.");
			}
		}

		/// <summary>
		/// The list position doubles as the quest id passed in QuestServerRpc and QuestClientRpc.
		/// </summary>
		private void OnEnable() => NPCManager.quests.Add(this);
	}
}
