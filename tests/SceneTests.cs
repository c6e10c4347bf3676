/*
 * Drives the whole scene through Start.Play with scripted command lines and asserts on the console
 * output it captures. Run redirects Console to a buffer and feeds the lines lazily. After the last
 * line it stores the first registered lobby and runs an optional check while the scene is still
 * alive. Theories look for a fragment of the output, with ME replaced by the local Steam name, and
 * facts inspect lobbies, avatar images and scene objects. Static state such as singletons, the
 * lobby list and the id counter carries across runs, so parallel tests are disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
    /// <summary>
    /// Set by Run after the last command; it is a default Lobby with null Members when no lobby is
    /// registered.
    /// </summary>
    private static Lobby lobby;

    // Plays the lines through the start; check runs before it quits.
    private static string Run(bool steam, Action check, params string[] lines)
    {
        // Start.Play pulls these lines in its foreach, so the code after the loop runs after the
        // last command's status line and before Application.Quit.
        IEnumerable<string> Play()
        {
            foreach (var line in lines)
                yield return line;
            lobby = SteamMatchmaking.Lobbies.Find(l => true);
            check?.Invoke();
        }
        var output = new StringWriter();
        Console.SetOut(output);
        Start.Play(steam, Play());
        return output.ToString();
    }

    // ME: the local Steam user's name
    [Theory]
    [InlineData(false, "Client 1 Connected", "invite Ann", "accept")]
    [InlineData(false, "client | Members: Ann ME | alpha 0 | player <0.06", "host", "disconnect", "invite Ann", "join", "move 1 0", "frame")]
    [InlineData(false, "as Steam User: ME\noff | Members: | alpha 1", "invite Ann", "leave Ann", "accept")]
    [InlineData(true, "Failed to join Friends Room\noff", "invite Ann", "friend B", "friend C", "friend D", "accept")]
    [InlineData(true, "Members: ME Cy Di |", "host", "friend Bob", "friend Cy", "leave Bob", "friend Di")]
    [InlineData(true, "Warning: Relay Status: Current", "key R", "frame")]
    [InlineData(false, "player <0.60, 0.00, 0.00> | name \n0; randomNumber:", "host", "move 1 0", "frame 10", "key T", "frame")]
    [InlineData(true, "client | Members: Ann ME | alpha 0 | player <0.00, 0.00, 0.00> | name \n1; randomNumber:", "invite Ann", "accept", "key T", "frame")]
    [InlineData(false, "host | Members:", "click host")]
    [InlineData(false, "Connected\nclient |", "invite Ann", "accept", "disconnect", "click client")]
    [InlineData(true, "server | Members: Ann ME | alpha 1", "click server", "invite Ann", "accept")]
    public void Plays(bool steam, string expected, params string[] lines) =>
        Assert.Contains(expected.Replace("ME", SteamClient.Name), Run(steam, null, lines));

    [Fact]
    public void HostGame()
    {
        // The second host is expected to fail and print Failed to start Host!.
        var output = Run(false, null, "host", "host");
        Assert.Contains($"Server Started\n[Steam] Lobby Created!\n[Unity.Net] Started Host! \nSteam Client: {SteamClient.Name}\n in Steam Lobby: {lobby.Id}\nhost |", output);
        Assert.Contains("Failed to start Host!", output);
        // Checked after Run returns: the copied struct shares its Members list by reference, so it
        // sees the list that quitting left empty.
        Assert.Empty(lobby.Members);
        Assert.Equal(4, lobby.MaxMembers);
        Assert.Contains("Invalid Client!", Run(false, () => { SteamClient.Shutdown(); GameNetworkManager.Singleton.StartHost(); }));
    }

    [Fact]
    public void DisconnectLeavesTheLobby()
    {
        Assert.EndsWith($"off | Members: {SteamClient.Name} | alpha 1 | player none | name \n", Run(false, () => Assert.Empty(lobby.Members), "host", "disconnect"));
    }

    [Fact]
    public void SteamHostLobby()
    {
        Assert.Contains("Lobby Hosted\nhost", Run(true, () => Assert.False(UnityEngine.Object.FindObjectOfType<CanvasGroup>().interactable), "host"));
        Assert.Equal(100, lobby.MaxMembers);
    }

    [Fact]
    public void PlayerInfo()
    {
        // The stub avatar's data is the bytes of the id, so every image holding the bytes of
        // SteamClient.last was loaded for Bob, the newest id.
        Assert.EndsWith("name Bob\n", Run(false, () => Assert.All(Application.Components.OfType<RawImage>(),
            image => Assert.Equal(BitConverter.GetBytes(SteamClient.last), image.texture.data)), "host", "friend Bob"));
        Run(false, () => PlayerInfoDisplay.Singleton.SetSteamId(1), "host");
        // After accepting an invite the same call that passed as host is expected to throw.
        Run(false, () => Assert.Throws<InvalidOperationException>(() => PlayerInfoDisplay.Singleton.SetSteamId(1)), "invite Ann", "accept");
    }

    [Fact]
    public void OnePlayerInputManager() =>
        Run(false, () => Assert.False(new GameObject().AddComponent<PlayerInputManager>().gameObject));
}
