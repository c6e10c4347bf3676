/*
 * Links Steam lobbies from Facepunch Steamworks to Unity Netcode sessions. Hosting starts a
 * Netcode host first and then creates a Steam lobby capped at maxMembers. Joining points the
 * Facepunch transport at a SteamId and starts a Netcode client. Steam callbacks registered in
 * Start and removed in OnDestroy drive the flow: entering a lobby refreshes the member list and,
 * on non-hosts, records the lobby and connects to its owner, while a friend's join request
 * connects straight to the given id. The button canvas is made transparent while a session runs
 * and opaque again on failure, disconnect or Disconnect.
 */
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class GameNetworkManager : MonoBehaviour
{
    /// <summary>
    /// Passed to CreateLobbyAsync as the lobby's member cap.
    /// </summary>
    private int maxMembers = 4;
    [SerializeField] private CanvasGroup buttonCanvas = null;
    [SerializeField] private TMP_Text membersList;
    /// <summary>
    /// Fetched in Start from this GameObject; StartClient writes its target into it, so StartClient
    /// must not run before Start.
    /// </summary>
    FacepunchTransport transport = null;
    public static GameNetworkManager Singleton { get; private set; }
    public Lobby? CurrentLobby { get; private set; }
    

    private void Awake()
    {
        // The first instance claims Singleton and later copies destroy their whole GameObject,
        // returning before DontDestroyOnLoad, so only one instance persists across scene loads.
        if (!Singleton)
            Singleton = this;
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        transport = GetComponent<FacepunchTransport>();
        // Static Steam events outlive this object, which is why OnDestroy removes each handler
        // again.
        SteamMatchmaking.OnLobbyCreated += OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        SteamMatchmaking.OnLobbyGameCreated += OnLobbyGameCreated;
        SteamMatchmaking.OnLobbyInvite += OnLobbyInvite;
        SteamFriends.OnGameLobbyJoinRequested += OnGameLobbyJoinRequested;
    }

    private void OnDestroy()
    {
        SteamMatchmaking.OnLobbyCreated -= OnLobbyCreated;
        SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
        SteamMatchmaking.OnLobbyGameCreated -= OnLobbyGameCreated;
        SteamMatchmaking.OnLobbyInvite -= OnLobbyInvite;
        SteamFriends.OnGameLobbyJoinRequested -= OnGameLobbyJoinRequested;
        // The Netcode handlers are only added by StartHost and StartClient, and NetworkManager may
        // already be gone during teardown, hence the guard; removing a handler that was never
        // added does nothing.
        if (NetworkManager.Singleton)
        {
            NetworkManager.Singleton.OnServerStarted -= OnServerStarted;
            NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
            NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnected;
        }
    }

    private void OnApplicationQuit()
    {
        Disconnect();
    }

    /// <summary>
    /// Netcode starts before the Steam lobby, so a failed StartHost returns without creating a
    /// lobby; being async void, callers cannot await completion.
    /// </summary>
    public async void StartHost()
    {
        if (!SteamClient.IsValid)
        {
            Debug.LogError($"[Steam] Failed to start Host, Invalid Client!", this);
            return;
        }

        NetworkManager.Singleton.OnServerStarted += OnServerStarted;
        if (!NetworkManager.Singleton.StartHost())
        {
            Debug.LogError($"[Unity.Net] Failed to start Host!", this);
            return;
        }

        // OnLobbyCreated separately applies the friends-only and joinable settings when Steam
        // reports the result.
        CurrentLobby = await SteamMatchmaking.CreateLobbyAsync(maxMembers);
        buttonCanvas.alpha = 0;
        Debug.Log($"[Unity.Net] Started Host! \n" +
                  $"Steam Client: {SteamClient.Name}\n" +
                  $" in Steam Lobby: {CurrentLobby.Value.Id}",this);

    }


    /// <summary>
    /// Connect and disconnect handlers are added before StartClient so the first callbacks are not
    /// missed; OnClientDisconnected removes them again.
    /// </summary>
    public void StartClient(SteamId steamId)
    {
        buttonCanvas.alpha = 0;
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnected;

        // The transport connects to this SteamId; when called from OnLobbyEntered it is the lobby
        // owner.
        transport.targetSteamId = steamId;
        if (!NetworkManager.Singleton.StartClient())
        {
            Debug.LogError($"[Unity.Net] Failed to start Client",this);
            buttonCanvas.alpha = 1;
        }
        else
        {
            Debug.Log($"Join Steam Lobby: {steamId}\n" +
                      $" as Steam User: {SteamClient.Name}", this);
        }
    }

    /// <summary>
    /// Runs on application quit as well, leaving the Steam lobby and shutting down Netcode.
    /// </summary>
    public void Disconnect()
    {
        CurrentLobby?.Leave();
        buttonCanvas.alpha = 1;
        if (CurrentLobby != null)
            CurrentLobby.Value.Leave();

        if (NetworkManager.Singleton)
            NetworkManager.Singleton.Shutdown();
    }


    private void OnServerStarted()
    {
        Debug.Log($"[Unity.Net] Server Started", this);
    }

    private void OnClientConnected(ulong clientId)
    {
        buttonCanvas.alpha = 0;
        Debug.Log($"[Unity.Net] Client {clientId} Connected",this);
    }

    /// <summary>
    /// Unsubscribing here lets a later StartClient add the handlers again without them firing
    /// twice.
    /// </summary>
    private void OnClientDisconnected(ulong clientId)
    {
        Debug.Log($"[Unity.Net] Client {clientId} Disconnected",this);
        buttonCanvas.alpha = 1;
        NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnected;
    }

    private void OnLobbyGameCreated(Lobby lobby, uint ip, ushort port, SteamId steamId)
    {

    }

    private void OnLobbyInvite(Friend friend, Lobby lobby)
    {
        Debug.Log("You got an invite from " + friend.Name,this);
    }

    /// <summary>
    /// The list is rebuilt on every entry, so two members A and B give "Members:\nA\nB". The host
    /// also enters its own lobby, and the IsHost check keeps it from starting a client against
    /// itself.
    /// </summary>
    private void OnLobbyEntered(Lobby lobby)
    {
        membersList.text = "Members:";
        foreach (var member in lobby.Members)
        {
            membersList.text += "\n" + member.Name;
        }

        if (NetworkManager.Singleton.IsHost)
            return;


        CurrentLobby = lobby;
        StartClient(lobby.Owner.Id);
    }

    /// <summary>
    /// Connects to the id Steam supplies without joining the lobby or setting CurrentLobby.
    /// </summary>
    private void OnGameLobbyJoinRequested(Lobby lobby, SteamId id)
    {
        StartClient(id);
    }

    /// <summary>
    /// On a non-OK result the lobby settings are left untouched.
    /// </summary>
    private void OnLobbyCreated(Result result, Lobby lobby)
    {
        if (result != Result.OK)
        {
            Debug.LogError($"[Steam] Lobby could not be created! {result}", this);
            return;
        }

        lobby.SetFriendsOnly();
        lobby.SetJoinable(true);

        Debug.Log($"[Steam] Lobby Created!", this);
    }
}
