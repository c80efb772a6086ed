/*
 * Keeps one networked player-match session going for sharing data, driven by repeated Update
 * calls. While disconnected it searches for a matching session, and after enough failed searches
 * it creates one itself. The find, join and create callbacks move a private state value through
 * Searching, Joining, Creating and Connected. All of them, the sign-in handlers and Update take
 * the same lock on the instance. Once in a session, the local gamer sends every registered
 * protocol's data to each remote gamer and feeds what it receives back into those protocols.
 * AllowedConnections controls which roles may be taken, and changing it can end the current
 * session or attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;

namespace Ixrero.LiveSharing
{
    public class LiveShareConnection
    {
        /// <summary>
        /// Written into the session properties for both finds and creates, so searches only match
        /// sessions created with this same value at this index.
        /// </summary>
        public const int SessionPropertyIndex = 0;
        public const int SessionPropertyValue = int.MaxValue - 1;
        /// <summary>
        /// Size of the queue of recent host gamertags used to rank found sessions.
        /// </summary>
        public const int MaxPreviousHostDepth = 10;
        /// <summary>
        /// Number of consecutive searches AttemptConnection makes before it falls back to hosting,
        /// if hosting is allowed.
        /// </summary>
        public const int MaxAttemptsBeforeServerCreation = 10;

        /// <summary>
        /// Roles this instance may take; both flags together allow both joining others and hosting.
        /// </summary>
        [Flags]
        public enum AllowedConnection
        {
            None = 0,
            Host = 1,
            Client = 2,
        }

        /// <summary>
        /// Update acts only in Connected and Disconnected; the other states wait for an
        /// asynchronous callback. Disconnecting marks an attempt whose callback must throw away its
        /// result, and Disabled stops all attempts.
        /// </summary>
        private enum ConnectionState
        {
            Disabled,
            Disconnecting,
            Disconnected,
            Connected,
            Searching,
            Joining,
            Creating,
        }

        /// <summary>
        /// Searches made since the last session was entered or the last fallback to hosting;
        /// compared with MaxAttemptsBeforeServerCreation.
        /// </summary>
        private int m_findAttemptCount;
        private NetworkSession __m_session;
        private SignedInGamer m_liveGamer;

        /// <summary>
        /// Every assignment disposes the previous session first, so setting null is how the code
        /// leaves a session. A non-null session resets the search count and appends its host
        /// gamertag to m_previousHosts, dropping the oldest entries to keep at most
        /// MaxPreviousHostDepth.
        /// </summary>
        private NetworkSession m_session
        {
            get
            {
                return __m_session;
            }
            set
            {
                if (__m_session != null)
                    __m_session.Dispose();

                __m_session = value;

                if (__m_session != null)
                {
                    m_findAttemptCount = 0;

                    while (m_previousHosts.Count >= MaxPreviousHostDepth)
                        m_previousHosts.Dequeue();

                    m_previousHosts.Enqueue(__m_session.Host.Gamertag);
                }
            }
        }

        private Queue<string> m_previousHosts = new Queue<string>(MaxPreviousHostDepth);
        private ConnectionState m_state = ConnectionState.Disconnected;
        /// <summary>
        /// Last time a session was entered or a gamer joined; UpdateHost compares against it to
        /// leave a host session that has had no recent arrivals.
        /// </summary>
        private DateTime m_lastClientConnectTime = DateTime.Now;
        /// <summary>
        /// Volatile so the getter can read it without taking the lock.
        /// </summary>
        private volatile AllowedConnection m_allowedConnections = AllowedConnection.Host | AllowedConnection.Client;

        /// <summary>
        /// Subscribes to sign-in changes, then picks the first signed-in gamer able to play online;
        /// no connection is attempted until Update runs.
        /// </summary>
        internal LiveShareConnection()
        {
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            FindNewHostGamer();
        }

        /// <summary>
        /// Reacts only when the gamer leaving is the one in use: the session is left and another
        /// eligible signed-in gamer, if any, takes over.
        /// </summary>
        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            lock (this)
            {
                if (m_liveGamer != null && m_liveGamer.PlayerIndex == e.Gamer.PlayerIndex)
                {
                    m_liveGamer = null;

                    if (m_session != null)
                        Disconnect();

                    FindNewHostGamer();
                }
            }
        }

        /// <summary>
        /// A newly signed-in gamer is adopted only when none is held, so the current gamer is never
        /// replaced here.
        /// </summary>
        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            lock (this)
            {
                if (m_liveGamer == null && e.Gamer.CanPlayLive())
                    m_liveGamer = e.Gamer;
            }
        }

        /// <summary>
        /// Clears the current gamer and takes the first signed-in gamer that can play live. It
        /// stays null if none qualify, and AttemptConnection then does nothing.
        /// </summary>
        private void FindNewHostGamer()
        {
            lock (this)
            {
                m_liveGamer = null;

                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.CanPlayLive())
                    {
                        m_liveGamer = gamer;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Called from Update while Disconnected. The count is incremented on every call, so with
        /// Client allowed the first ten calls search. The eleventh finds the count at 10 and, if
        /// Host is allowed, starts creating a session and resets the count. If neither branch
        /// applies, the count is still reset so searching can resume later.
        /// </summary>
        private void AttemptConnection()
        {
            lock (this)
            {
                if (m_liveGamer != null)
                {
                    SignedInGamer[] gamers = new SignedInGamer[] { m_liveGamer };
                    NetworkSessionProperties properties = new NetworkSessionProperties();
                    properties[SessionPropertyIndex] = SessionPropertyValue;

                    if (m_findAttemptCount++ < MaxAttemptsBeforeServerCreation && (AllowedConnections & AllowedConnection.Client) != 0)
                    {
                        m_state = ConnectionState.Searching;
                        NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, gamers, properties, new AsyncCallback(OnFoundGame), null);
                    }
                    else if ((AllowedConnections & AllowedConnection.Host) != 0)
                    {
                        m_findAttemptCount = 0;
                        m_state = ConnectionState.Creating;
                        // Up to 31 gamers, with no private slots.
                        NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, gamers, 31, 0, properties, new AsyncCallback(OnCreatedConnection), null);
                    }
                    else
                    {
                        m_findAttemptCount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Finishes a search. A Disconnecting state means the attempt was cancelled, so the results
        /// are discarded. Any failure returns to Disconnected so the next Update tries again.
        /// </summary>
        private void OnFoundGame(IAsyncResult result)
        {
            lock (this)
            {
                try
                {
                    int bestHostIndex = int.MaxValue;
                    AvailableNetworkSession best = null;

                    using (AvailableNetworkSessionCollection sessions = NetworkSession.EndFind(result))
                    {
                        if (m_state == ConnectionState.Disconnecting)
                        {
                            m_state = ConnectionState.Disconnected;
                            return;
                        }

                        // The first session is always taken. A later one replaces it only when it
                        // has fewer gamers and its host ranks no later in m_previousHosts. IndexOf
                        // returns the queue length for unknown hosts, so they rank after all known
                        // ones. Example: queue [A, B], sessions hosted by C with 3 gamers, then by
                        // B with 2. C gets index 2 and is taken; B has index 1 and fewer gamers,
                        // so it replaces C.
                        for (int i = 0; i < sessions.Count; ++i)
                        {
                            AvailableNetworkSession session = sessions[i];
                            int hostIndex = m_previousHosts.IndexOf(session.HostGamertag);

                            if (((best == null || sessions[i].CurrentGamerCount < best.CurrentGamerCount) && hostIndex <= bestHostIndex) || best == null)
                            {
                                best = sessions[i];
                                bestHostIndex = hostIndex;
                            }
                        }

                        if (best != null)
                        {
                            m_state = ConnectionState.Joining;
                            NetworkSession.BeginJoin(best, new AsyncCallback(OnJoinedGame), null);
                        }
                        else
                        {
                            m_state = ConnectionState.Disconnected;
                        }
                    }
                }
                catch
                {
                    m_state = ConnectionState.Disconnected;
                }
            }
        }

        /// <summary>
        /// Marks each local gamer ready and turns off voice sending to every remote gamer. A
        /// failure for one gamer is swallowed so the others are still processed.
        /// </summary>
        private void ReadyLocalGamers()
        {
            lock (this)
            {
                try
                {
                    foreach (LocalNetworkGamer localGamer in m_session.LocalGamers)
                    {
                        try
                        {
                            localGamer.IsReady = true;

                            foreach (NetworkGamer remoteGamer in m_session.RemoteGamers)
                                localGamer.EnableSendVoice(remoteGamer, false);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Called after a join or create succeeds. Remote gamers already present get the data here,
        /// and the GamerJoined handler sends it to anyone arriving later.
        /// </summary>
        private void OnEnterSession()
        {
            lock (this)
            {
                ReadyLocalGamers();

                m_session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(m_session_GamerJoined);

                foreach (NetworkGamer gamer in m_session.RemoteGamers)
                    SendData(gamer);

                m_lastClientConnectTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Finishes a join. A null session is turned into an exception, so both failure paths clear
        /// the session and return to Disconnected. If the attempt was cancelled meanwhile, the
        /// joined session is disposed through the setter.
        /// </summary>
        private void OnJoinedGame(IAsyncResult result)
        {
            lock (this)
            {
                try
                {
                    m_session = NetworkSession.EndJoin(result);

                    if (m_session != null)
                    {
                        if (m_state != ConnectionState.Disconnecting)
                        {
                            m_lastClientConnectTime = DateTime.Now;
                            m_state = ConnectionState.Connected;
                            OnEnterSession();
                        }
                        else
                        {
                            m_state = ConnectionState.Disconnected;
                            m_session = null;
                        }
                    }
                    else
                    {
                        throw new Exception("Failed to join for some reason!");
                    }
                }
                catch (Exception)
                {
                    m_session = null;
                    m_state = ConnectionState.Disconnected;
                }
            }
        }

        /// <summary>
        /// Finishes creating a hosted session. A failed create is swallowed, and unless a session
        /// was obtained and the attempt was not cancelled, the session is cleared and the state
        /// returns to Disconnected. Host migration is turned off and late joining is allowed so
        /// clients can keep arriving.
        /// </summary>
        private void OnCreatedConnection(IAsyncResult result)
        {
            lock (this)
            {
                try
                {
                    m_session = NetworkSession.EndCreate(result);
                }
                catch
                {
                }

                if (m_session != null && m_state != ConnectionState.Disconnecting)
                {
                    m_session.AllowHostMigration = false;
                    m_session.AllowJoinInProgress = true;
                    m_lastClientConnectTime = DateTime.Now;
                    m_state = ConnectionState.Connected;
                    OnEnterSession();
                }
                else
                {
                    m_session = null;
                    m_state = ConnectionState.Disconnected;
                }
            }
        }

        /// <summary>
        /// Sends the shared data to each gamer that joins and restarts the host's idle timer.
        /// </summary>
        private void m_session_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            lock (this)
            {
                SendData(e.Gamer);
                m_lastClientConnectTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Cancels a pending find, join or create by marking it Disconnecting, so its callback
        /// discards the result. It also leaves the current session by disposing it through the
        /// setter.
        /// </summary>
        private void EndConnections()
        {
            lock (this)
            {
                try
                {
                    switch (m_state)
                    {
                        case ConnectionState.Searching:
                        case ConnectionState.Joining:
                        case ConnectionState.Creating:
                            m_state = ConnectionState.Disconnecting;
                            break;
                    }
                }
                catch
                {
                }

                m_session = null;
            }
        }

        /// <summary>
        /// After EndConnections, a pending asynchronous operation stays Disconnecting until its
        /// callback runs; otherwise the state becomes Disconnected and the next Update starts a new
        /// attempt. Calls can nest inside other locked methods because lock is re-entrant on one
        /// thread.
        /// </summary>
        private void Disconnect()
        {
            lock (this)
            {
                EndConnections();

                if (m_state != ConnectionState.Disconnecting)
                    m_state = ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// Setting a value ends whichever search, join, create or session uses a role that is no
        /// longer allowed. None moves the state to Disabled so Update stops trying, unless a
        /// cancelled operation is still pending. Any later value moves Disabled back to
        /// Disconnected. Update runs at the end so a newly allowed role can start an attempt at
        /// once.
        /// </summary>
        public AllowedConnection AllowedConnections
        {
            get
            {
                return m_allowedConnections;
            }
            set
            {
                if (m_allowedConnections == value)
                    return;

                lock (this)
                {
                    switch (m_state)
                    {
                        case ConnectionState.Searching:
                        case ConnectionState.Joining:
                            if ((value & AllowedConnection.Client) == 0)
                                Disconnect();
                            break;

                        case ConnectionState.Creating:
                            if ((value & AllowedConnection.Host) == 0)
                                Disconnect();
                            break;

                        case ConnectionState.Connected:
                            if (m_session.IsHost)
                            {
                                if ((value & AllowedConnection.Host) == 0)
                                    Disconnect();
                            }
                            else if ((value & AllowedConnection.Client) == 0)
                            {
                                Disconnect();
                            }
                            break;
                    }

                    if (value == AllowedConnection.None && m_state != ConnectionState.Disconnecting)
                        m_state = ConnectionState.Disabled;
                    else if (m_state == ConnectionState.Disabled)
                        m_state = ConnectionState.Disconnected;

                    m_allowedConnections = value;
                    Update();
                }
            }
        }

        /// <summary>
        /// Must be called regularly. While Connected it pumps the session and exchanges data; while
        /// Disconnected it starts a search or create.
        /// </summary>
        public void Update()
        {
            lock (this)
            {
                switch (m_state)
                {
                    case ConnectionState.Connected:
                        m_session.Update();

                        if (m_session.IsHost)
                            UpdateHost();
                        else
                            UpdateClient();
                        break;

                    case ConnectionState.Disconnected:
                        AttemptConnection();
                        break;
                }
            }
        }

        /// <summary>
        /// A client leaves as soon as it has received data from the host or has no local gamers
        /// left; Update then looks for a session again.
        /// </summary>
        private void UpdateClient()
        {
            if (m_session.LocalGamers.Count == 0 || RecieveData())
                Disconnect();
        }

        /// <summary>
        /// The host keeps reading data. When joining other sessions is allowed, it leaves after one
        /// minute with no joins so it can go looking for them.
        /// </summary>
        private void UpdateHost()
        {
            TimeSpan sinceLastClient = DateTime.Now.Subtract(m_lastClientConnectTime);

            RecieveData();

            if (sinceLastClient > TimeSpan.FromMinutes(1) && (AllowedConnections & AllowedConnection.Client) != 0)
                Disconnect();
        }

        /// <summary>
        /// Packet layout is an Int32 protocol count, then for each protocol its UInt32 key, an
        /// Int32 payload length and the bytes written by its Transmit. Sent reliably from the first
        /// local gamer; local recipients are skipped.
        /// </summary>
        private void SendData(NetworkGamer to)
        {
            if (to.IsLocal)
                return;

            PacketWriter writer = new PacketWriter();
            try
            {
                writer.Write(ILiveSharedDataProtocolRegistration.RegisteredProtocols.Count());

                foreach (KeyValuePair<UInt32, ILiveSharedDataProtocol> protocol in ILiveSharedDataProtocolRegistration.RegisteredProtocols)
                {
                    writer.Write(protocol.Key);

                    // The four bytes written here are overwritten with the real length once
                    // Transmit has run. That length counts only the payload after them, and
                    // writing then resumes at the end.
                    int lengthPosition = writer.Position;
                    writer.Write(0xBAADF00Du);

                    protocol.Value.Transmit(writer);

                    int length = writer.Position - lengthPosition - 4;
                    writer.Position = lengthPosition;
                    writer.Write(length);
                    writer.Seek(0, SeekOrigin.End);
                }

                writer.Flush();

                m_session.LocalGamers[0].SendData(writer, SendDataOptions.Reliable, to);
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Reads every waiting packet in the SendData layout. Parsing stops when too few bytes
        /// remain or a length is out of range. Protocols with unknown keys are skipped, and
        /// exceptions from a protocol are swallowed so the rest still parse. Returns true if any
        /// packet came from the session host's gamertag.
        /// </summary>
        private bool RecieveData()
        {
            bool receivedFromHost = false;

            while (m_session.LocalGamers.Count > 0 && m_session.LocalGamers[0].IsDataAvailable)
            {
                PacketReader reader = new PacketReader();
                try
                {
                    NetworkGamer sender;
                    m_session.LocalGamers[0].ReceiveData(reader, out sender);

                    int protocolCount = reader.Length - reader.Position >= 4 ? reader.ReadInt32() : 0;
                    for (int i = 0; i < protocolCount && reader.Length - reader.Position >= 8; ++i)
                    {
                        UInt32 key = reader.ReadUInt32();
                        int length = reader.ReadInt32();

                        if (length < 0 || length > reader.Length - reader.Position)
                            break;

                        byte[] data = reader.ReadBytes(length);

                        try
                        {
                            ILiveSharedDataProtocol protocol = ILiveSharedDataProtocolRegistration.RegisteredProtocols.FirstOrDefault(pair => pair.Key == key).Value;

                            if (protocol != null)
                                protocol.Recieve(new BinaryReader(new MemoryStream(data, false)));
                        }
                        catch
                        {
                        }
                    }

                    receivedFromHost = receivedFromHost || m_session.Host.Gamertag == sender.Gamertag;
                }
                finally
                {
                    reader.Close();
                }
            }

            return receivedFromHost;
        }
    }
}
