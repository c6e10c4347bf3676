using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    private static readonly string Me = SteamClient.Name;
    private static Lobby lobby;

    // Plays the lines through the start and returns what it printed; check runs before it quits.
    private static string Run(bool steam, Action check, params string[] lines)
    {
        IEnumerable<string> Play()
        {
            foreach (var line in lines)
                yield return line;
            (check ?? (() => lobby = SteamMatchmaking.Lobbies.Find(l => true)))();
        }
        var output = new StringWriter();
        Console.SetOut(output);
        Start.Play(steam, Play());
        return output.ToString();
    }

    [Fact]
    public void HostGame()
    {
        var output = Run(false, null, "host", "host");
        Assert.True(lobby.MaxMembers == 4 && lobby.Settings["friends-only"] && lobby.Settings["joinable"]);
        Assert.Contains($"Started\n[Steam] Lobby Created!\n[Unity.Net] Started Host! \nSteam Client: {Me}\n in Steam Lobby: {lobby.Id}\nhost | Members: {Me} | alpha 0 | player <0", output);
        Assert.Contains("Failed to start Host!", output);
        Assert.Contains("Invalid Client!", Run(false, () => { SteamClient.Shutdown(); GameNetworkManager.Singleton.StartHost(); }));
    }

    [Fact]
    public void JoinFriendsGame()
    {
        Assert.Contains("Client 1 Connected", Run(false, null, "invite Ann", "accept"));
        Assert.EndsWith($"client | Members: Ann {Me} | alpha 0 | player <0.06, 0.00, 0.00> | name \n", Run(false, null, "invite Ann", "join", "move 1 0", "frame"));
        var output = Run(false, null, "invite Ann", "leave Ann", "accept");
        Assert.Contains("Client 0 Disconnected", output);
        Assert.EndsWith("off | Members: | alpha 1 | player none | name \n", output);
    }

    [Fact]
    public void DisconnectAndQuitLeaveTheLobby()
    {
        Assert.EndsWith($"off | Members: {Me} | alpha 1 | player none | name \n", Run(false, null, "host", "disconnect"));
        Assert.Empty(lobby.Members);
        Run(false, null, "host");
        Assert.Empty(lobby.Members);
    }

    [Fact]
    public void SteamHostLobby()
    {
        CanvasGroup buttons = null;
        Assert.Contains($"host | Members: {Me} | alpha 0", Run(true, () => (lobby, buttons) = (SteamMatchmaking.Lobbies[0], UnityEngine.Object.FindObjectOfType<CanvasGroup>()), "host"));
        Assert.True(lobby.MaxMembers == 100 && lobby.Settings["friends-only"] && lobby.Settings["joinable"] && !buttons.interactable);
    }

    [Fact]
    public void SteamJoinOnRequest()
    {
        Assert.Contains($"client | Members: Ann {Me} | alpha 0 | player <0", Run(true, null, "invite Ann", "accept"));
        Assert.Contains("Failed to join Friends Room\noff", Run(true, null, "invite Ann", "friend B", "friend C", "friend D", "accept"));
    }

    [Fact]
    public void MembersList()
    {
        var output = Run(true, null, "host", "friend Bob", "friend Cy", "leave Bob");
        Assert.Contains($"Members: {Me} Bob Cy |", output);
        Assert.Contains($"Members: {Me} Cy |", output);
    }

    [Fact]
    public void RelayStatus() => Assert.Contains("Warning: Relay Status: Current", Run(true, null, "key R", "frame"));

    [Fact]
    public void PlayerOnHostAndClient()
    {
        var output = Run(false, null, "host", "move 1 0", "frame 10", "key T", "frame");
        Assert.Contains("player <0.60, 0.00, 0.00>", output);
        Assert.Matches(@"\n0; randomNumber:\d\d?\n", output);
        Assert.Matches(@"\n1; randomNumber:\d\d?\n", Run(true, null, "invite Ann", "accept", "key T", "frame"));
    }

    [Fact]
    public void OnePlayerInputManager() => Run(false, () =>
    {
        var first = PlayerInputManager.instance;
        Assert.False(new GameObject().AddComponent<PlayerInputManager>().gameObject);
        Assert.Same(first, PlayerInputManager.instance);
    });
}
