// Stand-in for XNA's Microsoft.Xna.Framework.Net: network sessions inside one process. A session
// hosted here is found and joined by whatever else in the same process searches for it (another
// console on the link, played by a test). Begin calls complete later, when gamer services pump.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3 }

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message) { }
    }

    public class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        internal byte[] TakeData()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        internal void Fill(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason reason) { EndReason = reason; }
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    /// <summary>A session as every participant shares it.</summary>
    class SessionHub
    {
        public NetworkSessionType Type;
        public NetworkSessionProperties Properties;
        public int MaxGamers;
        public NetworkSessionState State = NetworkSessionState.Lobby;
        public bool Ended;
        public readonly List<GamerInfo> Gamers = new List<GamerInfo>();
        public readonly List<NetworkSession> Members = new List<NetworkSession>();
    }

    class GamerInfo
    {
        public string Gamertag;
        public bool IsHost;
        public bool IsReady;
        public NetworkSession Owner;
    }

    public class NetworkGamer : Gamer
    {
        internal readonly GamerInfo Info;

        internal NetworkGamer(GamerInfo info, NetworkSession session)
        {
            Info = info;
            Gamertag = info.Gamertag;
            Session = session;
        }

        public NetworkSession Session { get; private set; }

        public bool IsHost { get { return Info.IsHost; } }

        public bool IsLocal { get { return Info.Owner == Session; } }

        public bool IsReady
        {
            get { return Info.IsReady; }
            set { Info.IsReady = value; }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<Tuple<byte[], GamerInfo>> Inbox = new Queue<Tuple<byte[], GamerInfo>>();

        internal LocalNetworkGamer(GamerInfo info, NetworkSession session) : base(info, session) { }

        public bool IsDataAvailable
        {
            get { lock (NetworkSession.Sync) return Inbox.Count > 0; }
        }

        /// <summary>Sends to every gamer of the session, this console's own gamers included.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // The options argument is ignored, so every packet reaches every inbox, in order; in
            // XNA, packets sent across the network without Reliable may be lost, and without
            // InOrder may arrive out of order.
            byte[] bytes = data.TakeData();
            lock (NetworkSession.Sync)
                foreach (NetworkSession member in Session.Hub.Members)
                    foreach (LocalNetworkGamer local in member.Locals)
                        local.Inbox.Enqueue(Tuple.Create(bytes, Info));
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            Tuple<byte[], GamerInfo> packet;
            lock (NetworkSession.Sync)
                packet = Inbox.Dequeue();
            data.Fill(packet.Item1);
            sender = Session.ViewOf(packet.Item2);
            return packet.Item1.Length;
        }
    }

    public class AvailableNetworkSession
    {
        internal SessionHub Hub;
        internal List<SignedInGamer> Joiners;

        public string HostGamertag { get; internal set; }

        public NetworkSessionProperties SessionProperties { get { return Hub.Properties; } }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }

        public void Dispose() { }
    }

    /// <summary>One console's view of a session.</summary>
    public class NetworkSession : IDisposable
    {
        internal static readonly object Sync = new object();
        static readonly List<SessionHub> hubs = new List<SessionHub>();

        internal readonly SessionHub Hub;
        internal readonly List<LocalNetworkGamer> Locals = new List<LocalNetworkGamer>();
        readonly Dictionary<GamerInfo, NetworkGamer> announced = new Dictionary<GamerInfo, NetworkGamer>();
        bool endRaised;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        NetworkSession(SessionHub hub, IEnumerable<SignedInGamer> gamers, bool host)
        {
            Hub = hub;
            foreach (SignedInGamer g in gamers)
            {
                GamerInfo info = new GamerInfo { Gamertag = g.Gamertag, IsHost = host, Owner = this };
                host = false;
                hub.Gamers.Add(info);
                Locals.Add(new LocalNetworkGamer(info, this));
            }
            hub.Members.Add(this);
        }

        /// <summary>
        /// Both flags are only stored: Dispose ends the session whenever the host leaves, and
        /// BeginJoin never reads AllowJoinInProgress, unlike XNA, which can migrate the host and
        /// refuses joins during play unless they are allowed.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public bool IsDisposed { get; private set; }
        public NetworkSessionType SessionType { get { return Hub.Type; } }
        public NetworkSessionProperties SessionProperties { get { return Hub.Properties; } }
        public NetworkSessionState SessionState { get { return Hub.Ended ? NetworkSessionState.Ended : Hub.State; } }
        public bool IsHost { get { return Locals.Any(l => l.IsHost); } }

        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers
        {
            get { lock (Sync) return Locals.ToList().AsReadOnly(); }
        }

        public ReadOnlyCollection<NetworkGamer> RemoteGamers
        {
            get { lock (Sync) return Hub.Gamers.Where(g => g.Owner != this).Select(ViewOf).ToList().AsReadOnly(); }
        }

        public bool IsEveryoneReady
        {
            get { lock (Sync) return Hub.Gamers.All(g => g.IsReady); }
        }

        internal NetworkGamer ViewOf(GamerInfo info)
        {
            NetworkGamer view;
            if (!announced.TryGetValue(info, out view))
                view = info.Owner == this ? Locals.First(l => l.Info == info) : new NetworkGamer(info, this);
            return view;
        }

        static IAsyncResult Later(AsyncCallback callback, object state, Func<object> work)
        {
            GuideAsyncResult result = null;
            result = GamerServicesDispatcher.Queue(callback, state, () =>
            {
                try { result.Value = work(); }
                catch (NetworkException e) { result.Value = e; }
            });
            return result;
        }

        static T End<T>(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            object value = ((GuideAsyncResult)result).Value;
            if (value is NetworkException)
                throw (NetworkException)value;
            return (T)value;
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            // privateGamerSlots is ignored, so every slot is open to BeginFind; XNA keeps private
            // slots for invited gamers.
            List<SignedInGamer> gamers = localGamers.ToList();
            return Later(callback, asyncState, () =>
            {
                lock (Sync)
                {
                    SessionHub hub = new SessionHub { Type = sessionType, Properties = sessionProperties, MaxGamers = maxGamers };
                    hubs.Add(hub);
                    return new NetworkSession(hub, gamers, true);
                }
            });
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        /// <summary>Finds open sessions of the type whose set search properties all match.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = localGamers.ToList();
            return Later(callback, asyncState, () =>
            {
                lock (Sync)
                {
                    List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
                    foreach (SessionHub hub in hubs)
                    {
                        bool match = hub.Type == sessionType && !hub.Ended && hub.Gamers.Count < hub.MaxGamers;
                        for (int i = 0; i < 8; i++)
                            match &= searchProperties[i] == null || searchProperties[i] == hub.Properties[i];
                        if (match)
                            found.Add(new AvailableNetworkSession { Hub = hub, Joiners = gamers, HostGamertag = hub.Gamers.First(g => g.IsHost).Gamertag });
                    }
                    return new AvailableNetworkSessionCollection(found);
                }
            });
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return End<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return Later(callback, asyncState, () =>
            {
                lock (Sync)
                {
                    SessionHub hub = availableSession.Hub;
                    if (hub.Ended)
                        throw new NetworkException("The session is no longer available.");
                    if (hub.Gamers.Count + availableSession.Joiners.Count > hub.MaxGamers)
                        throw new NetworkException("The session is full.");
                    return new NetworkSession(hub, availableSession.Joiners, false);
                }
            });
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        /// <summary>
        /// Any member may call this and no GameStarted event follows, unlike XNA, where only the
        /// host may start the game and every machine is told.
        /// </summary>
        public void StartGame()
        {
            lock (Sync) Hub.State = NetworkSessionState.Playing;
        }

        public void EndGame()
        {
            lock (Sync) Hub.State = NetworkSessionState.Lobby;
        }

        /// <summary>Raises GamerJoined, GamerLeft and SessionEnded for what changed since the last call.</summary>
        public void Update()
        {
            List<Action> raise = new List<Action>();
            lock (Sync)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException("NetworkSession");
                foreach (GamerInfo info in Hub.Gamers.Where(g => !announced.ContainsKey(g)).ToList())
                {
                    NetworkGamer view = ViewOf(info);
                    announced.Add(info, view);
                    raise.Add(() => { if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(view)); });
                }
                foreach (GamerInfo info in announced.Keys.Where(g => !Hub.Gamers.Contains(g)).ToList())
                {
                    NetworkGamer view = announced[info];
                    announced.Remove(info);
                    raise.Add(() => { if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(view)); });
                }
                if (Hub.Ended && !endRaised)
                {
                    endRaised = true;
                    raise.Add(() => { if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession)); });
                }
            }
            // A handler may leave the session; a disposed session raises nothing more.
            foreach (Action a in raise)
                if (!IsDisposed)
                    a();
        }

        /// <summary>Leaves the session; the host leaving ends it for everyone.</summary>
        public void Dispose()
        {
            lock (Sync)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                Hub.Members.Remove(this);
                Hub.Gamers.RemoveAll(g => g.Owner == this);
                if (IsHost)
                {
                    Hub.Ended = true;
                    hubs.Remove(Hub);
                }
            }
        }
    }
}
