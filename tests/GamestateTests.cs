/*
 * Drives a gamestate manager through the shared game and checks its stack, lifecycle calls, ticks
 * and timed transitions. Each test's base constructor installs a fresh TestManager as
 * SwordFishGame.GamestateManager on the game thread, and tests register RecordingStates with it.
 * They send load, overlay, unload and clear requests through Run, then advance frames so requests
 * and transitions take effect before asserting. On Dispose, a last ClearAndLoad empties the stack
 * and waits for transitions to end. The game's own manager and the object database's current
 * folder and scene graph are then restored, and the temporary scene files are deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using SwordFish.GameState;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// A gamestate that records its lifecycle calls, loads its scene file (if any) on Load and
    /// unloads every scene it holds on Unload.
    /// </summary>
    public class RecordingState : Gamestate
    {
        /// <summary>
        /// Each entry is added after the base call, so the list keeps the order in which the
        /// manager drives the state.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Path of the scene file loaded in Load; null makes the state load no scene.
        /// </summary>
        public string Scene;
        /// <summary>
        /// Sum of the dt values passed to ProcessTick; tests reset it on the game thread before
        /// measuring.
        /// </summary>
        public float TickedSeconds;

        public override void OneTimeInit() { base.OneTimeInit(); Calls.Add("OneTimeInit"); }
        public override void Initialize() { base.Initialize(); Calls.Add("Initialize"); }
        public override void OnStarted() { base.OnStarted(); Calls.Add("OnStarted"); }
        public override void OnStopped() { base.OnStopped(); Calls.Add("OnStopped"); }
        protected override void ProcessTick(float dt) { base.ProcessTick(dt); TickedSeconds += dt; }

        public override void Load(GamestateParams param)
        {
            base.Load(param);
            Calls.Add("Load");
            if (Scene != null)
                LoadScene(Scene);
        }

        public override void Unload()
        {
            // The keys are copied first, so UnloadScene can remove entries from _scenedataMap
            // without breaking the enumeration; the scenes go before base.Unload runs.
            foreach (string file in _scenedataMap.Keys.ToList())
                UnloadScene(file);
            base.Unload();
            Calls.Add("Unload");
        }

        /// <summary>
        /// These expose the protected scene calls, so a test can load a file into a chosen view or
        /// unload one by file name.
        /// </summary>
        public void LoadInto(string file, GUISceneview view) { LoadScene(file, view); }
        public void Unload(string file) { UnloadScene(file); }
    }

    /// <summary>
    /// A manager that shows its stack and whether transitions still run.
    /// </summary>
    public class TestManager : GamestateManager
    {
        public TestManager(Game game) : base(game) { }
        /// <summary>
        /// A snapshot as an array; by the assertions below, the bottom state comes first and the
        /// newest overlay last.
        /// </summary>
        public string[] Stack { get { return _activeGamestates.ToArray(); } }
        /// <summary>
        /// Dispose polls this to keep running frames until no transition is left.
        /// </summary>
        public bool Busy { get { return _activeTransitions.Count > 0; } }
    }

    /// <summary>
    /// Gives each test a fresh gamestate manager; at the end every state is unloaded through it and
    /// the game gets its own manager back.
    /// </summary>
    public abstract class GamestateTestBase : IDisposable
    {
        protected readonly GameFixture _fixture;
        protected TestManager _manager;
        /// <summary>
        /// The manager the game had before this test, put back in Dispose.
        /// </summary>
        private readonly GamestateManager _original;
        private readonly List<string> _files = new List<string>();

        protected GamestateTestBase(GameFixture fixture)
        {
            _fixture = fixture;
            // The swap happens on the game thread, between frames; _manager is assigned inside the
            // lambda, so it is set once Run returns.
            _original = fixture.Run(() =>
            {
                GamestateManager original = SwordFishGame.GamestateManager;
                SwordFishGame.GamestateManager = _manager = new TestManager(fixture.Game);
                return original;
            });
        }

        /// <summary>
        /// Writes a scene file with a scene graph, an 800 x 600 camera at (0, 0) and the given objects.
        /// </summary>
        protected string Scene(string objects = "")
        {
            // A new GUID in each name, with 32 hex digits and no dashes, keeps every scene file of
            // a run apart in the temp folder.
            string file = Path.Combine(Path.GetTempPath(), "t1-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<Scene><T2DSceneGraph name='G'/><T2DSceneCamera name='C'><Extent>800 600</Extent>"
                + "</T2DSceneCamera>" + objects + "</Scene>");
            _files.Add(file);
            return file;
        }

        protected RecordingState State(string name, bool withScene = true)
        {
            RecordingState state = new RecordingState { Scene = withScene ? Scene() : null };
            _fixture.Run(() => _manager.Register(name, state));
            return state;
        }

        protected bool OnCanvas(Gamestate state)
        {
            // True only while the state's root scene view sits directly in the GUICanvas instance;
            // it is read on the game thread.
            return _fixture.Run(() => state.RootSceneView != null && state.RootSceneView.Folder == GUICanvas.Instance);
        }

        public void Dispose()
        {
            try
            {
                _fixture.Run(() =>
                {
                    // A fresh manager is used per test, so registering this empty state again does
                    // not clash; clearing to it stops and unloads every state on the stack.
                    _manager.Register("t1-end", new RecordingState());
                    _manager.ClearAndLoad("t1-end", null);
                });
                // At most 120 frames, 2 s of game time; each Busy check also runs on the game
                // thread.
                for (int i = 0; i < 120 && _fixture.Run(() => _manager.Busy); i++)
                    _fixture.Frames(1);
            }
            finally
            {
                // The finally block restores the game's manager even if the clearing above times
                // out or throws.
                _fixture.Run(() =>
                {
                    SwordFishGame.GamestateManager = _original;
                    // The next test starts from the root folder with no current scene graph.
                    TorqueObjectDatabase.Instance.CurrentFolder = TorqueObjectDatabase.Instance.RootFolder;
                    TorqueObjectDatabase.Instance.CurrentSceneGraph = null;
                });
                foreach (string file in _files)
                    File.Delete(file);
            }
        }
    }

    [Collection("Game")]
    public class GamestateTests : GamestateTestBase
    {
        public GamestateTests(GameFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void LoadOverlayUnloadAndClearLeaveTheStackAndLifecycleCalls()
        {
            RecordingState a = State("A"), b = State("B"), c = State("C");
            _fixture.Run(() =>
            {
                // B comes on over A in 0.25 s, by the info registered for that pair.
                b.RegisterSupportedTransition("Slow", new TransOn_Instant_Data { Duration = 0.25f });
                _manager.RegisterTransitionInfo("B", "A", new TransitionInfo("Slow", new string[] { null }, new float[] { 0f, 0f }));
                _manager.Load("A", null);
            });
            // No transition info is registered for A, and one frame is enough to put it on the
            // stack.
            _fixture.Frames(1);
            Assert.Equal(new[] { "A" }, _manager.Stack);
            Assert.Equal(new[] { "OneTimeInit", "Load", "Initialize", "OnStarted" }, a.Calls);

            _fixture.Run(() => _manager.LoadAsOverlay("B", null));
            // Five frames are 1/12 s, short of B's 0.25 s, so B is not on the stack yet; 15 more
            // make 1/3 s in all, and B is on.
            _fixture.Frames(5);
            Assert.Equal(new[] { "A" }, _manager.Stack);
            _fixture.Frames(15);
            Assert.Equal(new[] { "A", "B" }, _manager.Stack);
            // While B is overlaid, A holds a BGTNone background transition; once B goes, it holds
            // none.
            Assert.IsType<BGTNone>(a.ActiveBackgroundTransition);
            Assert.Equal(new[] { "OneTimeInit", "Load", "Initialize", "OnStarted" }, b.Calls);

            _fixture.Run(() => _manager.UnloadTopmostOverlay(null));
            _fixture.Frames(1);
            Assert.Equal(new[] { "A" }, _manager.Stack);
            Assert.Null(a.ActiveBackgroundTransition);
            // Skip(4) passes B's four start calls; an overlay that is removed gets OnStopped then
            // Unload.
            Assert.Equal(new[] { "OnStopped", "Unload" }, b.Calls.Skip(4));
            // Neither B coming on nor B going off adds calls to A.
            Assert.Equal(4, a.Calls.Count);

            _fixture.Run(() => _manager.ClearAndLoad("C", null));
            _fixture.Frames(1);
            Assert.Equal(new[] { "C" }, _manager.Stack);
            Assert.Equal(new[] { "OnStopped", "Unload" }, a.Calls.Skip(4));
            Assert.Equal("OnStarted", c.Calls.Last());
        }

        [Fact]
        public void ActiveStatesTickWithTheFrameTimeUnlessPaused()
        {
            RecordingState a = State("A", false), b = State("B", false);
            _fixture.Run(() => _manager.Load("A", null));
            _fixture.Frames(1);
            _fixture.Run(() => _manager.LoadAsOverlay("B", null));
            _fixture.Frames(1);
            // Both states are active before the reset, so their load frames are not counted.
            _fixture.Run(() => a.TickedSeconds = b.TickedSeconds = 0);
            _fixture.Frames(60);
            // 60 frames at 1/60 s make 1 s for each active state, the overlay included.
            Assert.Equal(1f, a.TickedSeconds, 3);
            Assert.Equal(1f, b.TickedSeconds, 3);

            // A paused state stops ticking while the overlay goes on: six more frames add 0.1 s to
            // B only.
            _fixture.Run(() => a.Pause(true));
            _fixture.Frames(6);
            Assert.Equal(1f, a.TickedSeconds, 3);
            Assert.Equal(1.1f, b.TickedSeconds, 3);
        }

        [Fact]
        public void RequestsThatCannotApplyLeaveTheStack()
        {
            RecordingState a = State("A", false);
            _fixture.Run(() =>
            {
                _manager.Load("A", null);
                // The stack stays empty until A's transition ends.
                _manager.UnloadTopmostOverlay(null);
            });
            _fixture.Frames(1);
            _fixture.Run(() =>
            {
                // A is the only state, so there is no overlay to take off; requests with
                // unregistered names are dropped as well.
                _manager.UnloadTopmostOverlay(null);
                _manager.Load("unknown", null);
                _manager.LoadAsOverlay("unknown", null);
                _manager.ClearAndLoad("unknown", null);
            });
            // Two frames give any queued request time to apply; A getting no OnStopped shows that
            // none did.
            _fixture.Frames(2);
            Assert.Equal(new[] { "A" }, _manager.Stack);
            Assert.Equal("OnStarted", a.Calls.Last());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClearingSeveralStatesUsesTheInfoForAllOfThemOrElseForTheFirst(bool forAll)
        {
            State("A", false);
            State("B", false);
            RecordingState c = State("C", false);
            _fixture.Run(() =>
            {
                c.RegisterSupportedTransition("Slow", new TransOn_Instant_Data { Duration = 0.25f });
                TransitionInfo info = new TransitionInfo("Slow", new string[] { null }, new float[] { 0f, 0f, 0f });
                // With forAll the info covers C replacing A and B together; otherwise it covers C
                // over A, the first state of the stack, only.
                if (forAll)
                    _manager.RegisterTransitionInfo("C", new[] { "A", "B" }, info);
                else
                    _manager.RegisterTransitionInfo("C", "A", info);
                _manager.Load("A", null);
            });
            _fixture.Frames(1);
            _fixture.Run(() => _manager.LoadAsOverlay("B", null));
            _fixture.Frames(1);
            _fixture.Run(() => _manager.ClearAndLoad("C", null));
            // Both registrations give the same 0.25 s transition: A and B leave at once, and C
            // joins only once the transition ends, between 1/12 s and 1/3 s.
            _fixture.Frames(5);
            Assert.Empty(_manager.Stack);
            _fixture.Frames(15);
            Assert.Equal(new[] { "C" }, _manager.Stack);
        }
    }
}
