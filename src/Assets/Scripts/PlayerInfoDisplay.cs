/*
 * Displays a joining Steam lobby member's large avatar on every listed RawImage and their name in
 * a text field, and holds a SteamId as a network variable. Singleton ends up pointing at the most
 * recently awakened instance.
 */
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoDisplay : NetworkBehaviour
{
    public static PlayerInfoDisplay Singleton { get; private set; }

    /// <summary>
    /// Write permission is Server, so SetSteamId is meant for the server side, while all clients
    /// can read the value.
    /// </summary>
    private NetworkVariable<ulong> steamId = new NetworkVariable<ulong>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    [SerializeField] private List<RawImage> profileImage = new List<RawImage>();
    protected Steamworks.Data.Image avatarImageLoaded;
    [SerializeField] private TMP_Text displayNameText = null;

    private void Awake()
    {
        if (Singleton)
            Destroy(this);
        Singleton = this;
    }

    private void Start()
    {
        SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;
    }

    public void SetSteamId(ulong newSteamId)
    {    
        steamId.Value = newSteamId;
    }

    /// <summary>
    /// Builds a texture sized to the avatar's width and height from its raw bytes; Apply uploads
    /// it, and one texture object is shared by every image in profileImage.
    /// </summary>
    private async void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        Steamworks.Data.Image? avatar = await SteamFriends.GetLargeAvatarAsync(friend.Id);
        avatarImageLoaded = avatar.Value;
        var texture = new Texture2D((int)avatarImageLoaded.Width, (int)avatarImageLoaded.Height);
        texture.LoadRawTextureData(avatarImageLoaded.Data);
        texture.Apply();
        profileImage.ForEach(image => image.texture = texture);
        displayNameText.text = friend.Name;
    }


}
