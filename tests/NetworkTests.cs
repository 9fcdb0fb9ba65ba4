using System;
using System.IO;
using System.Linq;
using DrunkLib.Core;
using DrunkLib.Menu;
using DrunkLib.Network;
using DrunkLib.Util;
using DrunkExample;
using Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace DrunkLib.Tests
{
    /// <summary>
    /// The example's network menu against the in-process Net stand-in; the test plays the
    /// other console on the link ("Remote", pad two's profile).
    /// </summary>
    [Collection("Game")]
    public class NetworkTests
    {
        const string JoinScreen = "JOINMENUTOSYSLINKCHARSEL_RANKED";
        static readonly SignedInGamer RemoteGamer = new SignedInGamer("Remote", PlayerIndex.Two);

        static string Screen(ExampleRunner run)
        {
            MenuScreen s = run.StartMenu.GetActiveScreen();
            return s == null ? null : s.MenuTitle;
        }

        /// <summary>Moves down to the named entry of the active screen and presses A on it.</summary>
        static void Choose(ExampleRunner run, string entry)
        {
            MenuScreen s = run.StartMenu.GetActiveScreen();
            Func<MenuEntry, bool> named = e => e.Name == entry || e.Text == entry;
            for (int i = 0; i < 12 && !named(s.MenuEntries[s.SelectedEntry]); i++)
                run.Press(Buttons.DPadDown);
            Assert.True(named(s.MenuEntries[s.SelectedEntry]), entry);
            run.Press(Buttons.A);
        }

        static void Send(NetworkSession session, string key, string value)
        {
            PacketWriter w = new PacketWriter();
            w.Write(key + "," + value);
            session.LocalGamers[0].SendData(w, SendDataOptions.ReliableInOrder);
        }

        /// <summary>The key,value packets the other console received from this one.</summary>
        static string Received(NetworkSession session)
        {
            string all = "";
            PacketReader r = new PacketReader();
            NetworkGamer sender;
            while (session.LocalGamers[0].IsDataAvailable)
            {
                session.LocalGamers[0].ReceiveData(r, out sender);
                if (!sender.IsLocal)
                    all += r.ReadString() + ";";
            }
            return all;
        }

        static T Complete<T>(ExampleRunner run, IAsyncResult ar, Func<IAsyncResult, T> end)
        {
            run.RunUntil(() => ar.IsCompleted);
            return end(ar);
        }

        static CharacterSelectorEntry Selector(ExampleRunner run, string name)
        {
            return (CharacterSelectorEntry)run.StartMenu.GetScreen(JoinScreen).MenuEntries.First(e => e.Name == name);
        }

        [Fact]
        public void HostedFromTheMenuJoinedByTheOtherConsoleCharactersTravelAndLeavingEndsIt()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                run.Press(Buttons.Start);
                run.SwitchTo(ContentEnums.STARTMENU);
                Choose(run, "Network");
                Assert.Equal("NETWORK", Screen(run));
                Choose(run, "HostSystemLink");
                run.RunUntil(() => Screen(run) == ContentEnums.SYSLINKCHARSEL);

                NetworkSessionProperties props = new NetworkSessionProperties();
                props[0] = (int)GameMode.Classic;
                AvailableNetworkSessionCollection found = Complete(run, NetworkSession.BeginFind(NetworkSessionType.SystemLink, new[] { RemoteGamer }, props, null, null), NetworkSession.EndFind);
                Assert.Equal(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, Assert.Single(found).HostGamertag);
                NetworkSession remote = Complete(run, NetworkSession.BeginJoin(found[0], null, null), NetworkSession.EndJoin);
                run.RunUntil(() => Screen(run) == JoinScreen);

                // The other console picks Ninja: it shows here.
                Send(remote, "SSL2", "Ninja");
                CharacterSelectorEntry other = Selector(run, "OtherConsole");
                run.RunUntil(() => other.CharacterName == "Ninja");
                Send(remote, "SSL0", "0");
                run.RunUntil(() => other.Selected);

                // Only the network pad drives the join screen: pad two's A does nothing.
                using (VirtualGamePad two = VirtualGamePad.Attach())
                {
                    run.Frames(2);
                    run.Press(Buttons.A, two);
                }
                Assert.Equal("", Received(remote));

                // This console picks Ninja: the choice reaches the other console; it is not ready
                // yet, so the example stays in the menu.
                run.Press(Buttons.A);
                run.Frames(10);
                Assert.Equal("SSL2,Ninja;SSL0,0;", Received(remote));
                Assert.True(Selector(run, "ArrowSel").Selected);
                Assert.Equal(ContentEnums.STARTMENU, run.Active);

                // Either side moving off its choice drops its selection on the other side too.
                Send(remote, "SSL1", "0");
                run.RunUntil(() => !other.Selected);
                run.Press(Buttons.DPadDown);
                Assert.Equal("SSL1,0;", Received(remote));
                Assert.False(NetworkManager.NetSession.LocalGamers[0].IsReady);

                // The other console leaves: this one goes back and its session ends.
                remote.Dispose();
                run.RunUntil(() => Screen(run) == "NETWORK" && NetworkManager.NetSession == null);

                // Hosting, being joined and going back with B, ten times: the session thread
                // never updates a session that is being torn down.
                for (int i = 0; i < 10; i++)
                {
                    Choose(run, "HostSystemLink");
                    run.RunUntil(() => Screen(run) == ContentEnums.SYSLINKCHARSEL);
                    found = Complete(run, NetworkSession.BeginFind(NetworkSessionType.SystemLink, new[] { RemoteGamer }, props, null, null), NetworkSession.EndFind);
                    remote = Complete(run, NetworkSession.BeginJoin(found[0], null, null), NetworkSession.EndJoin);
                    run.RunUntil(() => Screen(run) == JoinScreen);
                    run.Press(Buttons.B);
                    run.RunUntil(() => Screen(run) == "NETWORK" && NetworkManager.NetSession == null);
                    remote.Dispose();
                }
            }
        }

        [Fact]
        public void FoundInTheMenuAndJoinedKeyValuePacketsBothReadyPlayAndTheHostLeavingSendsItBack()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                run.Press(Buttons.Start);
                run.SwitchTo(ContentEnums.STARTMENU);
                Choose(run, "Network");
                NetworkSessionProperties props = new NetworkSessionProperties();
                props[0] = (int)GameMode.Classic;
                NetworkSession remote = Complete(run, NetworkSession.BeginCreate(NetworkSessionType.SystemLink, new[] { RemoteGamer }, 2, 0, props, null, null), NetworkSession.EndCreate);

                Choose(run, "FindSystemLink");
                string entry = ContentEnums.NETSESSIONENTRYITEM + RemoteGamer.Gamertag;
                run.RunUntil(() => run.StartMenu.GetActiveScreen().MenuEntries.Any(e => e.Text == entry));
                Choose(run, entry);
                run.RunUntil(() => Screen(run) == JoinScreen);

                // "key,value": a value is cut at its first comma; a packet without one is dropped.
                PacketWriter w = new PacketWriter();
                w.Write("nocomma");
                remote.LocalGamers[0].SendData(w, SendDataOptions.ReliableInOrder);
                Send(remote, "pos", "1,2");
                run.RunUntil(() => run.Game.Output.Dump().Contains("RCVD data: pos"));
                Assert.Equal("1", NetworkManager.Receive("pos"));
                Assert.Equal("", NetworkManager.Receive("nocomma"));

                // Both choose and both are ready: the example goes on to the gameplay state.
                Send(remote, "SSL2", "Ninja");
                run.RunUntil(() => Selector(run, "OtherConsole").CharacterName == "Ninja");
                Send(remote, "SSL0", "0");
                remote.LocalGamers[0].IsReady = true;
                run.RunUntil(() => Selector(run, "OtherConsole").Selected);
                run.Press(Buttons.A);
                run.SwitchTo(ExampleGame.PlayState);
                Assert.Equal("SSL2,Ninja;SSL0,0;", Received(remote));

                // The host leaves: the example goes back to the menu and its session ends.
                remote.Dispose();
                run.SwitchTo(ContentEnums.STARTMENU);
                run.RunUntil(() => NetworkManager.NetSession == null);
                run.Frames(30);
                Assert.Equal(ContentEnums.STARTMENU, run.Active);
            }
        }

        [Fact]
        public void OnlineTypesNoSignedInGamerAndJoinsWithoutAFoundHostAreRefusedWithAMessage()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                using (ExampleRunner run = new ExampleRunner())
                {
                    run.Press(Buttons.Start);
                    run.SwitchTo(ContentEnums.STARTMENU);
                    Choose(run, "Network");

                    // Online types need online privileges, which the local profile lacks.
                    Choose(run, "HostPlayerMatch");
                    Choose(run, "FindRanked");
                    run.RunUntil(() => output.ToString().Split("Online session not possible for ").Length == 3);
                    Assert.Equal("NETWORK", Screen(run));
                    Assert.Null(NetworkManager.NetSession);

                    // Pad two has no signed-in gamer.
                    run.Press(Buttons.DPadUp);
                    run.Press(Buttons.DPadUp);
                    Assert.Equal("HostSystemLink", run.StartMenu.GetActiveScreen().MenuEntries[run.StartMenu.GetActiveScreen().SelectedEntry].Name);
                    using (VirtualGamePad two = VirtualGamePad.Attach())
                    {
                        run.Frames(2);
                        two.Press(Buttons.A);
                        run.Frames(2);
                        two.Release(Buttons.A);
                        run.RunUntil(() => output.ToString().Contains("for Two: ONLINE NETWORK ERROR Two - No logged user"));
                    }
                    Assert.Null(NetworkManager.NetSession);

                    // A search that finds nothing says so; a join then has nothing to join.
                    Choose(run, "FindSystemLink");
                    run.RunUntil(() => run.StartMenu.GetActiveScreen().MenuEntries.Any(e => e.Text == "No Network Session Found."));
                    NetworkManager.JoinSession(RemoteGamer.Gamertag, PlayerIndex.One);
                    run.RunUntil(() => output.ToString().Contains("List before create or jon a session."));

                    // A host that the search did not find is refused.
                    NetworkSessionProperties props = new NetworkSessionProperties();
                    props[0] = (int)GameMode.Classic;
                    NetworkSession remote = Complete(run, NetworkSession.BeginCreate(NetworkSessionType.SystemLink, new[] { RemoteGamer }, 2, 0, props, null, null), NetworkSession.EndCreate);
                    Choose(run, "FindSystemLink");
                    run.RunUntil(() => NetworkManager.AvailableNetSessions.ContainsKey(RemoteGamer.Gamertag));
                    NetworkManager.JoinSession("Nobody", PlayerIndex.One);
                    run.RunUntil(() => output.ToString().Contains("A Session for Nobody could not be found!"));
                    Assert.Null(NetworkManager.NetSession);
                    remote.Dispose();
                }
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
