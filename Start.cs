// The start: builds the scene and plays the README's commands, a status line after each.
using System.Collections.Generic;
using System.Linq;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Start
{
    /// <summary>
    /// Reads standard input lazily, one command per line, until ReadLine returns null; the argument
    /// steam selects the Steam lobby manager instead of GameNetworkManager.
    /// </summary>
    private static void Main(string[] args) => Play(args.Contains("steam"),
        Enumerable.Repeat(System.Console.In, int.MaxValue).Select(input => input.ReadLine()).TakeWhile(line => line != null));

    public static void Play(bool steam, IEnumerable<string> lines)
    {
        var network = new GameObject();
        // The tuple sets the private playerPrefab field by reflection to an action that equips
        // each player object the network manager spawns.
        network.AddComponent<NetworkManager>(("playerPrefab", (System.Action<GameObject>)(player =>
        {
            player.AddComponent<PlayerInput>();
            player.AddComponent<PlayerNetwork>();
        })));
        network.AddComponent<FacepunchTransport>();
        var ui = new GameObject();
        var buttons = ui.AddComponent<CanvasGroup>();
        var members = ui.AddComponent<TMP_Text>(("text", "Members:"));
        var name = ui.AddComponent<TMP_Text>();
        // Field names must match each class's private fields exactly, since an unknown name makes
        // GetField return null and SetValue throw.
        if (steam)
            network.AddComponent<SteamManager>(("ButtonCanvasGroup", buttons), ("membersList", members));
        else
            network.AddComponent<GameNetworkManager>(("buttonCanvas", buttons), ("membersList", members));
        // The click command looks up these buttons by role, and NetworkManagerUI receives them as
        // serverBtn, hostBtn and clientBtn.
        var click = new[] { "server", "host", "client" }.ToDictionary(role => role, role => ui.AddComponent<Button>());
        ui.AddComponent<NetworkManagerUI>(click.Select(button => (button.Key + "Btn", (object)button.Value)).ToArray());
        ui.AddComponent<PlayerInfoDisplay>(("displayNameText", name),
            ("profileImage", new List<RawImage> { ui.AddComponent<RawImage>(), ui.AddComponent<RawImage>() }));
        ui.AddComponent<PlayerInputManager>();
        Application.Frame();
        // A default Lobby skips the constructor, so it is not registered and its Members stays
        // null until an invite replaces it.
        var invited = new Lobby();
        foreach (var line in lines)
        {
            // Two trailing spaces guarantee word[1] and word[2]: frame splits into frame, empty,
            // empty, so its count defaults to 1.
            var word = (line + "  ").Split(' ');
            // When the local user is in no lobby, you is a default with null Members; friend and
            // leave then edit the pending invitation, and no join or leave event is raised.
            var you = SteamMatchmaking.Lobbies.FindLast(l => l.Members.Exists(m => m.Id == SteamClient.SteamId));
            var lobby = you.Members ?? invited.Members;
            Friend friend;
            switch (word[0])
            {
                case "host" when steam: Object.FindObjectOfType<SteamManager>().HostLobby(); break;
                case "host": GameNetworkManager.Singleton.StartHost(); break;
                case "disconnect": GameNetworkManager.Singleton.Disconnect(); break;
                case "click": click[word[1]].onClick.Invoke(); break;
                case "friend":
                    lobby.Add(friend = new Friend { Id = ++SteamClient.last, Name = word[1] });
                    if (you.Members != null)
                        SteamMatchmaking.OnLobbyMemberJoined?.Invoke(you, friend);
                    break;
                case "leave":
                    lobby.Remove(friend = lobby.Find(m => m.Name == word[1]));
                    if (you.Members != null)
                        SteamMatchmaking.OnLobbyMemberDisconnected?.Invoke(you, friend);
                    break;
                case "invite":
                    // The constructor registers this lobby, owned by a new friend with room for 4,
                    // so FindLast can find it once the local user joins.
                    invited = new Lobby(friend = new Friend { Id = ++SteamClient.last, Name = word[1] }, 4);
                    SteamMatchmaking.OnLobbyInvite?.Invoke(friend, invited);
                    break;
                case "accept": SteamFriends.OnGameLobbyJoinRequested?.Invoke(invited, invited.Owner.Id); break;
                case "join": invited.Join(); break;
                // Keys only count as down during the next frame, so key R needs a frame after it.
                case "key": Input.pressed.Add(System.Enum.Parse<KeyCode>(word[1])); break;
                case "move":
                    Object.FindObjectOfType<PlayerNetwork>().OnMove(new InputAction.CallbackContext
                        { value = new Vector2 { x = float.Parse(word[1]), y = float.Parse(word[2]) } });
                    break;
                case "frame":
                    for (int i = word[1] == "" ? 1 : int.Parse(word[1]); i > 0; i--)
                        Application.Frame();
                    break;
                default: System.Console.WriteLine("unknown: " + line); break;
            }
            var net = NetworkManager.Singleton;
            // Host is tested first because a host is also server and client; the position prints
            // like <0.60, 0.00, 0.00>, or none when no player exists.
            System.Console.WriteLine($"{(net.IsHost ? "host" : net.IsServer ? "server" : net.IsClient ? "client" : "off")} | "
                + $"{members.text.Replace('\n', ' ')} | alpha {buttons.alpha} | player "
                + $"{Object.FindObjectOfType<PlayerNetwork>()?.transform.position.ToString("F2") ?? "none"} | name {name.text}");
        }
        // Destroying every object also runs the transport's OnDestroy, which shuts SteamClient
        // down and clears all lobbies.
        Application.Quit();
    }
}
