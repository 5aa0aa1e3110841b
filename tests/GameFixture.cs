using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using SwordFish.GameState;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// The one game of the test run. It runs its real loop on its own thread at a fixed 60 frames a
    /// second, but its frames only update and draw while a test asks for them (Frames); test code
    /// that touches the game runs on the game's thread through Run.
    /// </summary>
    public class TestGame : SwordFishGame
    {
        private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();
        private int _framesToRun;
        private bool _awaitingDraw;

        /// <summary>
        /// How many times the library reported that the primary gamer signed out.
        /// </summary>
        public int PrimaryGamerSignOuts;

        public TestGame()
        {
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60);
        }

        public void Enqueue(Action action)
        {
            _actions.Enqueue(action);
        }

        public int FramesToRun
        {
            get { return Volatile.Read(ref _framesToRun); }
            set { Volatile.Write(ref _framesToRun, value); }
        }

        /// <summary>
        /// When late, MonoGame runs several updates before one draw; here each asked-for frame is
        /// exactly one update followed by one draw.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            Action action;
            while (_actions.TryDequeue(out action))
                action();
            if (_awaitingDraw)
                return;
            if (FramesToRun == 0)
            {
                SuppressDraw();
                return;
            }
            base.Update(gameTime);
            _awaitingDraw = true;
        }

        public override void OnPrimaryGamerSignedOut()
        {
            base.OnPrimaryGamerSignedOut();
            PrimaryGamerSignOuts++;
        }

        protected override void Draw(GameTime gameTime)
        {
            if (!_awaitingDraw)
                return;
            base.Draw(gameTime);
            _awaitingDraw = false;
            FramesToRun--;
        }
    }

    public sealed class GameFixture : IDisposable
    {
        private readonly Thread _thread;
        private readonly ManualResetEventSlim _started = new ManualResetEventSlim();

        public TestGame Game { get; private set; }

        public GameFixture()
        {
            _thread = new Thread(() =>
            {
                Game = new TestGame();
                Game.Enqueue(() =>
                {
                    // The services a game gives the library once the engine is up.
                    SwordFishGame.GamestateManager = new GamestateManager(Game);
                    SwordFishGame.Mouse = new Mouse(Game);
                    SwordFishGame.AsyncSceneLoader = new AsyncSceneLoader(Game);
                    _started.Set();
                });
                Game.Run();
            });
            _thread.Start();
            if (!_started.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The game did not start");
        }

        /// <summary>
        /// Runs the action on the game's thread between frames and waits for it.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Game.Enqueue(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            if (!done.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The game thread did not answer");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Lets the game update and draw the given number of frames, each 1/60 s, and waits for them.
        /// </summary>
        public void Frames(int count)
        {
            Run(() => Game.FramesToRun = count);
            DateTime limit = DateTime.Now.AddSeconds(30 + count / 10);
            while (Game.FramesToRun > 0)
            {
                if (DateTime.Now > limit)
                    throw new TimeoutException("The frames did not run");
                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            Game.Enqueue(() => Game.Exit());
            _thread.Join(TimeSpan.FromSeconds(10));
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
