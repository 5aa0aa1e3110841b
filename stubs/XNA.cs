// Stand-in for the engine's game and engine component (RenveBex.Torque.XNA), its sound
// (RenveBex.Torque.SFX, RenveBex.Torque.GameUtil): a Game that creates the engine singletons,
// ticks the process list each update and lets the stand-in renderer draw. No audio device is
// needed: sound requests and stops are only recorded.
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using RenveBex.Torque.GUI;
using RenveBex.Torque.SFX;
using RenveBex.Torque.Sim;

namespace RenveBex.Torque.XNA
{
    public class TorqueEngineComponent
    {
        private readonly Game _game;
        private readonly SFXDevice _sfxDevice = new SFXDevice();
        internal readonly List<Assembly> Assemblies = new List<Assembly>();

        public static TorqueEngineComponent Instance { get; private set; }

        internal TorqueEngineComponent(Game game)
        {
            _game = game;
            Assemblies.Add(typeof(TorqueEngineComponent).Assembly);
            Instance = this;
        }

        public Game Game
        {
            get { return _game; }
        }

        public SFXDevice SFXDevice
        {
            get { return _sfxDevice; }
        }

        /// <summary>
        /// Makes the assembly's types usable in scene files; registering it again changes nothing.
        /// </summary>
        public void RegisterAssembly(Assembly assembly)
        {
            if (!Assemblies.Contains(assembly))
                Assemblies.Add(assembly);
        }
    }

    public class TorqueGame : Game
    {
        private readonly GraphicsDeviceManager _graphics;
        private SceneLoader _sceneLoader;
        private SpriteBatch _renderBatch;

        public TorqueGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        public SceneLoader SceneLoader
        {
            get { return _sceneLoader; }
        }

        protected override void Initialize()
        {
            SetupEngineComponent();
            LoadEngineFrameworks();
            base.Initialize();
        }

        protected virtual void SetupEngineComponent()
        {
            new TorqueEngineComponent(this);
        }

        protected virtual void LoadEngineFrameworks()
        {
            TorqueObjectDatabase.Instance = new TorqueObjectDatabase();
            ProcessList.Instance = new ProcessList();
            GUICanvas.Instance = new GUICanvas();
            GFXDevice.Instance = new GFXDevice(GraphicsDevice);
            ResourceManager.Instance = new ResourceManager();
            GameUtil.SoundManager.Instance = new GameUtil.SoundManager();
            _sceneLoader = new SceneLoader();
            _renderBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void Update(GameTime gameTime)
        {
            ProcessList.Instance.Tick((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GUICanvas.Instance.Setup();
            GraphicsDevice.Clear(Color.Black);
            GUICanvas.Instance.Draw(_renderBatch);
            base.Draw(gameTime);
        }
    }
}

namespace RenveBex.Torque.SFX
{
    public class SFXDevice
    {
        private readonly Dictionary<string, SFXCategory> _categories = new Dictionary<string, SFXCategory>();

        public SFXCategory GetCategory(string name)
        {
            SFXCategory category;
            if (!_categories.TryGetValue(name, out category))
            {
                category = new SFXCategory();
                _categories.Add(name, category);
            }
            return category;
        }
    }

    public class SFXCategory
    {
        /// <summary>
        /// How many times the category was stopped.
        /// </summary>
        public int StopCount { get; private set; }

        public void Stop(AudioStopOptions options)
        {
            StopCount++;
        }
    }
}

namespace RenveBex.Torque.GameUtil
{
    public class SoundManager
    {
        private readonly List<KeyValuePair<string, string>> _requests = new List<KeyValuePair<string, string>>();

        public static SoundManager Instance { get; internal set; }

        /// <summary>
        /// Every request made, as (category, cue name), oldest first.
        /// </summary>
        public List<KeyValuePair<string, string>> Requests
        {
            get { return _requests; }
        }

        /// <summary>
        /// Records the request; there is no audio device, so no cue is returned.
        /// </summary>
        public Cue PlaySound(string category, string cueName)
        {
            _requests.Add(new KeyValuePair<string, string>(category, cueName));
            return null;
        }
    }
}
