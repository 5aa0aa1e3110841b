// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks: the sign-in
// service, gamer profiles and the Guide's message boxes, holding only what SwordFish calls.
// Nothing is drawn. The profile that signs in is named by the environment variable
// SWORDFISH_GAMERTAG (unset or empty: nobody signs in); a message box answers itself with its
// focus button a moment after it is shown.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.XNA;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Warning
    }

    public static class Guide
    {
        /// <summary>
        /// How long a message box stays open before it answers with its focus button.
        /// </summary>
        private const int MessageBoxAnswerDelayMs = 50;

        private static int _openMessageBoxes;

        public static bool IsVisible
        {
            get { return Volatile.Read(ref _openMessageBoxes) > 0; }
        }

        /// <summary>
        /// Signs in the local profile named by SWORDFISH_GAMERTAG on PlayerIndex.One, the pad a
        /// caller that names none is taken to mean. The pane closes at once.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            string gamertag = Environment.GetEnvironmentVariable("SWORDFISH_GAMERTAG");
            if (!string.IsNullOrEmpty(gamertag))
                SignedInGamer.SignIn(gamertag, PlayerIndex.One);
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            StandInAsyncResult result = new StandInAsyncResult(callback, state);
            Interlocked.Increment(ref _openMessageBoxes);
            Task.Delay(MessageBoxAnswerDelayMs).ContinueWith(delay =>
            {
                // The box is closed before its answer is seen, so a caller that waits for the
                // answer can show the next box at once.
                Interlocked.Decrement(ref _openMessageBoxes);
                result.Complete((int?)focusButton, false);
            });
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((StandInAsyncResult)result).WaitForResult();
        }
    }

    public abstract class Gamer
    {
        private static readonly List<SignedInGamer> _signedInGamers = new List<SignedInGamer>();
        private readonly string _gamertag;

        internal Gamer(string gamertag)
        {
            _gamertag = gamertag;
        }

        public static ReadOnlyCollection<SignedInGamer> SignedInGamers
        {
            get { return _signedInGamers.AsReadOnly(); }
        }

        internal static List<SignedInGamer> SignedInList
        {
            get { return _signedInGamers; }
        }

        public string Gamertag
        {
            get { return _gamertag; }
        }
    }

    public class SignedInGamer : Gamer
    {
        private readonly PlayerIndex _playerIndex;

        private SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            _playerIndex = playerIndex;
        }

        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }

        /// <summary>
        /// Signs this gamer out and raises SignedOut. The game never signs a gamer out itself;
        /// this is how a sign-out happens here.
        /// </summary>
        public void SignOut()
        {
            if (!SignedInList.Remove(this))
                return;
            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
                handler(null, new SignedOutEventArgs(this));
        }

        /// <summary>
        /// A pad holds one gamer at most: a pad that already has one keeps it.
        /// </summary>
        internal static void SignIn(string gamertag, PlayerIndex playerIndex)
        {
            foreach (SignedInGamer gamer in SignedInList)
            {
                if (gamer.PlayerIndex == playerIndex)
                    return;
            }
            SignedInList.Add(new SignedInGamer(gamertag, playerIndex));
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        private readonly SignedInGamer _gamer;

        internal SignedOutEventArgs(SignedInGamer gamer)
        {
            _gamer = gamer;
        }

        public SignedInGamer Gamer
        {
            get { return _gamer; }
        }
    }

    public class GamerProfile
    {
        internal GamerProfile()
        {
        }

        /// <summary>
        /// A local profile has no picture of its own: it gets a blank (fully transparent) 64x64
        /// PNG. Called on the game's thread, since the picture is made on its graphics device.
        /// </summary>
        public Stream GetGamerPicture()
        {
            MemoryStream picture = new MemoryStream();
            using (Texture2D blank = new Texture2D(TorqueEngineComponent.Instance.Game.GraphicsDevice, 64, 64))
                blank.SaveAsPng(picture, 64, 64);
            picture.Position = 0;
            return picture;
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// The IAsyncResult of the Guide's and the storage device's Begin/End pairs: a real wait
    /// handle that is set when the answer is in, then the callback, if any, is called.
    /// </summary>
    internal class StandInAsyncResult : IAsyncResult
    {
        private readonly AsyncCallback _callback;
        private readonly object _asyncState;
        private readonly ManualResetEvent _done = new ManualResetEvent(false);
        private object _result;
        private bool _completedSynchronously;
        private volatile bool _isCompleted;

        public StandInAsyncResult(AsyncCallback callback, object asyncState)
        {
            _callback = callback;
            _asyncState = asyncState;
        }

        public object AsyncState
        {
            get { return _asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _done; }
        }

        public bool CompletedSynchronously
        {
            get { return _completedSynchronously; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public void Complete(object result, bool synchronously)
        {
            _result = result;
            _completedSynchronously = synchronously;
            _isCompleted = true;
            _done.Set();
            if (_callback != null)
                _callback(this);
        }

        /// <summary>
        /// Blocks until the answer is in. The handle is not touched once completed, since
        /// callers may close it.
        /// </summary>
        public object WaitForResult()
        {
            if (!_isCompleted)
                _done.WaitOne();
            return _result;
        }
    }
}
