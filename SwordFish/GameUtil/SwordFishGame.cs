/*
 * Runs the game as a TorqueGame subclass and gives the rest of the program static access to the
 * game and its shared components. The constructor stores the instance behind Instance, and the
 * static component setters go through ReplaceOrRemoveComponent, so swapping a component also
 * updates the game's Components list; because they call Instance, they need the game to be
 * constructed first. Initialize records whether a GamerServicesComponent is present, creates the
 * AsyncTaskManager and Random, and creates the wait list last. BeginRun creates the SpriteBatch
 * and initialises LRTPool, which OnExiting disposes. Update stores the frame time in seconds,
 * which Draw hands to PreDrawManager before drawing.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Platform;
using RenveBex.Torque.SFX;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Sim;
using RenveBex.Torque.Materials;
using RenveBex.Torque.XNA;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GFX;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XNA = Microsoft.Xna.Framework;
using SwordFish.Graphics;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SwordFish.GameUtil
{
    /// <summary>
    /// Main game class. Contains important references and utility methods.
    /// </summary>
    public class SwordFishGame : TorqueGame
    {
        private const string TASKLIST_GAMEUPDATE = "gameupdate";

        /// <summary>
        /// Seconds elapsed in the latest Update; exposed by dt and passed to PreDraw.
        /// </summary>
        private float _dt;

        private static SwordFishGame _swordFishGameInstance;

        private static AsyncTaskManager _asyncTaskManager;
        
        private static PrimaryGamerComponent _primaryGamer;
        private static StorageComponent _storage;
        private static Mouse _mouse;
        private static SwordFish.GameState.GamestateManager _gamestateManager;
        private static AsyncSceneLoader _asyncSceneLoader;

        private static SpriteBatch _spriteBatch;

        private List<string> _waitList;

        private Random _rnd;

        private bool _usingGamerServices;

        public static SwordFishGame Instance { get { return _swordFishGameInstance; } }
        public static AsyncTaskManager AsyncTasks {
            get {
                return _asyncTaskManager;
            }
            set {
                // Each static setter passes the field's current value as the old component, so
                // assigning null removes that component from the game and assigning the same
                // object leaves Components untouched.
                _asyncTaskManager = Instance.ReplaceOrRemoveComponent(AsyncTasks, value);
            }
        }

        public static PrimaryGamerComponent PrimaryGamer {
            get {
                return _primaryGamer;
            }
            set {
                _primaryGamer = Instance.ReplaceOrRemoveComponent(PrimaryGamer, value);
            }
        }
		
        public static StorageComponent Storage {
            get {
                return _storage;
            }
            set {
                _storage = Instance.ReplaceOrRemoveComponent(Storage, value);
            }
        }
		
		public static Mouse Mouse {
            get {
                return _mouse;
            }
            set {
                _mouse = Instance.ReplaceOrRemoveComponent(Mouse, value);
            }
        }
		
        public static SwordFish.GameState.GamestateManager GamestateManager {
            get {
                return _gamestateManager;
            }
            set {
                _gamestateManager = Instance.ReplaceOrRemoveComponent(GamestateManager, value);
            }
        }
		
        public static AsyncSceneLoader AsyncSceneLoader {
            get {
                return _asyncSceneLoader;
            }
            set {
                _asyncSceneLoader = Instance.ReplaceOrRemoveComponent<AsyncSceneLoader>(AsyncSceneLoader, value);
            }
        }
        
        #region Efficacy/Portability Multi-Platform methods

        /// <summary>
        /// A Multi-platform queriable mechanism to test if the game is using GamerServices
        /// </summary>
        public bool UsingGamerServices { get { return _usingGamerServices;} }

        /// <summary>
        /// Sign-in and storage-device selection both pause the gamer and storage components when
        /// present; the hooks are virtual so a subclass can react differently.
        /// </summary>
        public virtual void PauseWhileGamerSignsIn()
        {
            if(PrimaryGamer != null)
                PrimaryGamer.Pause();
            if(Storage != null)
                Storage.Pause();
        }
 
        public virtual void UnpauseAfterGamerSignsIn()
        {
            if(PrimaryGamer != null)
                PrimaryGamer.Unpause();
            if(Storage != null)
                Storage.Unpause();
        }

        public virtual void PauseWhileStorageDeviceSelected()
        {
            if(PrimaryGamer != null)
                PrimaryGamer.Pause();
            if(Storage != null)
                Storage.Pause();
        }

        public virtual void UnpauseAfterStorageDeviceSelected()
        {
            if(PrimaryGamer != null)
                PrimaryGamer.Unpause();
            if(Storage != null)
                Storage.Unpause();
        }

        /// <summary>
        /// Only the primary gamer is paused when a pad disconnects; storage keeps running.
        /// </summary>
        public virtual void OnGamepadDisconnected()
        {
            if(PrimaryGamer != null)
                PrimaryGamer.Pause();
        }
 
        public virtual void OnGamepadReconnected()
        {
            if(PrimaryGamer != null)
                PrimaryGamer.Unpause();
        }

        /// <summary>
        /// Empty hooks for a subclass to override.
        /// </summary>
        public virtual void OnStorageDeviceSelected()
        {
        }

        public virtual void OnStorageDeviceRemoved()
        {
        }
	
        public virtual void OnPrimaryGamerSignedOut()
        {
        }

		public float dt {
			get { return _dt; }
		}
		
		public static SpriteBatch SpriteBatch{
			get{ return _spriteBatch; }
		}
		public Random Rnd {get{return _rnd;}}
        #endregion

        public SwordFishGame()
        {
            _swordFishGameInstance = this;
        }
 
        public void RegisterWaiting(string id)
        {
            _waitList.Add(id);
        }
        public void UnRegisterWaiting(string id)
        {
            _waitList.Remove(id);
        }

        public void TellAFriend()
        {
            
        }

        /// <summary>
        /// Linear search of the signed-in gamers by exact, case-sensitive gamertag; returns null
        /// when none matches.
        /// </summary>
        public SignedInGamer FindSignedInGamer(string gamertag)
		{
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
			{
				if (gamer.Gamertag == gamertag)
				{
					return gamer;
				}
			}

			return null;
		}

        #region TorqueGame override methods/functions
        protected override void LoadEngineFrameworks()
        {
            base.LoadEngineFrameworks();
        }

		protected override void BeginRun()
        {
            base.BeginRun();
			
			// Built once per run from the engine component's graphics device and shared through
			// the static SpriteBatch property.
			_spriteBatch = new SpriteBatch(TorqueEngineComponent.Instance.Game.GraphicsDevice);
			// Paired with the Dispose in OnExiting, so the pool lives for the whole run.
			LRTPool.Instance.Init();
        }

		protected override void Draw(GameTime gameTime)
		{
			// PreDraw gets the dt stored by the latest Update, in seconds, before the base draw
			// renders the frame.
			PreDrawManager.Instance.PreDraw(dt);
			
			base.Draw(gameTime);
		}

		protected override void Update(GameTime gameTime)
		{
			// Milliseconds times .001 gives seconds: a 16.67 ms frame gives a dt of about 0.0167.
			// It is stored before base.Update so code reading dt during this update sees the
			// current frame.
			_dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f;
			base.Update (gameTime);

		}
		public void ExitTheGame()
		{
			this.Exit();
		}
		
        protected override void OnExiting(object sender, EventArgs args)
        {
            // The pool is released before the base exit handling runs.
            LRTPool.Instance.Dispose();
            base.OnExiting(sender, args);
        }

        protected override void SetupEngineComponent()
        {
            base.SetupEngineComponent();
            // Registers both the assembly that called this method and the one holding this class
            // with the engine; these can be the same assembly.
            TorqueEngineComponent.Instance.RegisterAssembly(Assembly.GetCallingAssembly());
            TorqueEngineComponent.Instance.RegisterAssembly(typeof(SwordFishGame).Assembly);
        }
        protected override void Initialize() {
            // Determine if we are using GamerServices and store in a simple boolean;
            for (int i = 0; i < Components.Count; ++i)
            {
                // Stops at the first GamerServicesComponent; the flag stays false if none was
                // added before Initialize runs.
                if (Components[i] is GamerServicesComponent)
                {
                    _usingGamerServices = true;
                    break;
                }
            }
            // Set through the property so the manager is also added to Components; Instance is
            // already set by the constructor.
            AsyncTasks = new AsyncTaskManager(this);

            _rnd = new Random();

            base.Initialize();
            // The wait list exists only after base.Initialize returns, so RegisterWaiting and
            // UnRegisterWaiting must not be called before then.
            _waitList = new List<string>();
        }
        #endregion

        #region Misc. Helper Functions
        /// <summary>
        /// Keeps Components in step with a static field: the same reference is returned unchanged;
        /// otherwise a non-null old component is removed, a non-null new one is added, and the new
        /// one, possibly null, is returned for storing.
        /// </summary>
        protected virtual T ReplaceOrRemoveComponent<T>(T oldComponent, T newComponent)
            where T : GameComponent
        {
            // If we are replacing the same component, just return it and don't modify the component list.
            if (oldComponent == newComponent)
                return oldComponent;

            // Otherwise we need to remove the old one and add the new one.
            if (oldComponent != null)
            {
                Components.Remove(oldComponent);
            }
            if (newComponent != null)
            {
                Components.Add(newComponent);
            }
			
            return newComponent;
        }
        #endregion
    }
}
