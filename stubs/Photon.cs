// Stand-in for the Photon realtime client and its matchmaking server: no network. The connection states
// are walked one per engine frame; rooms are held in memory; room calls answer at once (true when done).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Indexing a missing key throws KeyNotFoundException here, as Dictionary does, whereas
    /// Photon's Hashtable indexer returns null.
    /// </summary>
    public class Hashtable : Dictionary<object, object> { }
}

public enum PeerState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver,
    ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver,
    ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster,
    ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

public enum ConnectionState { disconnected, connecting, connected, disconnecting }

public enum LobbyType { Default, SqlLobby }

/// <summary>The stand-in fills the first matching room whatever the mode.</summary>
public enum MatchmakingMode { FillRoom, SerialMatching, RandomMatching }

public class AuthenticationValues
{
    public AuthenticationValues(string userId) { UserId = userId; }

    public string UserId { get; set; }
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby("", LobbyType.Default);

    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }

    public string Name { get; private set; }

    public LobbyType Type { get; private set; }

    public bool Is(TypedLobby other) { return other != null && other.Name == Name && other.Type == Type; }

    public override string ToString() { return Name + " (" + Type + ")"; }
}

public class RoomOptions
{
    public byte MaxPlayers { get; set; }

    public Hashtable CustomRoomProperties { get; set; } = new Hashtable();

    public string[] CustomRoomPropertiesForLobby { get; set; } = new string[0];
}

public class Room
{
    public string Name { get; set; }

    public TypedLobby Lobby { get; set; }

    public Hashtable CustomProperties { get; set; } = new Hashtable();

    public string[] PropertiesListedInLobby { get; set; } = new string[0];

    public byte MaxPlayers { get; set; }

    public int PlayerCount { get; set; }

    public override string ToString()
    {
        var props = string.Join(", ", CustomProperties.Select(p => p.Key + "=" + p.Value));
        return string.Format("{0} in {1} [{2}] {3}/{4}", Name, Lobby, props, PlayerCount, MaxPlayers);
    }
}

/// <summary>A room call as the stand-in's server received it.</summary>
public class RoomRequest
{
    public string Operation;
    public string RoomName;
    public TypedLobby Lobby;
    public string SqlLobbyFilter;
    public Hashtable ExpectedProperties;
    public RoomOptions Options;
}

public static class PhotonNetwork
{
    private static readonly Queue<PeerState> walk = new Queue<PeerState>();
    private static IDisposable ticker;
    private static bool offline;

    public static PeerState connectionStateDetailed { get; private set; } = PeerState.PeerCreated;

    public static ConnectionState connectionState
    {
        get
        {
            switch (connectionStateDetailed)
            {
                case PeerState.Uninitialized:
                case PeerState.PeerCreated:
                case PeerState.Disconnected:
                    return ConnectionState.disconnected;
                case PeerState.Disconnecting:
                case PeerState.DisconnectingFromMasterserver:
                case PeerState.DisconnectingFromNameServer:
                    return ConnectionState.disconnecting;
                case PeerState.ConnectingToNameServer:
                case PeerState.ConnectedToNameServer:
                case PeerState.Authenticating:
                case PeerState.ConnectingToMasterserver:
                    return ConnectionState.connecting;
            }
            return ConnectionState.connected;
        }
    }

    public static bool connected { get { return connectionState == ConnectionState.connected; } }

    /// <summary>Setting true counts as connected to the master at once; setting it back false drops.</summary>
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            // Photon refuses to go offline while connected and logs an error, and it sends
            // OnConnectedToMaster on going offline; here any state switches at once and no message
            // is sent.
            if (value != offline)
            {
                offline = value;
                leaveRoom();
                setWalk(value ? PeerState.ConnectedToMaster : PeerState.Disconnected);
            }
        }
    }

    public static bool autoJoinLobby = true;

    public static string playerName;

    public static AuthenticationValues AuthValues;

    public static Room room { get; private set; }

    public static TypedLobby lobby { get; private set; }

    /// <summary>The rooms that the server stand-in holds; a host may add other players' rooms.</summary>
    public static readonly List<Room> Rooms = new List<Room>();

    /// <summary>Every room call, in order, with the lobby, filter and options it was asked with.</summary>
    public static readonly List<RoomRequest> Requests = new List<RoomRequest>();

    /// <summary>
    /// gameVersion is ignored, whereas Photon matches players only with clients of the same game
    /// version.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connectionState != ConnectionState.disconnected)
        {
            Debug.Log("ConnectUsingSettings() failed: can only connect while disconnected, now " + connectionStateDetailed);
            return false;
        }
        var states = new List<PeerState> { PeerState.ConnectingToNameServer, PeerState.ConnectedToNameServer,
            PeerState.Authenticating, PeerState.ConnectingToMasterserver, PeerState.ConnectedToMaster };
        if (autoJoinLobby)
        {
            lobby = TypedLobby.Default;
            states.Add(PeerState.JoinedLobby);
        }
        setWalk(states.ToArray());
        return true;
    }

    public static void Disconnect()
    {
        offline = false;
        leaveRoom();
        if (connectionState != ConnectionState.disconnected && connectionState != ConnectionState.disconnecting)
        {
            setWalk(PeerState.Disconnecting, PeerState.Disconnected);
        }
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var request = record("CreateRoom", roomName, typedLobby, null, null, roomOptions);
        // A taken name makes this return false; Photon returns true once the request is queued and
        // reports the taken name later through OnPhotonCreateRoomFailed.
        if (!canCallRoom(request.Operation) || (!offline && Rooms.Any(r => r.Name == roomName)))
        {
            return false;
        }
        join(create(request));
        return true;
    }

    /// <summary>Joins the first held room of the lobby that has a place and matches; false when none does.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers,
        MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
    {
        var request = record("JoinRandomRoom", null, typedLobby, sqlLobbyFilter, expectedCustomRoomProperties, null);
        if (!canCallRoom(request.Operation))
        {
            return false;
        }
        if (offline)
        {
            join(create(request));
            return true;
        }
        // Rooms here have no open or visible flag, so any listed room with a place can match,
        // whereas Photon's server skips closed and hidden rooms.
        var found = Rooms.FirstOrDefault(r => r.Lobby.Is(request.Lobby) && r.PlayerCount > 0 && r.PlayerCount < max(r)
            && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
            && (expectedCustomRoomProperties ?? new Hashtable()).All(p => r.CustomProperties.ContainsKey(p.Key)
                && Equals(r.CustomProperties[p.Key], p.Value))
            && (request.Lobby.Type != LobbyType.SqlLobby || string.IsNullOrEmpty(sqlLobbyFilter)
                || SqlFilter.Matches(sqlLobbyFilter, r)));
        if (found != null)
        {
            join(found);
        }
        // False when nothing matches; Photon returns true for a queued request and reports the
        // miss later through OnPhotonRandomJoinFailed.
        return found != null;
    }

    /// <summary>Back to a fresh client and an empty server (for tests).</summary>
    public static void Reset()
    {
        if (ticker != null)
        {
            ticker.Dispose();
            ticker = null;
        }
        walk.Clear();
        offline = false;
        room = null;
        lobby = null;
        connectionStateDetailed = PeerState.PeerCreated;
        autoJoinLobby = true;
        playerName = null;
        AuthValues = null;
        Rooms.Clear();
        Requests.Clear();
    }

    /// <summary>The first state now, each next one a frame later.</summary>
    private static void setWalk(params PeerState[] states)
    {
        walk.Clear();
        foreach (var state in states.Skip(1))
        {
            walk.Enqueue(state);
        }
        connectionStateDetailed = states[0];
        if (ticker != null)
        {
            ticker.Dispose();
        }
        ticker = walk.Count == 0 ? null : Engine.OnFrame(() =>
        {
            connectionStateDetailed = walk.Dequeue();
            if (walk.Count == 0)
            {
                ticker.Dispose();
                ticker = null;
            }
        });
    }

    private static bool canCallRoom(string operation)
    {
        var ready = offline ? room == null
            : connectionStateDetailed == PeerState.ConnectedToMaster || connectionStateDetailed == PeerState.JoinedLobby;
        if (!ready)
        {
            Debug.Log(operation + " failed: not on the master server, now " + connectionStateDetailed);
        }
        return ready;
    }

    private static RoomRequest record(string operation, string roomName, TypedLobby typedLobby, string filter,
        Hashtable expected, RoomOptions options)
    {
        var request = new RoomRequest
        {
            Operation = operation, RoomName = roomName, Lobby = typedLobby ?? lobby ?? TypedLobby.Default,
            SqlLobbyFilter = filter, ExpectedProperties = expected, Options = options ?? new RoomOptions()
        };
        Requests.Add(request);
        return request;
    }

    private static Room create(RoomRequest request)
    {
        var created = new Room
        {
            Name = request.RoomName ?? Guid.NewGuid().ToString(), Lobby = request.Lobby,
            MaxPlayers = request.Options.MaxPlayers, PropertiesListedInLobby = request.Options.CustomRoomPropertiesForLobby,
        };
        foreach (var p in request.Options.CustomRoomProperties)
        {
            created.CustomProperties[p.Key] = p.Value;
        }
        if (!offline)
        {
            Rooms.Add(created);
        }
        return created;
    }

    private static void join(Room target)
    {
        target.PlayerCount++;
        room = target;
        connectionStateDetailed = PeerState.Joined;
    }

    private static void leaveRoom()
    {
        if (room != null)
        {
            room.PlayerCount--;
            room = null;
        }
    }

    private static int max(Room r) { return r.MaxPlayers == 0 ? int.MaxValue : r.MaxPlayers; }

    /// <summary>
    /// The SQL lobby filter as the server reads it, for what the game builds: (Cn="text"), (Cn=number),
    /// (Cn IN(...)), grouped by parentheses and joined by AND / OR. Only the lobby-listed properties count.
    /// </summary>
    private class SqlFilter
    {
        private readonly List<string> tokens;
        private readonly Room target;
        private int pos;

        private SqlFilter(string sql, Room target)
        {
            tokens = Regex.Matches(sql, "\"(?:[^\"]|\"\")*\"|[\\w.+-]+|[=(),]").Select(m => m.Value).ToList();
            this.target = target;
        }

        public static bool Matches(string sql, Room target)
        {
            var filter = new SqlFilter(sql, target);
            var result = filter.or();
            if (filter.pos != filter.tokens.Count)
            {
                // A filter this parser cannot read throws out of JoinRandomRoom; Photon's client
                // sends the filter to its server unread instead of throwing.
                throw new FormatException("lobby filter not understood: " + sql);
            }
            return result;
        }

        private bool or()
        {
            var result = and();
            while (accept("OR"))
            {
                result = and() | result;
            }
            return result;
        }

        private bool and()
        {
            var result = term();
            while (accept("AND"))
            {
                result = term() & result;
            }
            return result;
        }

        private bool term()
        {
            if (accept("("))
            {
                var inner = or();
                expect(")");
                return inner;
            }
            var key = next();
            if (accept("IN"))
            {
                expect("(");
                var any = equal(key, next());
                while (accept(","))
                {
                    any = equal(key, next()) | any;
                }
                expect(")");
                return any;
            }
            expect("=");
            return equal(key, next());
        }

        private bool equal(string key, string literal)
        {
            object value;
            if (!target.PropertiesListedInLobby.Contains(key) || !target.CustomProperties.TryGetValue(key, out value) || value == null)
            {
                return false;
            }
            if (literal.StartsWith("\""))
            {
                return value as string == literal.Substring(1, literal.Length - 2).Replace("\"\"", "\"");
            }
            double number;
            return !(value is string) && double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                && Convert.ToDouble(value, CultureInfo.InvariantCulture) == number;
        }

        private string next()
        {
            if (pos >= tokens.Count)
            {
                throw new FormatException("lobby filter ends early");
            }
            return tokens[pos++];
        }

        private bool accept(string token)
        {
            if (pos < tokens.Count && string.Equals(tokens[pos], token, StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                return true;
            }
            return false;
        }

        private void expect(string token)
        {
            if (!accept(token))
            {
                throw new FormatException("lobby filter: '" + token + "' expected at token " + pos);
            }
        }
    }
}
