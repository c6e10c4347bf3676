// Plain stand-in for the Steam service and Facepunch.Steamworks; callbacks are raised at once.
global using SteamId = System.UInt64;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public enum Result { OK }

    public struct Friend
    {
        public SteamId Id;
        public string Name;
    }

    public static class SteamClient
    {
        public static bool IsValid;
        public static readonly SteamId SteamId = 76561198000000001;
        internal static SteamId last = SteamId;
        public static string Name => Environment.UserName;
        internal static Friend Me => new() { Id = SteamId, Name = Name };

        /// <summary>
        /// Init ignores appid and only sets IsValid, while Facepunch's Init connects to a running
        /// Steam client and throws when it cannot.
        /// </summary>
        public static void Init(uint appid) => IsValid = true;
        public static void Shutdown()
        {
            IsValid = false;
            SteamMatchmaking.Lobbies.Clear();
        }
    }

    public static class SteamMatchmaking
    {
        public static readonly List<Lobby> Lobbies = new();
        public static Action<Result, Lobby> OnLobbyCreated;
        public static Action<Lobby> OnLobbyEntered;
        public static Action<Lobby, uint, ushort, SteamId> OnLobbyGameCreated;
        public static Action<Friend, Lobby> OnLobbyInvite;
        public static Action<Lobby, Friend> OnLobbyMemberJoined, OnLobbyMemberDisconnected;

        /// <summary>
        /// Both callbacks fire before the task returns, while in Facepunch they arrive later from
        /// Steam.
        /// </summary>
        public static Task<Lobby?> CreateLobbyAsync(int maxMembers)
        {
            var lobby = new Lobby(SteamClient.Me, maxMembers);
            OnLobbyCreated?.Invoke(Result.OK, lobby);
            OnLobbyEntered?.Invoke(lobby);
            return Task.FromResult<Lobby?>(lobby);
        }
    }

    public static class SteamFriends
    {
        public static Action<Lobby, SteamId> OnGameLobbyJoinRequested;

        public static Task<Image?> GetLargeAvatarAsync(SteamId id) =>
            Task.FromResult<Image?>(new Image { Width = 2, Height = 1, Data = BitConverter.GetBytes(id) });
    }

    public static class SteamNetworkingUtils
    {
        public static string Status => SteamClient.IsValid ? "Current" : "CannotTry";
    }
}

namespace Steamworks.Data
{
    public struct Image
    {
        public uint Width, Height;
        public byte[] Data;
    }

    public struct Lobby
    {
        public SteamId Id;
        public Friend Owner;
        public int MaxMembers;
        public List<Friend> Members;

        public Lobby(Friend owner, int maxMembers)
        {
            (Id, Owner, MaxMembers, Members) = (++SteamClient.last, owner, maxMembers, new() { owner });
            SteamMatchmaking.Lobbies.Add(this);
        }

        public void SetFriendsOnly() { }
        public void SetJoinable(bool joinable) { }
        public void Leave() => Members.RemoveAll(m => m.Id == SteamClient.SteamId);

        public Task Join()
        {
            if (Members.Count >= MaxMembers)
                throw new InvalidOperationException("The lobby is full");
            Members.Add(SteamClient.Me);
            SteamMatchmaking.OnLobbyEntered?.Invoke(this);
            return Task.CompletedTask;
        }
    }
}
