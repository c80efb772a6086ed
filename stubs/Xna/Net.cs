// Stand-in for XNA Game Studio 3.1's Microsoft.Xna.Framework.Net (Xbox LIVE's network sessions), which can't
// be had here. Sessions live in this process: a session that BeginCreate makes is found by a later BeginFind
// with matching properties and joined with BeginJoin; each member has its own view of it, and the data one
// member sends is handed to the member it names.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3 }

    public class NetworkSessionProperties
    {
        private int?[] m_values = new int?[8];
        public int? this[int index] { get { return m_values[index]; } set { m_values[index] = value; } }

        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; search != null && i < m_values.Length; ++i)
            {
                if (search[i].HasValue && search[i] != m_values[i])
                    return false;
            }
            return true;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }
        internal byte[] ToArray() { Flush(); return ((MemoryStream)BaseStream).ToArray(); }
        internal void Reset() { BaseStream.SetLength(0); }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }
        public int Length { get { return (int)BaseStream.Length; } }

        internal void Fill(byte[] data)
        {
            BaseStream.SetLength(0);
            BaseStream.Write(data, 0, data.Length);
            BaseStream.Position = 0;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list) : base(list) { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    // a member of a session, shared by every member's view of it
    internal class SessionMember
    {
        internal string Gamertag;
        internal NetworkSession View;
        internal Queue<KeyValuePair<byte[], SessionMember>> Inbox = new Queue<KeyValuePair<byte[], SessionMember>>();
    }

    // the session itself, shared by its members' views
    internal class SessionCore
    {
        internal static readonly object Lock = new object();
        internal static List<SessionCore> Open = new List<SessionCore>();

        internal NetworkSessionType Type;
        internal NetworkSessionProperties Properties;
        internal int MaxGamers;
        internal SessionMember Host;
        internal List<SessionMember> Members = new List<SessionMember>();
    }

    public class NetworkGamer : Gamer
    {
        internal SessionMember Member;
        internal NetworkSession Session;

        internal NetworkGamer(NetworkSession session, SessionMember member)
        {
            Session = session;
            Member = member;
            Gamertag = member.Gamertag;
        }

        public bool IsLocal { get { return Member == Session.Self; } }
        public bool IsHost { get { return Member == Session.Core.Host; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal LocalNetworkGamer(NetworkSession session, SessionMember member) : base(session, member)
        {
        }

        public bool IsReady { get; set; }
        /// <summary>
        /// Does nothing in this stub, whereas XNA turns voice chat with that gamer on or off.
        /// </summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable) { }

        /// <summary>
        /// The options are ignored: each packet goes straight into the recipient's inbox, in order
        /// and never lost, whereas XNA may drop or reorder packets sent without Reliable or
        /// InOrder.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            byte[] bytes = data.ToArray();
            data.Reset();
            lock (SessionCore.Lock)
            {
                if (Session.Core.Members.Contains(recipient.Member))
                    recipient.Member.Inbox.Enqueue(new KeyValuePair<byte[], SessionMember>(bytes, Member));
            }
        }

        public bool IsDataAvailable { get { lock (SessionCore.Lock) { return Member.Inbox.Count > 0; } } }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte[], SessionMember> packet;
            lock (SessionCore.Lock)
            {
                if (Member.Inbox.Count == 0)
                    throw new InvalidOperationException("No data is available.");
                packet = Member.Inbox.Dequeue();
            }
            data.Fill(packet.Key);
            sender = Session.GamerFor(packet.Value);
            return packet.Key.Length;
        }
    }

    public class AvailableNetworkSession
    {
        internal SessionCore Core;
        internal SignedInGamer[] Finders;

        public string HostGamertag { get; internal set; }
        public int CurrentGamerCount { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
        public void Dispose() { }
    }

    internal class NetAsyncResult : IAsyncResult
    {
        /// <summary>
        /// Calls the callback before the Begin method that created this result returns, so every
        /// operation here is already complete; in XNA these operations finish later and the
        /// callback comes afterwards.
        /// </summary>
        internal NetAsyncResult(object result, AsyncCallback callback, object state)
        {
            Result = result;
            AsyncState = state;
            if (callback != null)
                callback(this);
        }

        internal object Result;
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }

    public class NetworkSession : IDisposable
    {
        internal SessionCore Core;
        internal SessionMember Self;
        private LocalNetworkGamer m_local;
        private Dictionary<SessionMember, NetworkGamer> m_gamers = new Dictionary<SessionMember, NetworkGamer>();
        private Queue<SessionMember> m_joined = new Queue<SessionMember>();

        private NetworkSession(SessionCore core, SignedInGamer gamer)
        {
            Core = core;
            Self = new SessionMember { Gamertag = gamer.Gamertag, View = this };
            m_local = new LocalNetworkGamer(this, Self);
            m_gamers[Self] = m_local;
            foreach (SessionMember member in core.Members)
            {
                m_joined.Enqueue(member);
                member.View.m_joined.Enqueue(Self);
            }
            m_joined.Enqueue(Self);
            core.Members.Add(Self);
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        /// <summary>
        /// Stored but never read: when the host disposes its view, the session closes regardless,
        /// whereas XNA with host migration allowed would hand the session to another member.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public bool IsDisposed { get; private set; }
        public bool IsHost { get { return Core.Host == Self; } }

        public NetworkGamer Host { get { lock (SessionCore.Lock) { return Core.Host == null ? null : GamerFor(Core.Host); } } }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return new GamerCollection<LocalNetworkGamer>(IsDisposed ? new List<LocalNetworkGamer>() : new List<LocalNetworkGamer> { m_local }); }
        }

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get
            {
                lock (SessionCore.Lock)
                {
                    return new GamerCollection<NetworkGamer>(Core.Members.Where(m => m != Self).Select(m => GamerFor(m)).ToList());
                }
            }
        }

        internal NetworkGamer GamerFor(SessionMember member)
        {
            NetworkGamer gamer;
            if (!m_gamers.TryGetValue(member, out gamer))
                m_gamers[member] = gamer = new NetworkGamer(this, member);
            return gamer;
        }

        /// <summary>Raises GamerJoined for the gamers who joined since the last update.</summary>
        public void Update()
        {
            while (true)
            {
                NetworkGamer joined;
                lock (SessionCore.Lock)
                {
                    if (m_joined.Count == 0)
                        return;
                    joined = GamerFor(m_joined.Dequeue());
                }
                EventHandler<GamerJoinedEventArgs> handler = GamerJoined;
                if (handler != null)
                    handler(this, new GamerJoinedEventArgs(joined));
            }
        }

        public void Dispose()
        {
            lock (SessionCore.Lock)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                Core.Members.Remove(Self);
                if (Core.Host == Self)
                {
                    // without host migration the session ends with its host
                    Core.Host = null;
                    SessionCore.Open.Remove(Core);
                }
            }
        }

        /// <summary>
        /// Every session type here needs the first local gamer to be signed in to LIVE, and any
        /// further local gamers are ignored; XNA needs LIVE only for PlayerMatch and Ranked
        /// sessions and lets several local gamers join.
        /// </summary>
        private static SignedInGamer CheckLive(IEnumerable<SignedInGamer> localGamers)
        {
            SignedInGamer gamer = localGamers.FirstOrDefault();
            if (gamer == null || !gamer.IsSignedInToLive)
                throw new GamerPrivilegeException("A gamer signed in to LIVE is needed for a LIVE session.");
            return gamer;
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            NetworkSession session;
            lock (SessionCore.Lock)
            {
                SessionCore core = new SessionCore { Type = sessionType, Properties = sessionProperties ?? new NetworkSessionProperties(), MaxGamers = maxGamers };
                session = new NetworkSession(core, CheckLive(localGamers));
                core.Host = session.Self;
                SessionCore.Open.Add(core);
            }
            return new NetAsyncResult(session, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)((NetAsyncResult)result).Result;
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            SignedInGamer[] finders = new SignedInGamer[] { CheckLive(localGamers) };
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            lock (SessionCore.Lock)
            {
                foreach (SessionCore core in SessionCore.Open)
                {
                    if (core.Type == sessionType && core.Members.Count < core.MaxGamers && core.Properties.Matches(searchProperties))
                    {
                        found.Add(new AvailableNetworkSession
                        {
                            Core = core,
                            Finders = finders,
                            HostGamertag = core.Host.Gamertag,
                            CurrentGamerCount = core.Members.Count
                        });
                    }
                }
            }
            return new NetAsyncResult(new AvailableNetworkSessionCollection(found), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)((NetAsyncResult)result).Result;
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            NetworkSession session = null;
            lock (SessionCore.Lock)
            {
                SessionCore core = availableSession.Core;
                if (SessionCore.Open.Contains(core) && core.Members.Count < core.MaxGamers)
                    session = new NetworkSession(core, availableSession.Finders[0]);
            }
            return new NetAsyncResult(session, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            NetworkSession session = (NetworkSession)((NetAsyncResult)result).Result;
            // A full or closed session gives InvalidOperationException here, whereas XNA throws
            // NetworkSessionJoinException.
            if (session == null)
                throw new InvalidOperationException("The session is no longer available.");
            return session;
        }
    }
}
