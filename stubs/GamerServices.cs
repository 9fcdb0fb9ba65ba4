// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the Guide,
// the marketplace), which MonoGame does not have. One plain local profile is signed in on
// pad one, online privileges are refused, and the marketplace answers unpaid: IsTrialMode
// stays true unless a test's own call sets SimulateTrialMode to false.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    /// <summary>Result of an asynchronous Guide call; completed later by the dispatcher.</summary>
    public class GuideAsyncResult : IAsyncResult
    {
        readonly ManualResetEvent handle = new ManualResetEvent(false);
        internal AsyncCallback Callback;
        internal Action OnComplete;
        internal bool Pumped;
        internal object Value;
        public object AsyncState { get; internal set; }
        public WaitHandle AsyncWaitHandle { get { return handle; } }
        public bool CompletedSynchronously { get; internal set; }
        public bool IsCompleted { get; private set; }

        internal void Complete()
        {
            if (OnComplete != null) OnComplete();
            IsCompleted = true;
            handle.Set();
            if (Callback != null) Callback(this);
        }
    }

    /// <summary>Completes pending Guide and network calls, as the console's gamer services do.</summary>
    public static class GamerServicesDispatcher
    {
        static readonly List<GuideAsyncResult> pending = new List<GuideAsyncResult>();

        internal static GuideAsyncResult Queue(AsyncCallback callback, object state, Action onComplete)
        {
            GuideAsyncResult result = new GuideAsyncResult { Callback = callback, AsyncState = state, OnComplete = onComplete };
            lock (pending) pending.Add(result);
            return result;
        }

        /// <summary>Completes the calls that were already pending at the previous pump.</summary>
        public static void Update()
        {
            List<GuideAsyncResult> due = new List<GuideAsyncResult>();
            lock (pending)
            {
                foreach (GuideAsyncResult r in pending)
                {
                    if (r.Pumped) due.Add(r);
                    r.Pumped = true;
                }
                pending.RemoveAll(due.Contains);
            }
            foreach (GuideAsyncResult r in due)
                r.Complete();
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            GamerServicesDispatcher.Update();
            base.Update(gameTime);
        }
    }

    public static class Guide
    {
        static int openBoxes;

        /// <summary>True by default: the marketplace stand-in never reports a purchase.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return openBoxes > 0; } }

        static IAsyncResult Show(AsyncCallback callback, object state, Func<object> close)
        {
            Interlocked.Increment(ref openBoxes);
            GuideAsyncResult result = null;
            result = GamerServicesDispatcher.Queue(callback, state, () =>
            {
                result.Value = close();
                Interlocked.Decrement(ref openBoxes);
            });
            return result;
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[Guide] message box for " + player + ": " + title + " - " + text + " [" + string.Join("|", buttons) + "]");
            return Show(callback, state, () => (int?)focusButton);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return (int?)((GuideAsyncResult)result).Value;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("[Guide] marketplace for " + player + ": the game stays unpaid");
            Show(null, null, () => null);
        }

        /// <summary>One storage device only, so the selector picks it at once, as the console does.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            GuideAsyncResult result = new GuideAsyncResult { Callback = callback, AsyncState = state, CompletedSynchronously = true, Value = new StorageDevice(player) };
            result.Complete();
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideAsyncResult)result).Value;
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return false; } }
    }

    public class GamerProfile
    {
        public Texture2D GamerPicture { get; internal set; }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }

        public string Gamertag { get; protected set; }

        public GamerProfile GetProfile() { return new GamerProfile(); }
    }

    public class SignedInGamer : Gamer
    {
        public SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    /// <summary>Pad one holds the local profile, named after the user; the other pads are not signed in.</summary>
    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] gamers = { new SignedInGamer(Environment.UserName, PlayerIndex.One), null, null, null };

        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } }
    }
}
