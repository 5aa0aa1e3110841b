/*
 * Tracks the primary player's gamepad and signed-in LIVE gamer. SetGamepad stores the pad and
 * start callback and queues an async sign-in task. That task pauses the game and looks for a gamer
 * already signed in on that pad. If there is none, it shows the Guide sign-in and looks again. It
 * then either finishes sign-in (unpause, then hand the callback to storage or call it) or runs the
 * configured not-signed-in action. The Warn, Prompt and Force actions show Guide message boxes in
 * further async tasks. Prompt and Force can restart sign-in, and Force's other button exits the
 * game. Each update checks that the pad is still connected and, if not, queues a task that pauses
 * until it returns. A sign-out of the tracked gamer is reported to the game.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

using RenveBex.Torque.Core;

namespace SwordFish.GameUtil
{
    /// <summary>
    /// Handles the primary gamer storage, gamer signin, and deviceselectorgui gamer notification
    /// </summary>
    public class PrimaryGamerLIVE : PrimaryGamerComponent
    {
        #region GamerSignedIn action constants 
        /// <summary>
        /// Specifies what action to take if a gamer is not signed in with this playerindex
        /// </summary>
        public enum EnumGamerNotSignedInAction
        {
            /// <summary>
            /// None continues silently. Warn shows a message and continues. Prompt offers Sign In
            /// or Continue. Force offers Sign In or Quit to Dashboard.
            /// </summary>
            None,
            Warn,
            Prompt,
            Force
        }
        public delegate void GamerNotSignedInHandler();
        #endregion

        #region Primary gamer properties 
        public EnumGamerNotSignedInAction GamerNotSignedInAction
        {
            get { return _gamerNotSignedInAction; }
            set { _gamerNotSignedInAction = value; }
        }
        /// <summary>
        /// Defaults to Force, so without other settings a player with no gamer must sign in or the
        /// game exits.
        /// </summary>
        private EnumGamerNotSignedInAction _gamerNotSignedInAction = EnumGamerNotSignedInAction.Force;
        
        /// <summary>
        /// OnGamerNotSignedIn calls these public fields. The constructor wires Warn, Prompt and
        /// Force to the DoAction methods, and only those default handlers (or the None branch
        /// itself) lead on to FinishedGamerSignIn, which unpauses the game.
        /// </summary>
        public GamerNotSignedInHandler OnActionNone;
        public GamerNotSignedInHandler OnActionWarn;
        public GamerNotSignedInHandler OnActionPrompt;
        public GamerNotSignedInHandler OnActionForce;

        /// <summary>
        /// Used for GamerTag and GamerPic whenever no gamer is held.
        /// </summary>
        public string AnonymousGamerTag = "Guest";
        public Texture2D AnonymousGamerPic;

        public string MsgTitle_Warning = "Not Signed In";
        public string MsgContent_Warning = "You have not signed in a gamertag on the active gamepad.  This means that some game features may not be available, such as save/load and highscores.";
        public string MsgTitle_Prompt = "Not Signed In";
        public string MsgContent_Prompt = "Continuing without signing in a gamertag on the active gamepad may mean that some game features are not available, such as save/load and highscores";
        public string MsgTitle_Force = "Not Signed In";
        public string MsgContent_Force = "You are required to sign-in a gamertag on the active gamepad to play this game.";
        #endregion

        #region Gamer video/audio property overrides (these use the SignedInGamer object if its available) 
        public override PlayerIndex GamepadIndex
        {
            get { return _gamepadIndex; }
        }
        public SignedInGamer Gamer
        {
            get { return _gamer; }
        }
        public GamerProfile Profile
        {
            get { return _profile; }
        }
        public bool IsAnonymous
        {
            // True whenever _gamer is null. That includes the time between SetGamepad clearing it
            // and sign-in finding one.
            get { return (_gamer == null); }
        }
        public override string GamerTag
        {
            get
            {
                if (IsAnonymous)
                    return AnonymousGamerTag;
                else
                    return _gamer.Gamertag;
            }
        }
        public override Texture2D GamerPic
        {
            get
            {
                // For a signed-in gamer, every read builds a new Texture2D from the profile's
                // picture stream.
                if (IsAnonymous)
                    return AnonymousGamerPic;
                else
                    return Texture2D.FromStream(SwordFishGame.Instance.GraphicsDevice, _profile.GetGamerPicture());
            }
        }
        public override bool CanAccessStorage
        {
            get
            {
                return !IsAnonymous;
            }
        }
        // hijacking this to ensure gamepad is available
        public override bool IsGamePadConnected
        {
            // Returns false while _gamepadValid is false, which covers the whole reconnect wait,
            // as well as when the pad reports itself disconnected.
            get { if (_gamepadValid) return GamePad.GetState(_gamepadIndex).IsConnected; else return false; }
        }
        #endregion

        #region Internal gamer storage member variables 
        /// <summary>
        /// Pairs pause with unpause. StartedGamerSignIn pauses only when this is false, and
        /// FinishedGamerSignIn unpauses only when it is true, so a sign-in restarted from Prompt or
        /// Force does not pause twice.
        /// </summary>
        private bool _isSigningIn;
        private bool _gamepadValid;
        /// <summary>
        /// Held from SetGamepad until FinishedGamerSignIn passes it on once and clears it.
        /// </summary>
        private StartButtonPressedDelegate _onStartButtonPressed;
        // signed in gamer info
        private PlayerIndex _gamepadIndex;
        private SignedInGamer _gamer;
        private GamerProfile _profile;
        #endregion

        #region Construction/Destruction 

        public PrimaryGamerLIVE(Game game)
            : base(game)
        {
            // OnActionNone starts empty; the other three get their default handler through += on a
            // null field.
            OnActionNone = null;
            OnActionWarn    += new GamerNotSignedInHandler(DoActionWarn);
            OnActionPrompt  += new GamerNotSignedInHandler(DoActionPrompt);
            OnActionForce   += new GamerNotSignedInHandler(DoActionForce);
        }

        public override void Initialize()
        {
            // SignedOut is a static event, so this instance hears sign-outs from every gamer and
            // filters them in OnGamerSignedOut.
            SignedInGamer.SignedOut += OnGamerSignedOut;
            base.Initialize();
        }

        #endregion

        /// <summary>
        /// Clearing gamer and profile first makes the lookup bind to the new pad. Setting
        /// _gamepadValid turns on the connection check in ProcessUpdate.
        /// </summary>
        public override void SetGamepad(PlayerIndex gamepadIndex, StartButtonPressedDelegate onStartButtonPressed)
        {
            _gamepadIndex = gamepadIndex;
            _onStartButtonPressed = onStartButtonPressed;
            _gamepadValid = true;
            _gamer = null;
            _profile = null;
            SignInGamer();
        }
        protected virtual void SignInGamer()
        {
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_SignInGamer(), null, null, true);
        }



        #region Process methods 

        protected override void ProcessUpdate(GameTime gameTime)
        {
            if( _gamepadValid )
            {
                // make certain gamepad is still connected, otherwise go in to paused state
                // The reconnect task clears _gamepadValid, which stops this check until the pad
                // returns.
                if (!GamePad.GetState(_gamepadIndex).IsConnected)
                {
                    SwordFishGame.AsyncTasks.AddTask(AsyncTask_WaitForGamepadReconnect(), null, null, true);
                }
            }
            base.ProcessUpdate(gameTime);
        }
        #endregion

        #region Async tasks for handing the primarygamer signin

        private IEnumerator<AsyncTaskStatus> AsyncTask_SignInGamer()
        {
            // Pausing comes first, so the game stays paused through every Guide screen that
            // follows.
            StartedGamerSignIn();

            // if there is no gamer already registered with this gamepadindex, show the guide and try to get one
            if( !GetGamerDetails())
            {
                // wait until any other screens are done
                while (Guide.IsVisible)
                    yield return null;

                // show the gamer signin
                try { Guide.ShowSignIn(1, false); }
                catch { }
                // The sign-in Guide is waited out before signed-in gamers are read again.
                while (Guide.IsVisible)
                    yield return null;

                // try to get the logon now
                try { GetGamerDetails(); }
                catch { }
            }

            // if we got a signed in gamer
            if (_gamer != null)
            {
                // Also reached straight away when a gamer was already signed in on the pad, with
                // no Guide shown.
                FinishedGamerSignIn();
            }
            // trigger the event for when the gamer is not signed in
            else
            {
                // A cancelled sign-in ends here, as does one where ShowSignIn threw. The game
                // stays paused until the chosen action calls FinishedGamerSignIn.
                OnGamerNotSignedIn();
            }
        }

        /// <summary>
        /// Takes the first signed-in gamer whose PlayerIndex matches the pad and loads its profile.
        /// When nothing matches, _gamer is left as it was, so the result reflects any earlier
        /// match.
        /// </summary>
        private bool GetGamerDetails()
        {
            // check to see if we have a gamer already 
            foreach (SignedInGamer s_gamer in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers)
            {
                if (s_gamer.PlayerIndex == _gamepadIndex)
                {
                    _gamer = s_gamer;
                    break;
                }
            }
            // get profile
            if (_gamer != null)
                _profile = _gamer.GetProfile();

            return (_gamer != null);
        }
        private IEnumerator<AsyncTaskStatus> AsyncTask_WaitForGamepadReconnect()
        {
            // Cleared before the wait so ProcessUpdate stops queueing more reconnect tasks on the
            // following updates.
            _gamepadValid = false;
            SwordFishGame.Instance.OnGamepadDisconnected();
            // Polled once per task step; the game stays in its disconnected state until the same
            // pad index reports connected.
            while (!GamePad.GetState(_gamepadIndex).IsConnected)
            {
                yield return null;
            }
            _gamepadValid = true;
            SwordFishGame.Instance.OnGamepadReconnected();
        }
        #endregion

        #region Gamer Event handlers (signin, signout, not signedin) 

        protected virtual void OnGamerSignedOut(object sender, SignedOutEventArgs e)
        {
            // if it's our primarygamer then trigger an eventtotrigger our new gamesignedout state
            if (_gamer != null && _gamer.Gamertag == e.Gamer.Gamertag)
            {
                SwordFishGame.Instance.OnPrimaryGamerSignedOut();
            }
        }
        protected virtual void StartedGamerSignIn()
        {
            if (!_isSigningIn)
            {
                _isSigningIn = true;
                SwordFishGame.Instance.PauseWhileGamerSignsIn();
            }
        }
        protected virtual void FinishedGamerSignIn()
        {
            if (_isSigningIn)
            {
                _isSigningIn = false;
                SwordFishGame.Instance.UnpauseAfterGamerSignsIn();

                // give a callback to registered storage components
                if (SwordFishGame.Storage != null)
                {
                    // Storage gets the callback and it is dropped here, so storage decides when to
                    // call it.
                    SwordFishGame.Storage.OnGamerSignedIn(_gamepadIndex, _onStartButtonPressed);
                    _onStartButtonPressed = null;
                }
                else
                {
                    if (_onStartButtonPressed != null)
                    {
                        _onStartButtonPressed(_gamepadIndex);
                        _onStartButtonPressed = null;
                    }
                }
            }
        }
        protected virtual void OnGamerNotSignedIn()
        {
            // An out-of-range value falls to the default branch and is handled like Force.
            switch (_gamerNotSignedInAction)
            {
                case EnumGamerNotSignedInAction.None:
                    if( OnActionNone != null )
                        OnActionNone();
                    // Nothing is shown: play goes on without a gamer.
                    FinishedGamerSignIn();
                    break;
                case EnumGamerNotSignedInAction.Warn:
                    if (OnActionWarn != null)
                        OnActionWarn();
                    break;
                case EnumGamerNotSignedInAction.Prompt:
                    if (OnActionPrompt != null)
                        OnActionPrompt();
                    break;
                case EnumGamerNotSignedInAction.Force:
                    if (OnActionForce != null)
                        OnActionForce();
                    break;
                default:
                    if (OnActionForce != null)
                        OnActionForce();
                    break;
            }
        }
        #endregion

        #region NotSignedIn default actions
        /// <summary>
        /// These methods are used by the delegates but must be virtual because the delegate only points to
        /// methods in the base... this way one can derive a storage device and override these methods and operate on them off the base delegate
        /// </summary>
        protected virtual void DoActionWarn()
        {
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_DoActionWarn(MsgTitle_Warning, MsgContent_Warning), null, null, true);
        }
        protected virtual void DoActionPrompt()
        {
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_DoActionPrompt(MsgTitle_Prompt, MsgContent_Prompt), null, null, true);
        }
        protected virtual void DoActionForce()
        {
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_DoActionForce(MsgTitle_Force, MsgContent_Force), null, null, true);
        }
        protected IEnumerator<AsyncTaskStatus> AsyncTask_DoActionWarn(string title, string message)
        {
            while (Guide.IsVisible)
                yield return null;
            try
            {
                IAsyncResult asyncResult = Guide.BeginShowMessageBox(title, message, new string[1] { "Continue" }, 0, MessageBoxIcon.Warning, null, null);
                // EndShowMessageBox waits for the box to close before sign-in is finished.
                // FinishedGamerSignIn runs even if showing the box threw.
                if (!asyncResult.IsCompleted)
                    Guide.EndShowMessageBox(asyncResult);
            }
            catch { }
            FinishedGamerSignIn();
        }
        protected IEnumerator<AsyncTaskStatus> AsyncTask_DoActionPrompt(string title, string message)
        {
            while (Guide.IsVisible)
                yield return null;
            try
            {
                IAsyncResult asyncResult = Guide.BeginShowMessageBox(title, message, new string[2] { "Sign In", "Continue" }, 0, MessageBoxIcon.Warning, null, null);
                if (!asyncResult.IsCompleted)
                {
                    int? button = Guide.EndShowMessageBox(asyncResult);
                    // Button 0 is Sign In, which queues a new sign-in task while _isSigningIn
                    // stays true. Continue, or a null result from a dismissed box, finishes
                    // sign-in without a gamer.
                    if (button == 0 && button != null)
                        SignInGamer();
                    else
                        FinishedGamerSignIn();
                }
            }
            catch { }
        }
        protected IEnumerator<AsyncTaskStatus> AsyncTask_DoActionForce(string title, string message)
        {
            while (Guide.IsVisible)
                yield return null;
            IAsyncResult result = Guide.BeginShowMessageBox(title, message, new string[2] { "Sign In", "Quit to Dashboard" }, 0, MessageBoxIcon.Warning, null, null);
            // Unlike Warn and Prompt, this yields each step until the box completes instead of
            // blocking in EndShowMessageBox.
            while (!result.IsCompleted)
                yield return null;
            int? button = Guide.EndShowMessageBox(result);
            if (button == 0 && button != null)
                SignInGamer();
            else
            {
                // The callback is cleared so finishing does not start play. FinishedGamerSignIn
                // then unpauses before Exit is called.
                _onStartButtonPressed = null;
                FinishedGamerSignIn();
                SwordFishGame.Instance.Exit();
            }
                
        }
        #endregion
    }
}
