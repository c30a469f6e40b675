// Stand-in for Unity Netcode for GameObjects, for a host that is the server and its own only client:
// spawning gives ids, and an RPC's written bytes reach, through a reader, the handler registered for it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Unity.Netcode
{
	/// <summary>
	/// Netcode for a host only: StartHost sets all four role flags. Spawn numbers objects by count
	/// from one and runs each child behaviour's variable setup, RPC registration and
	/// OnNetworkSpawn. An RPC's bytes go straight to the handler that is registered on the sending
	/// behaviour.
	/// </summary>
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager Singleton { get; private set; }
		public bool IsServer { get; private set; }
		public bool IsClient { get; private set; }
		public bool IsHost { get; private set; }
		public bool IsListening { get; private set; }
		internal readonly List<GameObject> prefabs = new List<GameObject>();
		internal readonly Dictionary<ulong, NetworkObject> spawned = new Dictionary<ulong, NetworkObject>();

		void Awake() => Singleton = this;

		public void AddNetworkPrefab(GameObject prefab) => prefabs.Add(prefab);

		public bool StartHost() => IsServer = IsClient = IsHost = IsListening = true;
	}

	public class NetworkObject : MonoBehaviour
	{
		public ulong NetworkObjectId { get; private set; }

		public void Spawn(bool destroyWithScene = false)
		{
			NetworkObjectId = (ulong)NetworkManager.Singleton.spawned.Count + 1;
			NetworkManager.Singleton.spawned[NetworkObjectId] = this;
			foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>())
				behaviour.Spawned();
		}
	}

	public struct NetworkObjectReference
	{
		ulong id;

		public bool TryGet(out NetworkObject networkObject) => NetworkManager.Singleton.spawned.TryGetValue(id, out networkObject);

		public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new NetworkObjectReference { id = networkObject.NetworkObjectId };
	}

	public abstract class NetworkBehaviour : MonoBehaviour
	{
		internal enum __RpcExecStage { None, Server, Client }
		internal delegate void RpcReceiveHandler(NetworkBehaviour behaviour, FastBufferReader reader, __RpcParams parameters);

		internal __RpcExecStage __rpc_exec_stage;
		readonly Dictionary<uint, RpcReceiveHandler> handlers = new Dictionary<uint, RpcReceiveHandler>();

		public NetworkManager NetworkManager => NetworkManager.Singleton;
		public NetworkObject NetworkObject => GetComponent<NetworkObject>();
		public bool IsHost => NetworkManager.IsHost;
		public bool IsServer => NetworkManager.IsServer;

		public virtual void OnNetworkSpawn()
		{
		}

		protected virtual void __initializeVariables()
		{
		}

		protected virtual void __initializeRpcs()
		{
		}

		protected internal virtual string __getTypeName() => nameof(NetworkBehaviour);

		internal void Spawned()
		{
			__initializeVariables();
			__initializeRpcs();
			OnNetworkSpawn();
		}

		internal void __registerRpc(uint hash, RpcReceiveHandler handler, string rpcMethodName) => handlers[hash] = handler;

		internal FastBufferWriter __beginSendServerRpc(uint rpcMethodId, ServerRpcParams serverRpcParams, RpcDelivery rpcDelivery) => new FastBufferWriter(new BinaryWriter(new MemoryStream()));

		/// <summary>
		/// RequireOwnership is never checked before delivery; Netcode refuses a server RPC from a
		/// client that does not own the object.
		/// </summary>
		internal void __endSendServerRpc(ref FastBufferWriter bufferWriter, uint rpcMethodId, ServerRpcParams serverRpcParams, RpcDelivery rpcDelivery) => Receive(bufferWriter, rpcMethodId);

		internal FastBufferWriter __beginSendClientRpc(uint rpcMethodId, ClientRpcParams clientRpcParams, RpcDelivery rpcDelivery) => new FastBufferWriter(new BinaryWriter(new MemoryStream()));

		internal void __endSendClientRpc(ref FastBufferWriter bufferWriter, uint rpcMethodId, ClientRpcParams clientRpcParams, RpcDelivery rpcDelivery) => Receive(bufferWriter, rpcMethodId);

		void Receive(FastBufferWriter bufferWriter, uint rpcMethodId)
		{
			byte[] bytes = ((MemoryStream)bufferWriter.data.BaseStream).ToArray();
			handlers[rpcMethodId](this, new FastBufferReader(new BinaryReader(new MemoryStream(bytes))), default);
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerRpcAttribute : Attribute
	{
		public bool RequireOwnership = true;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
	}

	public struct ServerRpcParams
	{
	}

	public struct ClientRpcParams
	{
	}

	public struct __RpcParams
	{
	}

	public enum RpcDelivery { Reliable, Unreliable }
}
