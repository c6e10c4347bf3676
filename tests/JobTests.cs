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
    private static Lobby lobby;

    // Plays the lines through the start; check runs before it quits.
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

    // ME: the local Steam user's name
    [Theory]
    [InlineData(false, "Failed to start Host!\nhost | Members: ME | alpha 0 | player <0", "host", "host")]
    [InlineData(false, "Client 1 Connected", "invite Ann", "accept")]
    [InlineData(false, "client | Members: Ann ME | alpha 0 | player <0.06", "invite Ann", "join", "move 1 0", "frame")]
    [InlineData(false, "as Steam User: ME\noff | Members: | alpha 1", "invite Ann", "leave Ann", "accept")]
    [InlineData(false, "off | Members: ME | alpha 1 | player none", "host", "disconnect")]
    [InlineData(true, "Lobby Hosted\nhost | Members: ME | alpha 0", "host")]
    [InlineData(true, "client | Members: Ann ME | alpha 0 | player <0", "invite Ann", "accept")]
    [InlineData(true, "Failed to join Friends Room\noff", "invite Ann", "friend B", "friend C", "friend D", "accept")]
    [InlineData(true, "Members: ME Cy Di |", "host", "friend Bob", "friend Cy", "leave Bob", "friend Di")]
    [InlineData(true, "Warning: Relay Status: Current", "key R", "frame")]
    [InlineData(false, "player <0.60, 0.00, 0.00>", "host", "move 1 0", "frame 10")]
    [InlineData(false, "\n0; randomNumber:", "host", "key T", "frame")]
    [InlineData(true, "\n1; randomNumber:", "invite Ann", "accept", "key T", "frame")]
    [InlineData(true, "server | Members:", "click server")]
    [InlineData(false, "host | Members:", "click host")]
    [InlineData(false, "Connected\nclient |", "invite Ann", "accept", "disconnect", "click client")]
    [InlineData(true, "server | Members: Ann ME | alpha 1", "click server", "invite Ann", "accept")]
    public void Plays(bool steam, string expected, params string[] lines) =>
        Assert.Contains(expected.Replace("ME", SteamClient.Name), Run(steam, null, lines));

    [Fact]
    public void HostGame()
    {
        var output = Run(false, null, "host");
        Assert.Contains($"Server Started\n[Steam] Lobby Created!\n[Unity.Net] Started Host! \nSteam Client: {SteamClient.Name}\n in Steam Lobby: {lobby.Id}\n", output);
        Assert.Equal(4, lobby.MaxMembers);
        Assert.Contains("Invalid Client!", Run(false, () => { SteamClient.Shutdown(); GameNetworkManager.Singleton.StartHost(); }));
    }

    [Fact]
    public void DisconnectAndQuitLeaveTheLobby()
    {
        Run(false, null, "host", "disconnect");
        Assert.Empty(lobby.Members);
        Run(false, null, "host");
        Assert.Empty(lobby.Members);
    }

    [Fact]
    public void SteamHostLobby()
    {
        CanvasGroup buttons = null;
        Run(true, () => (lobby, buttons) = (SteamMatchmaking.Lobbies[0], UnityEngine.Object.FindObjectOfType<CanvasGroup>()), "host");
        Assert.True(lobby.MaxMembers == 100 && !buttons.interactable && !buttons.blocksRaycasts);
    }

    [Fact]
    public void OnePlayerInputManager() =>
        Run(false, () => Assert.False(new GameObject().AddComponent<PlayerInputManager>().gameObject));
}
