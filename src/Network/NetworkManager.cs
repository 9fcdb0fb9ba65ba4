using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using DrunkLib.Util;
using Microsoft.Xna.Framework.GamerServices;

namespace DrunkLib.Network
{
    /// <summary>
    /// Static wrapper around one XNA NetworkSession: find, create and join run asynchronously, and
    /// the completion callbacks store the session and raise the matching event.
    /// </summary>
    public static class NetworkManager
    {

        #region Proprieta
        // gestione del thread
        public static bool UpdateThreadRunning = true;

        // network session gestita da questa classe
        public static NetworkSession NetSession = null;

        // sessioni disponibili, chiave = hostgamertag
        public static Dictionary<string, AvailableNetworkSession> AvailableNetSessions;

        // packet da scrivere/leggere
        static PacketWriter packetWriter;
        static PacketReader packetReader;

        // messaggi ricevuti dall'altra piattaforma
        static Dictionary<string, string> receivedData;

        /// <summary>
        /// Passed as the maximum gamer count to BeginCreate; it starts at 2.
        /// </summary>
        public static int maxSessionGamers { get; set; }

        static EventHandler<EventArgs> onCreateCompleted;
        static EventHandler<EventArgs> onJoinCompleted;
        static EventHandler<EventArgs> onFindCompleted;

        static object OnCreateCompletedLock = new object();
        static object OnJoinCompletedLock = new object();
        static object OnFindCompletedLock = new object();

        // Held by UpdateSession, KillSession and the callbacks while they publish and set up the
        // session, so the session thread never updates a session that is torn down or not set up.
        static object SessionLock = new object();
        
        #endregion

        #region Constructors

        /// <summary>
        /// Defaults are system link, search property 0, no session and player one.
        /// </summary>
        static NetworkManager()
        {
            maxSessionGamers = 2;

            SetDefaultSessionType(NetworkSessionType.SystemLink);

            SetCurrentSessionType(DefaultSessionType);

            SetCurrentSearchProperties(0);

            NetSession = null;

            receivedData = new Dictionary<string, string>();

            packetWriter = new PacketWriter();
            packetReader = new PacketReader();

            AvailableNetSessions = new Dictionary<string, AvailableNetworkSession>();

            PlayerIndex = PlayerIndex.One;
        } 
        
        #endregion

        #region crosscall

        public static PlayerIndex PlayerIndex { get; set; }
   
        #endregion

        #region DefaultSessionType

        public static NetworkSessionType DefaultSessionType
        {
            get;
            private set;
        }

        private static void SetDefaultSessionType(NetworkSessionType value)
        {
            DefaultSessionType = value;
        } 

        #endregion

        #region Gestione sessione corrente

        public static NetworkSessionType CurrentSessionType
        {
            get;
            private set;
        }

        private static void SetCurrentSessionType(NetworkSessionType value)
        {
            CurrentSessionType = value;
        }

        public static int CurrentSearchProperties
        {
            get;
            private set;
        }

        private static void SetCurrentSearchProperties(int value)
        {
            CurrentSearchProperties = value;
        } 
        #endregion

        #region eventi
        /// <summary>
        /// Evento richiamato dopo che il BeginCreate è finito
        /// correttamente.
        /// </summary>
        public static event EventHandler<EventArgs> OnCreateCompleted
        {
            // Removing before adding means a handler is never registered twice, so repeated
            // subscriptions still fire it only once.
            add
            {
                lock (OnCreateCompletedLock)
                {
                    onCreateCompleted -= value;
                    onCreateCompleted += value;
                }
            }
            remove
            {
                lock (OnCreateCompletedLock)
                {
                    onCreateCompleted -= value;
                }
            }
        }

        /// <summary>
        /// Evento richiamato dopo che il BeginJoin è finito
        /// correttamente.
        /// </summary>
        public static event EventHandler<EventArgs> OnJoinCompleted
        {
            add
            {
                lock (OnJoinCompletedLock)
                {
                    onJoinCompleted -= value;
                    onJoinCompleted += value;
                }
            }
            remove
            {
                lock (OnJoinCompletedLock)
                {
                    onJoinCompleted -= value;
                }
            }
        }

        /// <summary>
        /// Evento richiamato dopo che il BeginFind è finito
        /// correttamente.
        /// </summary>
        public static event EventHandler<EventArgs> OnFindCompleted
        {
            add
            {
                lock (OnFindCompletedLock)
                {
                    onFindCompleted -= value;
                    onFindCompleted += value;
                }
            }
            remove
            {
                lock (OnFindCompletedLock)
                {
                    onFindCompleted -= value;
                }
            }
        }

        #endregion

        #region menu_find
        /// <summary>
        /// Richiede/ottiene dal sistema la lista delle sessioni disponibili.
        /// </summary>
        /// <param name="idx">Il controller di chi fa la richiesta.</param>
        /// <param name="type">Il tipo di sessione da cercare.</param>
        public static bool ListSessions(PlayerIndex idx, NetworkSessionType type, int SearchSessionProperties)
        {
            // Stored so later callbacks and message boxes report to this controller.
            PlayerIndex = idx;

            SignedInGamer myGamer = Gamer.SignedInGamers[idx];

            if (myGamer == null)
            {
                DrunkHelper.MsgBox("No logged user, session type: ", idx);
                return false;
            }

            // Local and system-link types pass whatever the privileges; an unknown type throws
            // from type_is_online.
            if (!myGamer.Privileges.AllowOnlineSessions && type_is_online(type)) 
            {
                DrunkHelper.MsgBox("Online session not possible for ", idx);
                return false;
            }

            List<SignedInGamer> gamers = new List<SignedInGamer>();
            gamers.Add(myGamer);

            // Clearing before the search stops a join from hitting a host found by an earlier
            // search.
            AvailableNetSessions.Clear();

            SetCurrentSessionType(type);
            SetCurrentSearchProperties(SearchSessionProperties);

            NetworkSessionProperties props = new NetworkSessionProperties();
            // Slot 0 of the session properties is the only search filter used; it must match the
            // value the host gave in CreateSession.
            props[0] = SearchSessionProperties;

            try
            {
                NetworkSession.BeginFind(type, gamers, props, new AsyncCallback(FindSessionsCompletedCallback), null);
                return true;
            }
            catch (Exception e)
            {
                DrunkHelper.MsgBox(e.Message, idx);
                return false;
            }
        }
        #endregion

        #region sessione

        /// <summary>
        /// Does nothing without a session; it hooks the gamer join/leave handlers and the
        /// end-of-session cleanup.
        /// </summary>
        private static void InitNetSession()
        {
            if (NetSession == null)
            {
                return;
            }
            
            //attacca gli eventi che gestiscono la stabilità della sessione
            NetSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(DrunkLib.Core.DrunkScriptList.Instance.OnGamerJoinedEvent);
            NetSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(DrunkLib.Core.DrunkScriptList.Instance.OnGamerLeftEvent);
            //gestiamo anche la fine della sessione
            NetSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(NetSession_SessionEnded);
        }

        /// <summary>
        /// Disposes and forgets the session, so every later call sees NetSession as null.
        /// </summary>
        static void NetSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            DrunkHelper.MsgBox(e.EndReason.ToString(), PlayerIndex);
            NetSession.Dispose();
            NetSession = null;
        }

        /// <summary>
        /// Any session type not listed throws NotSupportedException.
        /// </summary>
        static bool type_is_online(NetworkSessionType type)
        {
            switch (type)
            {
                case NetworkSessionType.Local:
                case NetworkSessionType.SystemLink:
                    return false;

                case NetworkSessionType.PlayerMatch:
                case NetworkSessionType.Ranked:
                    return true;
            }
            throw new NotSupportedException();
        }

        #endregion
        #region gestione creazione/join/find sessione

        /// <summary>
        /// Crea una sessione.
        /// </summary>
        /// <param name="idx">Il controller di chi crea la sessione.</param>
        /// <param name="type">Il tipo di sessione da creare.</param>
        /// <param name="CreateSessionProperties">altre proprietà, ora supporta solo il gioco in corso (vedi app.gamestate)</param>
        public static bool CreateSession(PlayerIndex idx, NetworkSessionType type, int CreateSessionProperties)
        {
            PlayerIndex = idx;

            SignedInGamer myGamer = Gamer.SignedInGamers[idx];

            if (myGamer == null)
            {
                DrunkHelper.MsgBox("No logged user, session type: ", idx);
                return false;
            }

            if (!myGamer.Privileges.AllowOnlineSessions && type_is_online(type))
            {
                DrunkHelper.MsgBox("Online session not possible for ", idx);
                return false;
            }

            List<SignedInGamer> gamers = new List<SignedInGamer>();
            gamers.Add(myGamer);

            NetworkSessionProperties props = new NetworkSessionProperties();
            props[0] = CreateSessionProperties;


            try
            {
                // The 0 is the private gamer slot count, so every slot is public.
                NetworkSession.BeginCreate(type, gamers, maxSessionGamers, 0, props, new AsyncCallback(CreateSessionCompletedCallback), null);
                return true;
            }
            catch (Exception e)
            {
                DrunkHelper.MsgBox(e.Message, idx);
                return false;
            }
        }

        /// <summary>
        /// Join ad una sessione.
        /// </summary>
        /// <param name="Gamertag">Il gamertag di chi ha creato la sessione a cui effettuare il join.</param>
        /// <param name="idx">Il controller dell'utente che effettua il join della sessione.</param>
        public static void JoinSession(string Gamertag, PlayerIndex idx)
        {
            PlayerIndex = idx;

            // JoinSession only works after a successful ListSessions has filled
            // AvailableNetSessions.
            if (AvailableNetSessions.Count == 0)
            {
                DrunkHelper.MsgBox("List before create or jon a session.", idx);
                return;
            }

            if (!AvailableNetSessions.ContainsKey(Gamertag))
            {
                DrunkHelper.MsgBox("A Session for " + Gamertag + " could not be found!", idx);
                return;
            }

            try
            {
                NetworkSession.BeginJoin(AvailableNetSessions[Gamertag], new AsyncCallback(JoinSessionCompletedCallback), null);
            }
            catch (Exception e)
            {
                DrunkHelper.MsgBox(e.Message, idx);
            }
        }     

        /// <summary>
        /// Termina qualsiasi sessione in corso.
        /// </summary>
        public static void KillSession()
        {
            lock (SessionLock)
            {
                if (NetSession == null)
                {
                    return;
                }

                // The session lock keeps UpdateSession out while the session is torn down, so it
                // does not touch a session being disposed.
                UpdateThreadRunning = false;

                //se la sessione è in corso...termina
                if (NetSession.SessionState == NetworkSessionState.Playing)
                {
                    // Only the host may end the game; the Update that follows pushes the state change
                    // out before disposal.
                    if (NetSession.IsHost)
                    {
                        NetSession.EndGame();
                    }
                    NetSession.Update();
                }

                NetSession.Dispose();

                NetSession = null;

                UpdateThreadRunning = true;
            }
        }

        private static void CreateSessionCompletedCallback(IAsyncResult result)
        {
            //la callback è stata chiamata prematuramente
            if (result == null)
            {
                return;
            }

            //qualcosa è andato storto nella creazione/attesa della sessione
            if (!result.IsCompleted)
            {
                return;
            }

            lock (SessionLock)
            {
                //tenta di chiudere la sessione esistente (controllo interno alla classe)
                KillSession();

                //termina la creazione della sessione
                try
                {
                    // If EndCreate throws, NetSession stays null from KillSession and the method
                    // returns below without raising the event.
                    NetSession = NetworkSession.EndCreate(result);
                }
                catch (NetworkException e)
                {
                    DrunkHelper.MsgBox(e.Message, PlayerIndex);
                }

                //se la sessione non è inizializzata della sessione...fail
                if (NetSession == null)
                {
                    return;
                }

                //applica delle impostazioni specifiche
                NetSession.AllowHostMigration = false;
                NetSession.AllowJoinInProgress = false;

                //+boot()
                InitNetSession();
            }

            //sollevo l'evento di sessione creata correttamente
            if (onCreateCompleted != null)
            {
                // Handlers get null for both sender and arguments.
                onCreateCompleted(null, null);
            }
        }

        private static void JoinSessionCompletedCallback(IAsyncResult result)
        {
            //la callback è stata chiamata prematuramente
            if (result == null)
            {
                return;
            }

            //qualcosa è andato storto nella fase di join
            if (!result.IsCompleted)
            {
                return;
            }

            lock (SessionLock)
            {
                //tenta di chiudere la sessione esistente (controllo interno alla classe)
                KillSession();

                try
                {
                    NetSession = NetworkSession.EndJoin(result);
                }
                catch (NetworkException e)
                {
                    //go back to the menu
                    var ms = DrunkLib.Core.DrunkGame.Instance.DrunkGameStateManager.GetState(ContentEnums.STARTMENU) as global::Menu.MenuGameState;
                    if (ms != null)
                        if (ms.MenuScreenManager.Menu.GetActiveScreen() != null)
                            ms.MenuScreenManager.Menu.GetActiveScreen().ClearEntriesList();
                    DrunkHelper.MsgBox(e.Message, PlayerIndex);
                }

                //se la sessione non è inizializzata della sessione...fail
                if (NetSession == null)
                {
                    return;
                }

                //applica delle impostazioni specifiche
                NetSession.AllowHostMigration = false;
                NetSession.AllowJoinInProgress = false;

                //+boot()
                InitNetSession();
            }
            
            //sollevo l'evento di sessione creata correttamente
            if (onJoinCompleted != null)
            {
                onJoinCompleted(null, null);
            }
        }

        private static void FindSessionsCompletedCallback(IAsyncResult result)
        {
            //la callback è stata chiamata prematuramente
            if (result == null)
            {
                return;
            }

            //qualcosa è andato storto nella fase di FindSessionsCompletedCallback
            if (!result.IsCompleted)
            {
                return;
            }

            //tenta di chiudere la sessione esistente (controllo interno alla classe)
            KillSession();

            try
            {
                AvailableNetworkSessionCollection avail = NetworkSession.EndFind(result);

                if (avail.Count<=0)
                {
                    DrunkHelper.MsgBox("No session available.", PlayerIndex);
                }
                else
                {
                    foreach (AvailableNetworkSession ans in avail)
                    {
                        // One entry per host gamertag: a repeated one keeps the last session found.
                        AvailableNetSessions[ans.HostGamertag] = ans;
                    }
                }
            }
            catch (NetworkException e)
            {
                DrunkHelper.MsgBox(e.Message, PlayerIndex);
                return;
            }

            //sollevo l'evento di ricerca completata
            if (onFindCompleted != null)
            {
                onFindCompleted(null, null);
            }
        }
        #endregion

        #region gestione sessione L/I/R

        /// <summary>
        /// Aggiorna la sessione corrente.
        /// </summary>
        public static void UpdateSession()
        {
            // Call once per frame; it pumps the session and drains every incoming packet into
            // receivedData.
            if (!UpdateThreadRunning)
            {
                return;
            }

            lock (SessionLock)
            {
                if (NetSession == null)
                {
                    //sessione fallita ?
                    return;
                }

                if (NetSession.IsDisposed)
                {
                    //sessione fallita ?
                    return;
                }
                try
                {
                    //update della sessione
                    NetSession.Update();
                }
                catch (Exception e)
                {
                    // A failing Update ends and drops the session here instead of leaving it half
                    // alive.
                    DrunkHelper.MsgBox(e.Message, PlayerIndex);
                    NetSession.Dispose();
                    NetSession = null;
                    return;
                }

                if (NetSession == null)
                {
                    return;
                }

                //ricezione dati da altre piattaforme
                //nb: i singoli giocatori sono locali se la rete non funziona correttamente
                foreach (LocalNetworkGamer local in NetSession.LocalGamers)
                {
                    // Packets are read in a loop until none are left, so none wait for the next frame.
                    while (local.IsDataAvailable)
                    {
                        NetworkGamer sender;

                        local.ReceiveData(packetReader, out sender);

                        // Packets sent by a local gamer are skipped, so nothing echoes back.
                        if (sender.IsLocal == false)
                        {
                            string rcv = packetReader.ReadString();

                            // Wire format is "key,value"; only the first two fields are kept, so a
                            // value with commas is cut at the first comma, e.g. "pos,1,2" stores "1".
                            var coppiarcv = rcv.Split(new char[] { ',' });
                            if (coppiarcv.Length < 2)
                            {
                                continue;
                            }
                            string chiave = coppiarcv[0];
                            string val = coppiarcv[1];
                        
                            if (!receivedData.ContainsKey(chiave))
                            {
                                receivedData.Add(chiave, val);
                            }
                            else
                            {
                                receivedData[chiave] = val;
                            }


                            DrunkLib.Core.DrunkGame.Instance.Output.Push("RCVD data: " + chiave + " = " + val);              
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spedisce un valore in formato chiave-dato.
        /// </summary>
        /// <param name="key">La chiave con cui il dato verrà elaborato dall'altra piattaforma.</param>
        /// <param name="data">Il dato da spedire.</param>
        public static void Send(string key, string data)
        {
            if (NetSession == null)
            {
                return;
            }

            // The lock is taken on the session object itself.
            lock (NetSession)
            {
                // One copy is sent per local gamer.
                foreach (LocalNetworkGamer local in NetSession.LocalGamers)
                {
                    // Neither key nor data may contain a comma, or the receiver splits it wrongly.
                    packetWriter.Write(key + "," + data);
                    local.SendData(packetWriter, SendDataOptions.ReliableInOrder);

                    DrunkLib.Core.DrunkGame.Instance.Output.Push("SENT data: " + key + " = " + data);
                }
            }
        }
        
        /// <summary>
        /// Spedisce un valore in formato chiave-dato.
        /// </summary>
        /// <param name="key">La chiave con cui il dato verrà elaborato dall'altra piattaforma.</param>
        /// <param name="data">Il dato da spedire.</param>
        public static void Send(string key, int data)
        {
            Send(key, data.ToString());
        }

        /// <summary>
        /// Legge un dato in arrivo da un'altra piattaforma.
        /// </summary>
        /// <param name="key">La chiave da cercare.</param>
        /// <returns>String.Empty se la chiave non è trovata.</returns>
        public static string Receive(string key)
        {
            string ret = string.Empty;

            if (receivedData.ContainsKey(key))
            {
                ret = receivedData[key];
                receivedData.Remove(key);
            }

            return ret;
        }

        #endregion
    }
}
