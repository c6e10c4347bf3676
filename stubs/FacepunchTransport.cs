// Small working replacement for Netcode's Facepunch transport, over the Steam stand-in.
using Steamworks;
using UnityEngine;

namespace Netcode.Transports.Facepunch;

public class FacepunchTransport : MonoBehaviour
{
    public ulong targetSteamId;

    private void Awake() => SteamClient.Init(480);
    private void OnDestroy() => SteamClient.Shutdown();

    internal bool Connects() => SteamMatchmaking.Lobbies.Exists(lobby =>
        lobby.Owner.Id == targetSteamId && lobby.Members.Contains(lobby.Owner));
}
