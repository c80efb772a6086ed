/*
 * Tests LiveShareConnection over simulated network sessions. A connection that finds no session
 * for a set number of updates hosts one, another connection joins it, and each side sends the
 * registered protocols' data to the other. The constructor and Dispose wrap every test: they keep
 * the game's own connection from hosting or joining during the test, then allow both again.
 * OpenSessions counts the sessions that carry the sharing property. CountingProtocol numbers each
 * send so the test can tell which side's data arrived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixrero.LiveSharing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Tests.Ixrero
{
    public class LiveSharingTests : IDisposable
    {
        public LiveSharingTests()
        {
            // the game's own connection keeps out of these sessions
            SetGameConnection(LiveShareConnection.AllowedConnection.None);
        }

        public void Dispose()
        {
            // Allows the game's connection to host and join again after the test.
            SetGameConnection(LiveShareConnection.AllowedConnection.Host | LiveShareConnection.AllowedConnection.Client);
        }

        private static void SetGameConnection(LiveShareConnection.AllowedConnection allowed)
        {
            if (TestEnvironment.Game.ShareConnection != null)
                TestEnvironment.Game.ShareConnection.AllowedConnections = allowed;
        }

        private class CountingProtocol : ILiveSharedDataProtocol
        {
            public int Sent;
            public List<int> Received = new List<int>();
            /// <summary>
            /// Each transmit writes the next count, so the first send carries 1 and the second
            /// carries 2.
            /// </summary>
            public void Transmit(BinaryWriter ouputStream) { ouputStream.Write(++Sent); }
            public void Recieve(BinaryReader inputStream) { Received.Add(inputStream.ReadInt32()); }
        }

        private static LiveShareConnection NewConnection()
        {
            // as IxreroGame.InitializeLiveShareConnection makes it
            return (LiveShareConnection)Activator.CreateInstance(typeof(LiveShareConnection), true);
        }

        private static int OpenSessions()
        {
            // A temporary gamer on player four does the search and is signed out afterwards.
            SignedInGamer finder = SignedInGamer.SimulateSignIn("finder", PlayerIndex.Four, true);
            var properties = new NetworkSessionProperties();
            properties[LiveShareConnection.SessionPropertyIndex] = LiveShareConnection.SessionPropertyValue;
            // Only sessions whose property slot holds the sharing value are counted.
            int count = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, new[] { finder }, properties, null, null)).Count;
            SignedInGamer.SimulateSignOut(PlayerIndex.Four);
            return count;
        }

        [Fact]
        public void ConnectionsHostJoinAndShareTheRegisteredProtocols()
        {
            var protocol = new CountingProtocol();
            // Both connections use this one registered protocol, so Received collects what either
            // side read.
            ILiveSharedDataProtocolRegistration.Register(protocol, 77u);
            SignedInGamer.SimulateSignIn("host", PlayerIndex.One, true);
            try
            {
                var host = NewConnection();
                for (int i = 0; i < LiveShareConnection.MaxAttemptsBeforeServerCreation; ++i)
                    host.Update();
                // Up to the attempt limit the connection only searches and hosts nothing.
                Assert.Equal(0, OpenSessions());
                host.Update();
                Assert.Equal(1, OpenSessions());

                var client = NewConnection();
                client.Update();    // finds the session and joins, sending its data
                host.Update();      // greets the client with its data and reads the client's
                // The client sent first, so the host read 1.
                Assert.Equal(new List<int> { 1 }, protocol.Received);
                client.Update();    // reads the host's data
                Assert.Equal(2, protocol.Received.Count);
                // The host's send was the second one, so the client read 2.
                Assert.Equal(2, protocol.Received[1]);

                SignedInGamer.SimulateSignOut(PlayerIndex.One);
                // Signing out the host's gamer ends its session.
                Assert.Equal(0, OpenSessions());
                host.Update();      // signed out, it looks for nothing more
                Assert.Equal(0, OpenSessions());
            }
            finally
            {
                // Runs even when an assert fails, so no signed-in gamer carries over into other
                // tests.
                SignedInGamer.SimulateSignOut(PlayerIndex.One);
            }
        }

        [Fact]
        public void NobodyOnLiveMeansNoSession()
        {
            SignedInGamer.SimulateSignIn("offline", PlayerIndex.Two, false);
            try
            {
                var connection = NewConnection();
                // Runs one update past the point where a player signed in to Live would host, yet
                // a gamer signed in without Live opens nothing.
                for (int i = 0; i <= LiveShareConnection.MaxAttemptsBeforeServerCreation; ++i)
                    connection.Update();
                Assert.Equal(0, OpenSessions());
            }
            finally
            {
                SignedInGamer.SimulateSignOut(PlayerIndex.Two);
            }
        }
    }
}
