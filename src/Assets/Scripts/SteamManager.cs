/*
 * Runs a Steam lobby flow that drives Unity Netcode. HostLobby requests a lobby, LobbyCreated
 * makes it friends-only and joinable and then starts the Netcode host, and a friend's join request
 * joins the lobby. Entering a lobby hides and disables the button canvas, appends members to the
 * list, and on non-hosts points the Facepunch transport at the lobby owner and starts a Netcode
 * client. Steam events are bound in OnEnable and removed in OnDisable, so the component reacts
 * only while enabled; pressing R logs the Steam relay network status.
 */
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using System;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class SteamManager : MonoBehaviour
{
    private Lobby? currentLobby;
    [SerializeField] private CanvasGroup ButtonCanvasGroup = null;
    [SerializeField] private TMP_Text membersList;
    public async void HostLobby()
    {
        Debug.Log("Hosting Lobby");
        // Lobby capacity is 100 here; a null result means creation failed, and LobbyCreated runs
        // separately from the Steam callback.
        currentLobby = await SteamMatchmaking.CreateLobbyAsync(100);
        if (!currentLobby.HasValue)
        {
            Debug.Log("Lobby Failed to Host");
            return;
        }
        Debug.Log("Lobby Hosted");
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Debug.LogWarning($"Relay Status: {SteamNetworkingUtils.Status}");
        }
    }

    private void OnEnable()
    {
        SteamMatchmaking.OnLobbyCreated += LobbyCreated;
        SteamMatchmaking.OnLobbyEntered += LobbyEntered;
        SteamFriends.OnGameLobbyJoinRequested += GameLobbyJoinRequested;
        SteamMatchmaking.OnLobbyMemberJoined += LobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberDisconnected += LobbyMemberDisconnected;
    }

    /// <summary>
    /// Appends only the new name; the full rebuild happens on disconnect.
    /// </summary>
    private void LobbyMemberJoined(Lobby lobby, Friend friend)
    {
        membersList.text += "\n" + friend.Name;
        Debug.Log(friend.Name + " joined the lobby");
    }

    private void LobbyMemberDisconnected(Lobby lobby, Friend friend)
    {
        // Rebuilt from scratch from lobby.Members instead of removing a single line.
        membersList.text = "Members:";
        foreach (Friend member in lobby.Members)
        {
            membersList.text += "\n" + member.Name;
        }
    }

    private void OnDisable()
    {
        SteamMatchmaking.OnLobbyCreated -= LobbyCreated;
        SteamMatchmaking.OnLobbyEntered -= LobbyEntered;
        SteamFriends.OnGameLobbyJoinRequested -= GameLobbyJoinRequested;
        SteamMatchmaking.OnLobbyMemberJoined -= LobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberDisconnected -= LobbyMemberDisconnected;
    }

    /// <summary>
    /// Exceptions from Join are caught and logged; a successful join leads on to LobbyEntered.
    /// </summary>
    private async void GameLobbyJoinRequested(Lobby lobby, SteamId steamUserId)
    {
        try
        {
            await lobby.Join();
            Debug.Log($"Joined Lobby: {lobby.Id}");
        }
        catch
        {
            Debug.LogError("Failed to join Friends Room");
        }
    }

    /// <summary>
    /// All three canvas flags are cleared so the buttons are invisible and ignore clicks, not just
    /// transparent.
    /// </summary>
    private void LobbyEntered(Lobby lobby)
    {
        ButtonCanvasGroup.alpha = 0;
        ButtonCanvasGroup.blocksRaycasts = false;
        ButtonCanvasGroup.interactable = false;

        Debug.Log($"Entered Lobby: {lobby.Id}");

        // Appends without clearing first, so names are added after whatever the list already
        // shows.
        foreach (var member in lobby.Members)
        {
            membersList.text += "\n" + member.Name;
        }

        // When LobbyCreated has already started the host, this stops the host from connecting to
        // its own lobby as a client.
        if (NetworkManager.Singleton.IsHost)
            return;

        // The transport on NetworkManager's GameObject will connect to the lobby owner's SteamId.
        NetworkManager.Singleton.gameObject.GetComponent<FacepunchTransport>().targetSteamId = lobby.Owner.Id;

        // On failure the canvas is made visible and clickable again.
        if (!NetworkManager.Singleton.StartClient())
        {
            Debug.LogError($"[Unity.Net] Failed to start Client", this);
            ButtonCanvasGroup.alpha = 1;
            ButtonCanvasGroup.blocksRaycasts = true;
            ButtonCanvasGroup.interactable = true;
            return;
        }
    }

    private void LobbyCreated(Result result, Lobby lobby)
    {
        if (result != Result.OK)
        {
            Debug.Log($"Failed to create Lobby: {lobby.Id}");
            return;
        }

        lobby.SetFriendsOnly();
        lobby.SetJoinable(true);

        // The Netcode host starts only after lobby creation succeeds and its settings are applied.
        NetworkManager.Singleton.StartHost();

        Debug.Log($"Created Lobby: {lobby.Id}");
    }
}
