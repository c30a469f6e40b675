/*
 * Keeps NPC, quest and chat-response state, plus ship credits, quota progress and spawned items,
 * in step across all peers of a Netcode session. Callers on any peer invoke a ServerRpc. The
 * server re-broadcasts through the matching ClientRpc, and every client, host included, applies
 * the change to its own copy. Each RPC method runs in two stages chosen by `__rpc_exec_stage`: a
 * local call serializes its arguments and sends them, and the registered static handler decodes
 * them and calls the same method again with the stage set to Server so that its body runs. The
 * static lists are indexed by the integers passed in the messages, so every peer must hold them in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using GameNetcodeStuff;
using HarmonyLib;
using DrameTec;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DrameTec;

/// <summary>
/// Network behaviour whose single live instance is reached through `Instance`. It carries the RPC
/// pairs below, while the shared game-side data lives in static lists that outlast any one
/// instance.
/// </summary>
public class NPCManager : NetworkBehaviour {
    /// <summary>
    /// Assigned in OnNetworkSpawn, so it stays null until the network object has spawned on this
    /// peer.
    /// </summary>
    public static NPCManager Instance { get; private set; }
    /// <summary>
    /// Indexed by the `index` argument of the NPC RPCs; each peer keeps its own list, and
    /// NPCClientRpc overwrites an entry's `unlockedObjects`.
    /// </summary>
    public static List<NPCNode> saveNPCs = [];
    /// <summary>
    /// Indexed by the Chat RPCs; ChatClientRpc rewrites an entry's `lockedResponses` and rebuilds
    /// its `responses` from `allResponses`.
    /// </summary>
    public static List<NPCChatSaveNode> savedResponses = [];
    /// <summary>
    /// Static like the other lists, so its contents survive when `Instance` is replaced.
    /// </summary>
    public static List<NPCChatRewardNode> chatReward = [];
    /// <summary>
    /// Indexed first by quest and then, through `conditions`, by condition in the Quest RPCs.
    /// </summary>
    public static List<NPCQuestNode> quests = [];

    /// <summary>
    /// Looked up once at spawn; CreditsClientRpc adds to its `groupCredits` on every peer.
    /// </summary>
    internal Terminal terminal;
    /// <summary>
    /// Runs on each peer when this behaviour's network object spawns.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        // A previous instance's whole GameObject is destroyed so that only one manager answers
        // RPCs. The static lists are not cleared here.
        if (Instance != null) Destroy(Instance.gameObject);
        Instance = this;
        // FindObjectOfType returns the first active Terminal it finds, or null if there is none;
        // CreditsClientRpc depends on this field.
        terminal = FindObjectOfType<Terminal>();
    }

    /// <summary>
    /// Any peer may call this because ownership is not required. The server relays `value` to all
    /// clients, each of which adds it to its credits, so a negative value subtracts.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void CreditsServerRpc(int value) {
        var networkManager = base.NetworkManager;
        // With networking stopped or absent, the call returns without sending and without changing
        // anything.
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ServerRpcParams rpcParams = default;
        // Send stage: a direct local call on a client or host writes the arguments and sends them
        // to the server. On a host the message comes back through the registered handler.
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsClient || ((NetworkManager)networkManager).IsHost)) {
            // This message ID must match the one registered in __initializeRpcs for
            // __rpc_handler_791563436, or the server cannot route the call.
            var fastBufferWriter = __beginSendServerRpc(791563436u, rpcParams, RpcDelivery.Reliable);
            // Bit-packing writes small magnitudes in fewer bytes; the handler must read with
            // ByteUnpacker in the same order.
            BytePacker.WriteValueBitPacked(fastBufferWriter, value);
            __endSendServerRpc(ref fastBufferWriter, 791563436u, rpcParams, RpcDelivery.Reliable);
        }
        // Execute stage: the body runs only when the handler has set the stage to Server and this
        // peer is the server or host. A plain client stops here after sending.
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsServer && !((NetworkManager)networkManager).IsHost) {
            return;
        }
        // The stage is reset before the broadcast. If it stayed at Server, the nested ClientRpc
        // would skip its send branch and run only on this peer.
        __rpc_exec_stage = __RpcExecStage.None;
        // Fans the change out to every client; the server itself changes nothing here.
        CreditsClientRpc(value);
    }

    [ClientRpc]
    public void CreditsClientRpc(int value) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ClientRpcParams rpcParams = default;
        // Send stage for a ClientRpc: only a server or host can broadcast, and only from a direct
        // call, not from the handler.
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsServer || ((NetworkManager)networkManager).IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(3675997218u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, value);
            __endSendClientRpc(ref fastBufferWriter, 3675997218u, rpcParams, RpcDelivery.Reliable);
        }
        // Execute stage: runs on a client or host only when re-entered from
        // __rpc_handler_3675997218.
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsClient && !((NetworkManager)networkManager).IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        // Adds rather than assigns. For example, 500 credits and a value of -120 leave 380 on each
        // peer that receives it.
        terminal.groupCredits += value;
    }
    
    /// <summary>
    /// Same relay pattern as CreditsServerRpc, but the amount goes to quota progress instead of
    /// credits.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void QuotaServerRpc(int value) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsClient || ((NetworkManager)networkManager).IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(4014728227u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, value);
            __endSendServerRpc(ref fastBufferWriter, 4014728227u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsServer && !((NetworkManager)networkManager).IsHost) {
            return;
        }
        __rpc_exec_stage = __RpcExecStage.None;
        QuotaClientRpc(value);
    }

    /// <summary>
    /// Applied on every client, host included, after the server's broadcast.
    /// </summary>
    [ClientRpc]
    public void QuotaClientRpc(int value) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ClientRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsServer || ((NetworkManager)networkManager).IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(2551684416u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, value);
            __endSendClientRpc(ref fastBufferWriter, 2551684416u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsClient && !((NetworkManager)networkManager).IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        // Adds to the local TimeOfDay quota progress. For example, 130 fulfilled plus 45 gives
        // 175.
        TimeOfDay.Instance.quotaFulfilled += value;
    }

    /// <summary>
    /// Server-side spawn of one item from the game's item list at a world position sent as three
    /// floats. `itemList` is an index into `allItemsList.itemsList`, so it must be in range on the
    /// server.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void SpawnItemServerRpc(int itemList, float posX, float posY, float posZ) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsClient || ((NetworkManager)networkManager).IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(2989129686u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, itemList);
            // WriteValueSafe checks buffer space before writing; the three floats are read back in
            // X, Y, Z order by __rpc_handler_2989129686.
            fastBufferWriter.WriteValueSafe(in posX);
            fastBufferWriter.WriteValueSafe(in posY);
            fastBufferWriter.WriteValueSafe(in posZ);
            __endSendServerRpc(ref fastBufferWriter, 2989129686u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsServer && !((NetworkManager)networkManager).IsHost) {
            return;
        }
        
        __rpc_exec_stage = __RpcExecStage.None;
        // Instantiated under `spawnedScrapContainer` with no rotation. An out-of-range `itemList`
        // throws here on the server, before anything is spawned.
        GameObject spawnItem = Object.Instantiate<GameObject>(StartOfRound.Instance.allItemsList.itemsList[itemList].spawnPrefab, new Vector3(posX, posY, posZ), Quaternion.identity, RoundManager.Instance.spawnedScrapContainer);
        // Spawning on the network makes the object appear on clients. The false argument means it
        // is not destroyed with the scene.
        spawnItem.GetComponent<NetworkObject>().Spawn(false);
        // The integer overload of Random.Range excludes its maximum: with minValue 40 and maxValue
        // 90 the value is 40 to 89. The same rolled value is sent to all clients, so every peer
        // shows one value.
        if (spawnItem.TryGetComponent<GrabbableObject>(out GrabbableObject grab))
            SpawnItemClientRpc(spawnItem.GetComponent<NetworkObject>(), Random.Range(grab.itemProperties.minValue, grab.itemProperties.maxValue));
        else 
            SpawnItemClientRpc(spawnItem.GetComponent<NetworkObject>(), 0);
    }
     
    /// <summary>
    /// Applies the server-rolled scrap value on each client after the spawn.
    /// </summary>
    [ClientRpc]
    private void SpawnItemClientRpc(NetworkObjectReference netObjRef, int value) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ClientRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsServer || ((NetworkManager)networkManager).IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(473036251u, rpcParams, RpcDelivery.Reliable);
            // The reference carries the network object's identity rather than the object, so each
            // peer resolves it locally.
            fastBufferWriter.WriteValueSafe(in netObjRef);
            BytePacker.WriteValueBitPacked(fastBufferWriter, value);
            __endSendClientRpc(ref fastBufferWriter, 473036251u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsClient && !((NetworkManager)networkManager).IsHost) {
            return;
        }
        
        __rpc_exec_stage = __RpcExecStage.None;
        // TryGet fails when the object is not known on this peer; the value is then left unapplied
        // rather than raising an error.
        if (netObjRef.TryGet(out NetworkObject no)) {
            no.GetComponent<GrabbableObject>().SetScrapValue(value);
        }
    }

    /// <summary>
    /// Spawns an item on the server and places it straight into the hand of the player whose
    /// NetworkObject `netPlayerRef` names. `itemList` indexes the same item list as
    /// SpawnItemServerRpc.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void GrabServerRpc(NetworkObjectReference netPlayerRef, int itemList) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsClient || ((NetworkManager)networkManager).IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(932425325u, rpcParams, RpcDelivery.Reliable);
            fastBufferWriter.WriteValueSafe(in netPlayerRef);
            BytePacker.WriteValueBitPacked(fastBufferWriter, itemList);
            __endSendServerRpc(ref fastBufferWriter, 932425325u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsServer && !((NetworkManager)networkManager).IsHost) {
            return;
        }
        __rpc_exec_stage = __RpcExecStage.None;
        // Spawned at the world origin because it is about to be held, not placed.
        NetworkObject spawnItem = Object.Instantiate<GameObject>(StartOfRound.Instance.allItemsList.itemsList[itemList].spawnPrefab, Vector3.zero, Quaternion.identity, RoundManager.Instance.spawnedScrapContainer).GetComponent<NetworkObject>();
        spawnItem.Spawn(false);

        // If the player reference does not resolve, the item stays spawned at the origin with no
        // value, owner or grab.
        if (netPlayerRef.TryGet(out var player)) {
            PlayerControllerB playerController = player.GetComponent<PlayerControllerB>();
            // Uses the player's own grab broadcast with grabbed set to true.
            playerController.GrabObjectClientRpc(true, spawnItem);
            if (spawnItem.TryGetComponent<GrabbableObject>(out GrabbableObject grab)) {
                // Ownership moves to the player's `actualClientId` before the value broadcast, so
                // the grabbing client owns the item when it handles GrabClientRpc.
                grab.ChangeOwnershipOfPropServerRpc(playerController.actualClientId);
                // The same value roll as SpawnItemServerRpc. The client ID tells each receiver
                // whether it is the one holding the item.
                GrabClientRpc(spawnItem, Random.Range(grab.itemProperties.minValue, grab.itemProperties.maxValue), playerController.actualClientId);
            } else
                GrabClientRpc(spawnItem.GetComponent<NetworkObject>(), 0, playerController.actualClientId);
        }
    }

    /// <summary>
    /// Runs on every client. All peers set the value and scale, but only the peer whose local
    /// player ID equals `id` performs the local hold.
    /// </summary>
    [ClientRpc]
    internal void GrabClientRpc(NetworkObjectReference netObjRef, int val, ulong id) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !((NetworkManager)networkManager).IsListening) return;
        ClientRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (((NetworkManager)networkManager).IsServer || ((NetworkManager)networkManager).IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(1826097618u, rpcParams, RpcDelivery.Reliable);
            fastBufferWriter.WriteValueSafe(in netObjRef);
            BytePacker.WriteValueBitPacked(fastBufferWriter, val);
            BytePacker.WriteValueBitPacked(fastBufferWriter, id);
            __endSendClientRpc(ref fastBufferWriter, 1826097618u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !((NetworkManager)networkManager).IsClient && !((NetworkManager)networkManager).IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        
        // The result of TryGet is not checked, so the lines below assume the reference has
        // resolved on this peer.
        netObjRef.TryGet(out NetworkObject no);
        no.GetComponent<GrabbableObject>().SetScrapValue(val);
        // Forces a unit scale on every peer before the holder check, so all clients see the same
        // size.
        no.transform.localScale = Vector3.one;

        // Non-holding peers stop here, so carry weight and parenting change only for the grabbing
        // player.
        if (GameNetworkManager.Instance.localPlayerController.actualClientId != id) return;
        GrabbableObject grab = no.GetComponent<GrabbableObject>();
        PlayerControllerB playerController = GameNetworkManager.Instance.localPlayerController;
        // Weight above 1 counts toward carry weight, capped at 10. A weight of 1.25 adds 0.25, a
        // weight of 0.8 adds 0, and a weight of 15 adds 10.
        playerController.carryWeight += Mathf.Clamp(grab.itemProperties.weight - 1f, 0f, 10f);
        // These three steps mark the item as held, parent it to the local hand holder, then run
        // the item's own client-side grab.
        grab.heldByPlayerOnServer = true;
        grab.parentObject = playerController.localItemHolder;
        grab.GrabItemOnClient();
    }

    /// <summary>
    /// Pushes a caller-chosen unlocked-object array for NPC `index` to all peers through the
    /// server. Compare the one-argument overload, which rebroadcasts the server's own copy.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void NPCServerRpc(int index, int[] syncObject) {
        NetworkManager networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)) {
            FastBufferWriter fastBufferWriter = __beginSendServerRpc(2359530806u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);
            
            // A leading flag records whether the array is null, because the array writer has no
            // null form. The receiving handler turns a false flag back into null.
            bool nullCheck = syncObject != null;
            fastBufferWriter.WriteValueSafe(in nullCheck);
            if(nullCheck)
                fastBufferWriter.WriteValueSafe(syncObject);
            __endSendServerRpc(ref fastBufferWriter, 2359530806u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        NPCClientRpc(index, syncObject);
    }
    
    /// <summary>
    /// Pull-style resync: a peer asks the server to broadcast its stored `unlockedObjects` for NPC
    /// `index`. This overload has its own message ID, so both overloads can share a name.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void NPCServerRpc(int index) {
        NetworkManager networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)) {
            FastBufferWriter fastBufferWriter = __beginSendServerRpc(2031944468u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);
            __endSendServerRpc(ref fastBufferWriter, 2031944468u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        // The server's list is the source, and ToArray snapshots it for sending.
        NPCClientRpc(index, saveNPCs[index].unlockedObjects.ToArray());
    }

    /// <summary>
    /// Replaces the NPC's unlocked list on every client, host included.
    /// </summary>
    [ClientRpc]
    internal void NPCClientRpc(int index, int[] syncObject) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ClientRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(1255338146u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);

            bool nullCheck = syncObject != null;
            fastBufferWriter.WriteValueSafe(in nullCheck);
            if(nullCheck)
                fastBufferWriter.WriteValueSafe(syncObject);
            __endSendClientRpc(ref fastBufferWriter, 1255338146u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsClient && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        // Replaces rather than merges. Receiving [2, 5] over a stored [2] leaves [2, 5], and
        // receiving [] empties the list.
        saveNPCs[index].unlockedObjects = syncObject.ToList();
    }

    /// <summary>
    /// Sets the progress of condition `index1` of quest `index0` on all peers.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void QuestServerRpc(int index0, int index1, int progress) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(3039930900u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index0);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index1);
            BytePacker.WriteValueBitPacked(fastBufferWriter, progress);
            __endSendServerRpc(ref fastBufferWriter, 3039930900u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        QuestClientRpc(index0, index1, progress);
    }

    /// <summary>
    /// Sets the claimed flag of quest `index` on all peers.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void QuestServerRpc(int index, bool claim) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(3934955173u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);
            fastBufferWriter.WriteValueSafe(in claim);
            __endSendServerRpc(ref fastBufferWriter, 3934955173u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        QuestClientRpc(index, claim);
    }

    /// <summary>
    /// Resync of one quest from the server's copy: first the claimed flag, then one message per
    /// condition. A quest with three conditions sends four broadcasts.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void QuestServerRpc(int index) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(3003663075u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);
            __endSendServerRpc(ref fastBufferWriter, 3003663075u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        // The claim is sent before the per-condition loop, so clients receive it first over the
        // reliable channel.
        QuestClientRpc(index, quests[index].claimed);
        for (int i = 0; i < quests[index].conditions.Count; i++)
            QuestClientRpc(index, i, quests[index].conditions[i].progress);   
    }

    /// <summary>
    /// Writes a single condition's progress on the receiving peer.
    /// </summary>
    [ClientRpc]
    internal void QuestClientRpc(int index0, int index1, int progress) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ClientRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(2613414402u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index0);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index1);
            BytePacker.WriteValueBitPacked(fastBufferWriter, progress);
            __endSendClientRpc(ref fastBufferWriter, 2613414402u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsClient && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        // The cast to short does not check range by default, so values outside -32768 to 32767
        // wrap: 40000 becomes -25536.
        quests[index0].conditions[index1].progress = (short) progress;
    }
    
    /// <summary>
    /// Overwrites the claimed flag on each receiving peer; a false value clears an earlier claim.
    /// </summary>
    [ClientRpc]
    internal void QuestClientRpc(int index, bool claim) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ClientRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(4294733108u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);
            fastBufferWriter.WriteValueSafe(in claim);
            __endSendClientRpc(ref fastBufferWriter, 4294733108u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsClient && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        quests[index].claimed = claim;
    }

    /// <summary>
    /// Pushes a caller-chosen set of locked response indices for chat entry `index` to every peer
    /// through the server.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void ChatServerRpc(int index, int[] syncLockDialogue) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(3281280143u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);

            // Same null flag scheme as NPCServerRpc; __rpc_handler_3281280143 restores null when
            // the flag is false.
            bool nullCheck = syncLockDialogue != null;
            fastBufferWriter.WriteValueSafe(in nullCheck);
            if(nullCheck)
                fastBufferWriter.WriteValueSafe(syncLockDialogue);
            __endSendServerRpc(ref fastBufferWriter, 3281280143u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        ChatClientRpc(index, syncLockDialogue);
    }

    /// <summary>
    /// Pull-style resync: asks the server to broadcast its stored `lockedResponses` for chat entry
    /// `index`.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    internal void ChatServerRpc(int index) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ServerRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendServerRpc(2269701451u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);
            __endSendServerRpc(ref fastBufferWriter, 2269701451u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        ChatClientRpc(index, savedResponses[index].lockedResponses.ToArray());
    }

    /// <summary>
    /// Stores the locked indices and rebuilds the visible `responses` list from `allResponses`
    /// minus the locked entries.
    /// </summary>
    [ClientRpc]
    internal void ChatClientRpc(int index, int[] syncLockDialogue) {
        var networkManager = base.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ClientRpcParams rpcParams = default;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost)) {
            var fastBufferWriter = __beginSendClientRpc(2216386288u, rpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(fastBufferWriter, index);

            bool nullCheck = syncLockDialogue != null;
            fastBufferWriter.WriteValueSafe(in nullCheck);
            if(nullCheck)
                fastBufferWriter.WriteValueSafe(syncLockDialogue);
            __endSendClientRpc(ref fastBufferWriter, 2216386288u, rpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsClient && !networkManager.IsHost) {
            return;
        }

        __rpc_exec_stage = __RpcExecStage.None;
        savedResponses[index].lockedResponses = syncLockDialogue.ToList();
        // Clearing before refilling rebuilds the list from scratch, so repeated calls do not
        // accumulate entries.
        savedResponses[index].responses.Clear();
        savedResponses[index].responses.AddRange(savedResponses[index].allResponses);
        // Each locked index picks an element of `allResponses`, and Remove deletes the first equal
        // element from `responses`. With allResponses [A, B, C] and locked [1], responses becomes
        // [A, C]. An index at or beyond allResponses.Count throws.
        foreach(int subIndex in savedResponses[index].lockedResponses)
            savedResponses[index].responses.Remove(savedResponses[index].allResponses[subIndex]);
    }
    
    /// <summary>
    /// This behaviour declares no network variables, so only the base setup runs.
    /// </summary>
    protected override void __initializeVariables() {
        base.__initializeVariables();
    }
    
    /// <summary>
    /// Maps each message ID to its static handler; the overloads share a name but each has its own
    /// ID. Adding or changing an RPC needs the same ID in its send calls and here.
    /// </summary>
    protected override void __initializeRpcs() {
        __registerRpc(791563436u, __rpc_handler_791563436, "CreditsServerRpc");
        __registerRpc(3675997218u, __rpc_handler_3675997218, "CreditsClientRpc");
        __registerRpc(4014728227u, __rpc_handler_4014728227, "QuotaServerRpc");
        __registerRpc(2551684416u, __rpc_handler_2551684416, "QuotaClientRpc");
        __registerRpc(2989129686u, __rpc_handler_2989129686, "SpawnItemServerRpc");
        __registerRpc(473036251u, __rpc_handler_473036251, "SpawnItemClientRpc");
        __registerRpc(932425325u, __rpc_handler_932425325, "GrabServerRpc");
        __registerRpc(1826097618u, __rpc_handler_1826097618, "GrabClientRpc");
        __registerRpc(2359530806u, __rpc_handler_2359530806, "NPCServerRpc");
        __registerRpc(2031944468u, __rpc_handler_2031944468, "NPCServerRpc");
        __registerRpc(1255338146u, __rpc_handler_1255338146, "NPCClientRpc");
        __registerRpc(3039930900u, __rpc_handler_3039930900, "QuestServerRpc");
        __registerRpc(3934955173u, __rpc_handler_3934955173, "QuestServerRpc");
        __registerRpc(3003663075u, __rpc_handler_3003663075, "QuestServerRpc");
        __registerRpc(2613414402u, __rpc_handler_2613414402, "QuestClientRpc");
        __registerRpc(4294733108u, __rpc_handler_4294733108, "QuestClientRpc");
        __registerRpc(3281280143u, __rpc_handler_3281280143, "ChatServerRpc");
        __registerRpc(2269701451u, __rpc_handler_2269701451, "ChatServerRpc");
        __registerRpc(2216386288u, __rpc_handler_2216386288, "ChatClientRpc");
        base.__initializeRpcs();
    }
    
    /// <summary>
    /// Every handler follows one pattern: read the arguments in the order they were written, set
    /// the stage to Server, call the RPC method so its body runs, then reset the stage.
    /// </summary>
    private static void __rpc_handler_791563436(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) {
            return;
        }
        
        // Reading must mirror the writer, which bit-packed the int.
        ByteUnpacker.ReadValueBitPacked(reader, out int value);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).CreditsServerRpc(value);
        // Resetting to None means later direct calls on this behaviour take the send branch again.
        target.__rpc_exec_stage = __RpcExecStage.None;
    }
    
    private static void __rpc_handler_3675997218(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) {
            return;
        }
        
        ByteUnpacker.ReadValueBitPacked(reader, out int value);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).CreditsClientRpc(value);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes the quota amount and runs the body of QuotaServerRpc on the server.
    /// </summary>
    private static void __rpc_handler_4014728227(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int value);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).QuotaServerRpc(value);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes the quota amount on each client and runs the body of QuotaClientRpc.
    /// </summary>
    private static void __rpc_handler_2551684416(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int value);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).QuotaClientRpc(value);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Reads the bit-packed index and then the three floats, in the order SpawnItemServerRpc wrote
    /// them.
    /// </summary>
    private static void __rpc_handler_2989129686(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int value);
        reader.ReadValueSafe(out float posX);
        reader.ReadValueSafe(out float posY);
        reader.ReadValueSafe(out float posZ);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).SpawnItemServerRpc(value, posX, posY, posZ);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Reads the object reference before the value, matching SpawnItemClientRpc's write order.
    /// </summary>
    private static void __rpc_handler_473036251(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        reader.ReadValueSafe(out NetworkObjectReference netObjRef);
        ByteUnpacker.ReadValueBitPacked(reader, out int value);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).SpawnItemClientRpc(netObjRef, value);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes the player reference and item index for GrabServerRpc.
    /// </summary>
    private static void __rpc_handler_932425325(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        reader.ReadValueSafe(out NetworkObjectReference netPlayerRef);
        ByteUnpacker.ReadValueBitPacked(reader, out int itemList);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).GrabServerRpc(netPlayerRef, itemList);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Reads the reference, the value and the client ID, in that order, for GrabClientRpc.
    /// </summary>
    private static void __rpc_handler_1826097618(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        reader.ReadValueSafe(out NetworkObjectReference netObjRef);
        ByteUnpacker.ReadValueBitPacked(reader, out int val);
        ByteUnpacker.ReadValueBitPacked(reader, out ulong id);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).GrabClientRpc(netObjRef, val, id);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }
    
    /// <summary>
    /// Decodes the index and the optional array for the array overload of NPCServerRpc.
    /// </summary>
    private static void __rpc_handler_2359530806(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        int[] syncLockDialogue;
        // The flag decides whether an array follows; when it is false, the method receives null.
        reader.ReadValueSafe(out bool nullCheck);
        syncLockDialogue = null;
        if (nullCheck)
            reader.ReadValueSafe(out syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).NPCServerRpc(index, syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }
    
    /// <summary>
    /// Only an index follows for the pull overload of NPCServerRpc.
    /// </summary>
    private static void __rpc_handler_2031944468(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) {
            return;
        }
        
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).NPCServerRpc(index);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }
    
    /// <summary>
    /// Decodes the NPC array broadcast with the same flag-then-array layout.
    /// </summary>
    private static void __rpc_handler_1255338146(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) {
            return;
        }
        
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        int[] syncLockDialogue;
        reader.ReadValueSafe(out bool nullCheck);
        syncLockDialogue = null;
        if (nullCheck)
            reader.ReadValueSafe(out syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).NPCClientRpc(index, syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes quest, condition and progress for the three-argument QuestServerRpc.
    /// </summary>
    private static void __rpc_handler_3039930900(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index0);
        ByteUnpacker.ReadValueBitPacked(reader, out int index1);
        ByteUnpacker.ReadValueBitPacked(reader, out int progress);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).QuestServerRpc(index0, index1, progress);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes index and claim flag for the claim overload of QuestServerRpc.
    /// </summary>
    private static void __rpc_handler_3934955173(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        reader.ReadValueSafe(out bool claim);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).QuestServerRpc(index, claim);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes only the quest index for the resync overload.
    /// </summary>
    private static void __rpc_handler_3003663075(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).QuestServerRpc(index);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Client-side decode of a single condition's progress.
    /// </summary>
    private static void __rpc_handler_2613414402(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index0);
        ByteUnpacker.ReadValueBitPacked(reader, out int index1);
        ByteUnpacker.ReadValueBitPacked(reader, out int progress);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).QuestClientRpc(index0, index1, progress);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Client-side decode of a quest's claimed flag.
    /// </summary>
    private static void __rpc_handler_4294733108(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        reader.ReadValueSafe(out bool claim);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).QuestClientRpc(index, claim);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes the index and the optional locked-index array for ChatServerRpc.
    /// </summary>
    private static void __rpc_handler_3281280143(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        int[] syncLockDialogue;
        reader.ReadValueSafe(out bool nullCheck);
        syncLockDialogue = null;
        if (nullCheck)
            reader.ReadValueSafe(out syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).ChatServerRpc(index, syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Decodes only the chat index for the pull overload of ChatServerRpc.
    /// </summary>
    private static void __rpc_handler_2269701451(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).ChatServerRpc(index);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    /// <summary>
    /// Client-side decode of the locked-index array before the responses list is rebuilt.
    /// </summary>
    private static void __rpc_handler_2216386288(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams) {
        var networkManager = target.NetworkManager;
        if ((object)networkManager == null || !networkManager.IsListening) return;
        ByteUnpacker.ReadValueBitPacked(reader, out int index);
        int[] syncLockDialogue;
        reader.ReadValueSafe(out bool nullCheck);
        syncLockDialogue = null;
        if (nullCheck)
            reader.ReadValueSafe(out syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((NPCManager)target).ChatClientRpc(index, syncLockDialogue);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }
    
    /// <summary>
    /// Reports this behaviour's type name as a fixed string.
    /// </summary>
    protected internal override string __getTypeName() => "NPCManager";
}
