/*
 * Exercises the shared master-server connection and the room query helpers against the Photon
 * stub. SharedMasterServerConnection instances share one link: the first one starts connecting,
 * each subscriber is told Connected, and the link is only disconnected when the last instance is
 * disposed, while a dropped link disposes all of them. Further tests cover an offline reservation
 * that serves one connection only, and a connect asked for while disconnecting, which waits for
 * the disconnect to finish. GameRoomQuery builds room properties and SQL lobby filters and reads
 * friend and team ids from gv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Davinci.Unity.Utils;
using Renlenia.GameRoomMatchMakeHelper;
using UnityEngine;
using Xunit;
using State = Renlenia.SharedMasterServerConnection.State;

namespace Renlenia.Tests
{
    public class MatchmakingTests
    {
        public MatchmakingTests()
        {
            // Destroying the objects first lets any connection held by them release its share.
            Engine.Reset();
            // Clears the stub's connection state and recorded requests so that every test starts
            // disconnected.
            PhotonNetwork.Reset();
            // The id and name set here are what a connection uses as the Photon user id and player
            // name.
            UniqueComponent<gv>.Instance.user.Id = 7;
            UniqueComponent<gv>.Instance.user.UserName = "me";
        }

        /// <summary>
        /// Subscribes a list to the connection and returns it, so a test can check which states
        /// were emitted and in what order.
        /// </summary>
        private static List<State> watch(SharedMasterServerConnection connection)
        {
            var emitted = new List<State>();
            connection.Subscribe(emitted.Add);
            return emitted;
        }

        [Fact]
        public void ThreeConnectionsShareOneLinkThatTheLastDisposedCloses()
        {
            var connections = new[] { new SharedMasterServerConnection(), new SharedMasterServerConnection(), new SharedMasterServerConnection() };
            var emitted = connections.Select(watch).ToList();
            // Building the first connection starts connecting at once; the other two share that
            // attempt.
            Assert.Equal(PeerState.ConnectingToNameServer, PhotonNetwork.connectionStateDetailed);
            Assert.True(connections[0].IsConnecting);

            Engine.Step(10);
            Assert.Equal(PeerState.ConnectedToMaster, PhotonNetwork.connectionStateDetailed);
            // Each subscriber receives a single Connected and nothing else.
            Assert.All(emitted, e => Assert.Equal(new[] { State.Connected }, e));
            Assert.Equal("me", PhotonNetwork.playerName);
            Assert.Equal("7", PhotonNetwork.AuthValues.UserId);

            connections[0].Dispose();
            connections[1].Dispose();
            Engine.Step();
            // Disposing two of three leaves the link up for the third.
            Assert.True(connections[1].IsDisconnected);
            Assert.True(connections[2].IsConnected);
            connections[2].Dispose();
            // Disposing the last one starts the disconnect, which finishes on the next step.
            Assert.Equal(PeerState.Disconnecting, PhotonNetwork.connectionStateDetailed);
            Engine.Step();
            Assert.Equal(PeerState.Disconnected, PhotonNetwork.connectionStateDetailed);
        }

        [Fact]
        public void AReconnectAskedWhileDisconnectingWaitsForDisconnected()
        {
            var first = new SharedMasterServerConnection();
            Engine.Step(10);
            first.Dispose();
            var second = new SharedMasterServerConnection();
            var emitted = watch(second);
            // The second connection is created while the first is still disconnecting; it reports
            // itself as connecting and reconnects only after the disconnect completes.
            Assert.True(second.IsConnecting);

            Engine.Step();
            Assert.Equal(PeerState.ConnectingToNameServer, PhotonNetwork.connectionStateDetailed);
            Engine.Step(10);
            Assert.Equal(new[] { State.Connected }, emitted);
            Assert.False(second.IsDisposed);
            second.Dispose();
            Engine.Step();
        }

        [Fact]
        public void AnOfflineReservationServesOneConnectOnly()
        {
            SharedMasterServerConnection.reserveOfflineMode();
            var offline = new SharedMasterServerConnection();
            // An offline reservation connects at once and emits Connected before any engine step.
            Assert.Equal(new[] { State.Connected }, watch(offline));
            Assert.True(PhotonNetwork.offlineMode);
            offline.Dispose();
            Engine.Step();

            var online = new SharedMasterServerConnection();
            // The reservation has been used up, so the next connection goes online.
            Assert.False(PhotonNetwork.offlineMode);
            Assert.Equal(PeerState.ConnectingToNameServer, PhotonNetwork.connectionStateDetailed);
            online.Dispose();
            Engine.Step();
        }

        [Fact]
        public void ADropDisposesBothSharedConnections()
        {
            var a = new SharedMasterServerConnection();
            var b = new SharedMasterServerConnection();
            Engine.Step(10);

            // A drop that no connection asked for disposes every connection sharing the link.
            PhotonNetwork.Disconnect();
            Engine.Step();

            Assert.True(a.IsDisposed && b.IsDisposed);
            Assert.Equal(PeerState.Disconnected, PhotonNetwork.connectionStateDetailed);
            var again = new SharedMasterServerConnection();
            // After a drop, a new connection starts over from the name server.
            Assert.Equal(PeerState.ConnectingToNameServer, PhotonNetwork.connectionStateDetailed);
            again.Dispose();
            Engine.Step();
        }

        [Fact]
        public void RoomQueryBuildsPropertiesAndFiltersAndReadsIdsFromGv()
        {
            var props = GameRoomQuery.makeRoomProps("m1", 5, 7, 2);
            // The property keys are exactly the keys listed for the lobby.
            Assert.Equal(GameRoomQuery.makeRoomPropsForLobby(), props.Keys.Cast<string>().OrderBy(k => k));
            // C1 holds the given value as a string, C2 as a long and C3 as an int.
            Assert.Equal(new object[] { "m1", "5", 7L, 2 }, new[] { "C0", "C1", "C2", "C3" }.Select(k => props[k]));

            var filter = new StringBuilder()
                .appendRoomMissionQueryExpression(new[] { "m1" }).Append(" AND ")
                .appendRoomMissionQueryExpression(new[] { "a\"b", "c" }).Append(" AND ")
                .appendRoomInvitedQueryExpression("x\"y").Append(" AND ")
                .appendRoomCreatorQueryExpression(new long[] { 7 }).Append(" AND ")
                .appendRoomCreatorQueryExpression(new long[] { 7, 8 }).Append(" AND ")
                .appendRoomRankQueryExpression(2).ToString();
            // One value gives an equality test and several give IN. Strings are quoted with inner
            // quotes doubled, and ids and ranks are written bare.
            Assert.Equal("(C0=\"m1\") AND (C0 IN(\"a\"\"b\",\"c\")) AND (C1=\"x\"\"y\") AND (C2=7) AND (C2 IN(7,8)) AND (C3=2)", filter);

            var g = UniqueComponent<gv>.Instance;
            Func<long, gv.Friend.FriendStatus, gv.Friend> friend = (id, status) => new gv.Friend { UserInfo = new gv.UserInfo { Id = id }, Status = status };
            g.FriendList.AddRange(new[] { friend(11, gv.Friend.FriendStatus.Friend), friend(12, gv.Friend.FriendStatus.Wait_Accept), friend(13, gv.Friend.FriendStatus.Friend) });
            g.TeamMemberList.AddRange(new[] { 21L, 7L, 22L }.Select(id => new gv.TeamMember { Id = id }));
            // Only friends whose status is Friend are returned.
            Assert.Equal(new long[] { 11, 13 }, GameRoomQuery.getUsersFriendIds());
            // Team member ids leave out the user's own id 7.
            Assert.Equal(new long[] { 21, 22 }, GameRoomQuery.getUsersTeamMemberIds());
        }
    }
}
