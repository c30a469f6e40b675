/*
 * A networked NPC that opens the shared chat panel when greeted and keeps its unlocked objects in
 * step across players. The list of unlocked object indices lives on the linked NPCNode. The host
 * broadcasts it on spawn, and any client may send a new list through ObjectServerRpc. The server
 * checks that list and relays it through ObjectClientRpc, where each client shows or creates the
 * matching objects. Each RPC method sends its data when called locally and runs its body when its
 * handler calls it with the matching execution stage.
 */
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace DrameTec
{
    public class NPC : NetworkBehaviour
    {
        [SerializeField] private string nameBox;
        [SerializeField] internal NPCChatNode welcome;
        [SerializeField] private Transform spawnScrapPos;
        [SerializeField] private Animator animator;
        [SerializeField] private NPCNode npcNode;
        public List<GameObject> unlockableObjects;

        public void Welcome()
        {
            HUDManager.Instance.CloseSpecialMenus();

            NPCChat.Instance.gameObject.SetActive(true);

            NPCChat.Instance.nameBox.text = nameBox;
            RectTransform box = NPCChat.Instance.nameBox.transform.parent as RectTransform;
            // Box width and x offset grow with name length: a 3-character name gives width 3*10+5
            // = 35 and x 3*5-305 = -290.
            box.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, nameBox.Length * 10 + 5);
            box.anchoredPosition = new Vector2(nameBox.Length * 5 - 305, 120);

            // Shop purchases drop at spawnScrapPos, or at the NPC itself when none is set.
            if (spawnScrapPos != null)
                NPCShop.Instance.spawnScrapPos = spawnScrapPos.position;
            else
                NPCShop.Instance.spawnScrapPos = this.transform.position;

			if (animator != null)
			{
				// Stored so NPCChat.OnDisable can return this animator to idle when the panel
				// closes.
				NPCChat.Instance.animator = animator;
				NPCChat.Instance.animator.Play(NPCChat.Instance.animTalk);
			}
			NPCChat.Instance.Talk(welcome);
        }

		public override void OnNetworkSpawn()
		{
			base.OnNetworkSpawn();
			if (npcNode != null)
			{
				// Gives the node a reference to this NPC; the host then sends the node's stored
				// unlocked indices to every client.
				npcNode.npc = this;
				if (IsHost)
					ObjectClientRpc(npcNode.unlockedObjects.ToArray());
			}
		}

		[ServerRpc(RequireOwnership = false)]
		internal void ObjectServerRpc(int[] indexes)
		{
			NetworkManager networkManager = base.NetworkManager;
			if ((object)networkManager == null || !networkManager.IsListening)
			{
				return;
			}
			// Called locally on a client or host: a has-value flag and then the array are written
			// and sent to the server under the id registered in __initializeRpcs.
			if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
			{
				FastBufferWriter bufferWriter = __beginSendServerRpc(2814911222u, default, RpcDelivery.Reliable);
				bool value = indexes != null;
				bufferWriter.WriteValueSafe(in value, default);
				if (value)
					bufferWriter.WriteValueSafe(indexes, default);
				__endSendServerRpc(ref bufferWriter, 2814911222u, default, RpcDelivery.Reliable);
			}
			if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
			{
				__rpc_exec_stage = __RpcExecStage.None;
				// Lists that are null or hold a negative index are dropped; any other list is
				// relayed unchanged to every client.
				if (indexes == null || indexes.Any(index => index < 0)) return;
				ObjectClientRpc(indexes);
			}
		}

		[ClientRpc]
		private void ObjectClientRpc(int[] indexes)
		{
			NetworkManager networkManager = base.NetworkManager;
			if ((object)networkManager == null || !networkManager.IsListening)
			{
				return;
			}
			if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
			{
				FastBufferWriter bufferWriter = __beginSendClientRpc(225046312u, default, RpcDelivery.Reliable);
				bool value = indexes != null;
				bufferWriter.WriteValueSafe(in value, default);
				if (value)
					bufferWriter.WriteValueSafe(indexes, default);
				__endSendClientRpc(ref bufferWriter, 225046312u, default, RpcDelivery.Reliable);
			}
			if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
			{
				__rpc_exec_stage = __RpcExecStage.None;
				if (indexes == null) return;
				// The node's list is replaced before any object is shown, so it keeps all indices
				// even if the loop below stops early.
				npcNode.unlockedObjects = indexes.ToList();
				for (int i = 0; i < indexes.Length; i++)
				{
					// The loop ends at the first index that lies past unlockableObjects or points
					// at a null entry. For example, [0, 5, 1] with three entries shows object 0
					// only.
					if (npcNode.unlockedObjects[i] >= 0 && npcNode.unlockedObjects[i] < unlockableObjects.Count && unlockableObjects[npcNode.unlockedObjects[i]] != null)
					{
						var scene = unlockableObjects[npcNode.unlockedObjects[i]].scene;
						// An object already in a scene is just activated. A prefab asset has no
						// valid scene, so it is instantiated as a child at the NPC's position and
						// rotation.
						if (scene.IsValid()) unlockableObjects[npcNode.unlockedObjects[i]].SetActive(true);
						else Instantiate(unlockableObjects[npcNode.unlockedObjects[i]], transform.position, transform.rotation, transform);
					}
					else
						return;
				}
			}
		}

		protected override void __initializeVariables()
		{
			base.__initializeVariables();
		}

		protected override void __initializeRpcs()
		{
			base.__registerRpc(2814911222u, __rpc_handler_2814911222, "ObjectServerRpc");
			base.__registerRpc(225046312u, __rpc_handler_225046312, "ObjectClientRpc");
			base.__initializeRpcs();
		}

		private static void __rpc_handler_2814911222(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
		{
			NetworkManager networkManager = target.NetworkManager;
			if ((object)networkManager == null || !networkManager.IsListening)
			{
				return;
			}
			// Reads the flag-then-array layout the sender wrote, then sets the Server stage so the
			// call runs the body instead of sending again.
			reader.ReadValueSafe(out bool value, default);
			int[] indexes = null;
			if (value)
				reader.ReadValueSafe(out indexes, default);
			target.__rpc_exec_stage = __RpcExecStage.Server;
			((NPC)target).ObjectServerRpc(indexes);
			target.__rpc_exec_stage = __RpcExecStage.None;
		}

		private static void __rpc_handler_225046312(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
		{
			NetworkManager networkManager = target.NetworkManager;
			if ((object)networkManager == null || !networkManager.IsListening)
			{
				return;
			}
			reader.ReadValueSafe(out bool value, default);
			int[] indexes = null;
			if (value)
				reader.ReadValueSafe(out indexes, default);
			target.__rpc_exec_stage = __RpcExecStage.Client;
			((NPC)target).ObjectClientRpc(indexes);
			target.__rpc_exec_stage = __RpcExecStage.None;
		}

		protected internal override string __getTypeName()
		{
			return "NPC";
		}
	}
}
