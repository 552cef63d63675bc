/*
 * Carries the scare to every player. DisplayImage sends a server RPC that any client may call, the
 * server answers with a client RPC, and each client then runs Overlay.DisplayClient with the same
 * sprite index, clip index, pause and force. The RPC methods branch on __rpc_exec_stage: while it
 * is unset they serialize the arguments and send them, and when a handler has set it to Server or
 * Client they run the body instead. The handlers are registered in Netcode's function table at
 * load and read the arguments back in the order they were written.
 */
using Unity.Netcode;
using UnityEngine;

public class EDJMNetworkObject : NetworkBehaviour
{
    public static GameObject thisGameObject;
    public static EDJMNetworkObject instance { get; private set; }

    /// <summary>
    /// Gets called whenever the object spawns.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        // Only the host or server despawns an earlier instance before this one replaces it, and
        // any exception from that despawn is ignored.
        if (NetworkManager.Singleton.IsHost || NetworkManager.Singleton.IsServer)
        {
            try
            {
                instance?.gameObject.GetComponent<NetworkObject>().Despawn();
            }
            catch
            {
                //Don't do anything with the error
            }
        }

        instance = this;
        
        base.OnNetworkSpawn();
    }

    public void DisplayImage(int spriteIndex, int clipIndex, float pause = 0f, bool force = false)
    {
        // The caller sees the overlay through the client RPC as well, because the broadcast goes
        // to all clients.
        DisplayImageServerRpc(spriteIndex, clipIndex, pause, force);
    }

    [ServerRpc(RequireOwnership = false)]
    private void DisplayImageServerRpc(int spriteIndex, int clipIndex, float pause = 0f, bool force = false)
    {
        #region ServerRpc Send

        NetworkManager networkManager = base.NetworkManager;

        if (networkManager == null || !networkManager.IsListening)
        {
            return;
        }

        // Stage None on a client or host means a local call, so the arguments go out as two
        // bit-packed ints, a float and a bool under the id registered below.
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            FastBufferWriter bufferWriter = __beginSendServerRpc(2565464757u, default, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(bufferWriter, spriteIndex);
            BytePacker.WriteValueBitPacked(bufferWriter, clipIndex);
            bufferWriter.WriteValueSafe(in pause);
            bufferWriter.WriteValueSafe(in force);
            __endSendServerRpc(ref bufferWriter, 2565464757u, default, RpcDelivery.Reliable);
        }

        #endregion

        #region ServerRpc Execute

        // This is reached with stage Server only through the handler, and from there the server
        // fans the call out to all clients.
        if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
        {
            DisplayImageClientRpc(spriteIndex, clipIndex, pause, force);
        }

        #endregion
    }

    [ClientRpc]
    private void DisplayImageClientRpc(int spriteIndex, int clipIndex, float pause = 0f, bool force = false)
    {
        #region ClientRpc Send

        NetworkManager networkManager = base.NetworkManager;

        if (networkManager == null || !networkManager.IsListening)
        {
            return;
        }

        if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            FastBufferWriter bufferWriter = __beginSendClientRpc(3662376652u, default, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(bufferWriter, spriteIndex);
            BytePacker.WriteValueBitPacked(bufferWriter, clipIndex);
            bufferWriter.WriteValueSafe(in pause);
            bufferWriter.WriteValueSafe(in force);
            __endSendClientRpc(ref bufferWriter, 3662376652u, default, RpcDelivery.Reliable);
        }

        #endregion

        #region ClientRpc Execute

        // Runs only inside the client handler, where the values read from the network are shown on
        // this machine.
        if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
        {
            Overlay.DisplayClient(spriteIndex, clipIndex, pause, force);
        }

        #endregion
    }

    protected override void __initializeVariables()
    {
        base.__initializeVariables();
    }

    [RuntimeInitializeOnLoadMethod]
    internal static void InitializeRPCS_EDJMNetworkObject()
    {
        // These ids must be the same ones passed to the begin and end send calls above, so that
        // incoming messages reach these handlers.
        NetworkManager.__rpc_func_table.Add(2565464757u, __rpc_handler_2565464757);
        NetworkManager.__rpc_func_table.Add(3662376652u, __rpc_handler_3662376652);
    }

    private static void __rpc_handler_2565464757(NetworkBehaviour target, FastBufferReader reader,
        __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            // Reads must mirror the write order exactly, because any mismatch shifts every later
            // value.
            ByteUnpacker.ReadValueBitPacked(reader, out int spriteIndex);
            ByteUnpacker.ReadValueBitPacked(reader, out int clipIndex);
            reader.ReadValueSafe(out float pause);
            reader.ReadValueSafe(out bool force);
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((EDJMNetworkObject)target).DisplayImageServerRpc(spriteIndex, clipIndex, pause, force);
            // Reset to None afterwards so that a later local call takes the send path again.
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    private static void __rpc_handler_3662376652(NetworkBehaviour target, FastBufferReader reader,
        __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int spriteIndex);
            ByteUnpacker.ReadValueBitPacked(reader, out int clipIndex);
            reader.ReadValueSafe(out float pause);
            reader.ReadValueSafe(out bool force);
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((EDJMNetworkObject)target).DisplayImageClientRpc(spriteIndex, clipIndex, pause, force);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    protected internal override string __getTypeName()
    {
        return nameof(EDJMNetworkObject);
    }
}
