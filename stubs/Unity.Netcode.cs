/*
 * Stand-in for Unity Netcode for GameObjects, which the game process provides. This process is
 * the only peer: StartHost makes it server and client at once, an RPC's bytes are really written,
 * and ending a send hands them to the handler registered under the RPC's id, on the server or on
 * each client (the host). The internal members are the ones patched RPC code calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("EDJM")]

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        internal delegate void RpcReceiveHandler(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams);

        internal static readonly Dictionary<uint, RpcReceiveHandler> __rpc_func_table = new Dictionary<uint, RpcReceiveHandler>();
        private readonly HashSet<uint> prefabHashes = new HashSet<uint>();

        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsListening { get; private set; }

        private void Awake() => Singleton = this;

        public bool StartHost()
        {
            IsServer = IsClient = IsHost = IsListening = true;
            return true;
        }

        public void AddNetworkPrefab(GameObject prefab)
        {
            NetworkObject networkObject = prefab.GetComponent<NetworkObject>() ?? throw new ArgumentException($"{prefab.name} has no NetworkObject");
            // Netcode gives each prefab a fixed GlobalObjectIdHash; this stub numbers prefabs from
            // 1 in the order they are registered, so registering the same prefab twice gives it a
            // new id while the old id also stays registered.
            networkObject.PrefabIdHash = (uint)prefabHashes.Count + 1;
            prefabHashes.Add(networkObject.PrefabIdHash);
        }

        internal bool IsRegistered(NetworkObject networkObject) => prefabHashes.Contains(networkObject.PrefabIdHash);

        internal void Deliver(uint rpcMethodId, NetworkBehaviour target, FastBufferWriter writer)
        {
            __rpc_func_table[rpcMethodId](target, new FastBufferReader(writer.bytes.ToArray()), default);
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        /// <summary>Set when its prefab is registered; copies keep it.</summary>
        public uint PrefabIdHash { get; internal set; }
        public bool IsSpawned { get; private set; }

        public void Spawn(bool destroyWithScene = false)
        {
            NetworkManager manager = NetworkManager.Singleton;
            if (!manager.IsServer) throw new InvalidOperationException("Only the server can spawn NetworkObjects");
            if (!manager.IsRegistered(this)) throw new InvalidOperationException($"{name} is not a registered network prefab");
            IsSpawned = true;
            foreach (NetworkBehaviour behaviour in gameObject.components.OfType<NetworkBehaviour>().ToList()) behaviour.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            IsSpawned = false;
            if (destroy) Destroy(gameObject);
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        internal enum __RpcExecStage
        {
            None,
            Server,
            Client
        }

        internal __RpcExecStage __rpc_exec_stage = __RpcExecStage.None;

        public NetworkManager NetworkManager => NetworkManager.Singleton;

        public virtual void OnNetworkSpawn()
        {
        }

        internal FastBufferWriter __beginSendServerRpc(uint rpcMethodId, ServerRpcParams serverRpcParams, RpcDelivery rpcDelivery) => new FastBufferWriter(0);

        internal void __endSendServerRpc(ref FastBufferWriter bufferWriter, uint rpcMethodId, ServerRpcParams serverRpcParams, RpcDelivery rpcDelivery)
        {
            // On a client that is not the server, Netcode sends the call to the server; this stub
            // drops it, and the serverRpcParams and delivery arguments are ignored.
            if (NetworkManager.IsServer) NetworkManager.Deliver(rpcMethodId, this, bufferWriter);
        }

        internal FastBufferWriter __beginSendClientRpc(uint rpcMethodId, ClientRpcParams clientRpcParams, RpcDelivery rpcDelivery) => new FastBufferWriter(0);

        /// <summary>
        /// The target client list that Netcode reads from ClientRpcParams is ignored, since this
        /// struct carries no fields.
        /// </summary>
        internal void __endSendClientRpc(ref FastBufferWriter bufferWriter, uint rpcMethodId, ClientRpcParams clientRpcParams, RpcDelivery rpcDelivery)
        {
            // Every client gets the call; the host is the only client of this process.
            if (NetworkManager.IsClient) NetworkManager.Deliver(rpcMethodId, this, bufferWriter);
        }

        protected virtual void __initializeVariables()
        {
        }

        protected internal virtual string __getTypeName() => nameof(NetworkBehaviour);
    }

    public struct __RpcParams
    {
    }

    public struct ServerRpcParams
    {
    }

    public struct ClientRpcParams
    {
    }

    public enum RpcDelivery
    {
        Reliable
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

    public struct FastBufferWriter
    {
        internal readonly List<byte> bytes;

        public FastBufferWriter(int initialSize) => bytes = new List<byte>(initialSize);

        public void WriteByteSafe(byte value) => bytes.Add(value);

        public void WriteValueSafe(in float value) => bytes.AddRange(BitConverter.GetBytes(value));

        public void WriteValueSafe(in bool value) => bytes.Add(value ? (byte)1 : (byte)0);
    }

    public struct FastBufferReader
    {
        // A reference, so copies of the reader share one read position.
        private readonly int[] position;
        private readonly byte[] data;

        public FastBufferReader(byte[] data)
        {
            this.data = data;
            position = new int[1];
        }

        public void ReadByteSafe(out byte value) => value = data[position[0]++];

        public void ReadValueSafe(out float value)
        {
            value = BitConverter.ToSingle(data, position[0]);
            position[0] += sizeof(float);
        }

        public void ReadValueSafe(out bool value) => value = data[position[0]++] != 0;
    }

    /// <summary>Ints are zigzag-encoded, then written seven bits a byte.</summary>
    public static class BytePacker
    {
        public static void WriteValueBitPacked(FastBufferWriter writer, int value)
        {
            uint rest = (uint)((value << 1) ^ (value >> 31));
            for (; rest >= 0x80; rest >>= 7) writer.WriteByteSafe((byte)(rest | 0x80));
            writer.WriteByteSafe((byte)rest);
        }
    }

    public static class ByteUnpacker
    {
        public static void ReadValueBitPacked(FastBufferReader reader, out int value)
        {
            uint result = 0;
            byte part;
            int shift = 0;
            do
            {
                reader.ReadByteSafe(out part);
                result |= (uint)(part & 0x7F) << shift;
                shift += 7;
            } while ((part & 0x80) != 0);
            value = (int)(result >> 1) ^ -(int)(result & 1);
        }
    }
}
