// Stand-in for XNA Game Studio 3.1's Microsoft.Xna.Framework.GamerServices (the Guide, gamers signed in,
// Xbox LIVE's sign-in and marketplace), which can't be had here. It is a trial that nothing here buys:
// Guide.IsTrialMode answers true until a test's own call sets Guide.SimulateTrialMode, and nobody is signed
// in until a test's own call signs a gamer in (SignedInGamer.SimulateSignIn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message) : base(message) { }
    }

    public class GuideAlreadyVisibleException : Exception
    {
        public GuideAlreadyVisibleException(string message) : base(message) { }
    }

    public class GamerServicesComponent
    {
        public GamerServicesComponent(Game game) { }
        public void Initialize() { }

        /// <summary>Pumps the Guide: a message box shown since the last update is closed.</summary>
        public void Update(GameTime gameTime) { Guide.Pump(); }
    }

    internal class GuideAsyncResult : IAsyncResult
    {
        private ManualResetEvent m_event = new ManualResetEvent(false);
        private AsyncCallback m_callback;

        internal GuideAsyncResult(AsyncCallback callback, object state) { m_callback = callback; AsyncState = state; }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return m_event; } }
        public bool CompletedSynchronously { get; internal set; }
        public bool IsCompleted { get; private set; }
        internal object Result;

        internal void Complete(object result)
        {
            Result = result;
            IsCompleted = true;
            m_event.Set();
            if (m_callback != null)
                m_callback(this);
        }
    }

    public static class Guide
    {
        private static GuideAsyncResult s_messageBox;
        private static GuideAsyncResult s_keyboard;

        static Guide()
        {
            // In XNA, SimulateTrialMode starts false, so the game is not a trial until it is set;
            // here it starts true.
            SimulateTrialMode = true;
        }

        /// <summary>The game is a trial until a test's own call sets this to false.</summary>
        public static bool SimulateTrialMode { get; set; }
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get { return s_messageBox != null || s_keyboard != null; } }

        private static void Print(string text)
        {
            Game.Output.WriteLine(text);
            Game.Output.Flush();
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null || !gamer.IsSignedInToLive)
                throw new GamerPrivilegeException("No gamer signed in to LIVE on " + player + " can use the marketplace.");
            Print("[guide] marketplace shown for " + gamer.Gamertag);
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (IsVisible)
                throw new GuideAlreadyVisibleException("The Guide is already visible.");
            Print("[guide] message box \"" + title + "\": " + text + " [" + string.Join("|", buttons) + "]");
            s_messageBox = new GuideAsyncResult(callback, state);
            return s_messageBox;
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            if (IsVisible)
                throw new GuideAlreadyVisibleException("The Guide is already visible.");
            Print("[guide] keyboard \"" + title + "\": " + description + " (type a line)");
            s_keyboard = new GuideAsyncResult(callback, state);
            return s_keyboard;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return (string)((GuideAsyncResult)result).Result;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return SelectDevice(new StorageDevice(player), callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return SelectDevice(new StorageDevice(null), callback, state);
        }

        private static IAsyncResult SelectDevice(StorageDevice device, AsyncCallback callback, object state)
        {
            // The result completes inside the call with a new device, so the callback runs before
            // the Begin call returns and no selector is shown. XNA can show the selector to the
            // player and complete later.
            GuideAsyncResult result = new GuideAsyncResult(callback, state);
            result.CompletedSynchronously = true;
            result.Complete(device);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return (StorageDevice)((GuideAsyncResult)result).Result;
        }

        internal static void Pump()
        {
            // The open message box closes with a null result, as if cancelled, on the first update
            // after it was shown, whereas XNA keeps it open until the player answers.
            GuideAsyncResult box = s_messageBox;
            if (box != null)
            {
                s_messageBox = null;
                box.Complete(null);
            }
        }

        /// <summary>The keyboard input, while it shows, takes the next line typed.</summary>
        internal static bool TakeTypedText(string line)
        {
            GuideAsyncResult keyboard = s_keyboard;
            if (keyboard == null)
                return false;
            s_keyboard = null;
            keyboard.Complete(line);
            return true;
        }
    }

    public class GamerPrivileges
    {
        private SignedInGamer m_gamer;
        internal GamerPrivileges(SignedInGamer gamer) { m_gamer = gamer; }
        /// <summary>
        /// The privilege depends only on being signed in to LIVE, whereas XNA takes it from the
        /// account's privileges.
        /// </summary>
        public bool AllowOnlineSessions { get { return m_gamer.IsSignedInToLive; } }
    }

    public abstract class Gamer
    {
        private static SignedInGamerCollection s_signedIn = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }
        public static SignedInGamerCollection SignedInGamers { get { return s_signedIn; } }
        public override string ToString() { return Gamertag; }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedInGamer : Gamer
    {
        private SignedInGamer(string gamertag, PlayerIndex player, bool signedInToLive)
        {
            Gamertag = gamertag;
            PlayerIndex = player;
            IsSignedInToLive = signedInToLive;
            Privileges = new GamerPrivileges(this);
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public GamerPrivileges Privileges { get; private set; }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        /// <summary>Signs a gamer in on a pad, as the console's sign-in would: only a test's own call does.</summary>
        public static SignedInGamer SimulateSignIn(string gamertag, PlayerIndex player, bool signedInToLive)
        {
            SimulateSignOut(player);
            SignedInGamer gamer = new SignedInGamer(gamertag, player, signedInToLive);
            SignedInGamers.Set(player, gamer);
            EventHandler<SignedInEventArgs> handler = SignedIn;
            if (handler != null)
                handler(null, new SignedInEventArgs(gamer));
            return gamer;
        }

        public static void SimulateSignOut(PlayerIndex player)
        {
            SignedInGamer gamer = SignedInGamers[player];
            if (gamer == null)
                return;
            SignedInGamers.Set(player, null);
            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
                handler(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        private SignedInGamer[] m_gamers = new SignedInGamer[4];

        internal void Set(PlayerIndex player, SignedInGamer gamer)
        {
            lock (m_gamers)
            {
                m_gamers[(int)player] = gamer;
            }
        }

        public SignedInGamer this[PlayerIndex player] { get { lock (m_gamers) { return m_gamers[(int)player]; } } }

        private List<SignedInGamer> Snapshot()
        {
            lock (m_gamers)
            {
                return new List<SignedInGamer>(Array.FindAll(m_gamers, g => g != null));
            }
        }

        public IEnumerator<SignedInGamer> GetEnumerator() { return Snapshot().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
