// Small working replacement for Unity Netcode for GameObjects, with this process as the local peer.
using System;
using System.Collections.Generic;
using System.Linq;
using Netcode.Transports.Facepunch;
using UnityEngine;

namespace Unity.Netcode;

public enum NetworkVariableReadPermission { Everyone }
public enum NetworkVariableWritePermission { Server, Owner }

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton;
    /// <summary>
    /// Here playerPrefab is a callback that fills an empty GameObject, unlike Netcode, where it is
    /// a prefab GameObject that gets instantiated.
    /// </summary>
    [SerializeField] private Action<GameObject> playerPrefab;
    private readonly List<GameObject> spawned = new();
    public bool IsServer, IsClient;
    public bool IsHost => IsServer && IsClient;
    public ulong LocalClientId;
    public Action OnServerStarted;
    public Action<ulong> OnClientConnectedCallback, OnClientDisconnectCallback;

    private void Awake() => Singleton = this;

    public bool StartHost() => Run(true, true);
    public bool StartClient() => Run(false, true);
    public bool StartServer() => Run(true, false);

    private bool Run(bool server, bool client)
    {
        if (IsServer || IsClient)
            return false;
        (IsServer, IsClient) = (server, client);
        if (server)
            OnServerStarted?.Invoke();
        if (server && client)
            Spawn(0);
        else if (client && GetComponent<FacepunchTransport>().Connects())
        {
            LocalClientId = 1;
            Spawn(0);
            Spawn(1);
            OnClientConnectedCallback?.Invoke(1);
        }
        else if (client)
        {
            OnClientDisconnectCallback?.Invoke(0);
            Shutdown();
        }
        return true;
    }

    public void Shutdown()
    {
        spawned.ForEach(Destroy);
        spawned.Clear();
        IsServer = IsClient = false;
        LocalClientId = 0;
    }

    private void Spawn(ulong ownerClientId)
    {
        var player = new GameObject();
        playerPrefab(player);
        spawned.Add(player);
        foreach (var behaviour in player.components.OfType<NetworkBehaviour>().ToList())
        {
            behaviour.OwnerClientId = ownerClientId;
            foreach (var field in behaviour.GetType().GetFields(All))
                if (field.GetValue(behaviour) is NetworkVariableBase variable)
                    variable.behaviour = behaviour;
            behaviour.OnNetworkSpawn();
        }
    }
}

public class NetworkBehaviour : MonoBehaviour
{
    public ulong OwnerClientId;
    public bool IsOwner => OwnerClientId == NetworkManager.Singleton.LocalClientId;
    public virtual void OnNetworkSpawn() { }
}

public class NetworkVariableBase
{
    internal NetworkBehaviour behaviour;
}

public class NetworkVariable<T> : NetworkVariableBase
{
    private T value;
    private readonly NetworkVariableWritePermission writePermission;
    public Action<T, T> OnValueChanged;

    public NetworkVariable(T value, NetworkVariableReadPermission read, NetworkVariableWritePermission write) =>
        (this.value, writePermission) = (value, write);

    public T Value
    {
        get => value;
        set
        {
            if (writePermission == NetworkVariableWritePermission.Server ? !NetworkManager.Singleton.IsServer : behaviour?.IsOwner == false)
                throw new InvalidOperationException("Client is not allowed to write to this NetworkVariable");
            var previous = this.value;
            this.value = value;
            if (!Equals(previous, value))
                OnValueChanged?.Invoke(previous, value);
        }
    }
}
