/*
 * Builds a temporary gamestate with its own GUI and scene file for GUI tests, and tests SFGUI
 * input routing, default key mappings, focus rules and layered GUIManager input. GuiState swaps a
 * fresh GamestateManager into the game's component order and loads itself. It then waits until it
 * is unpaused, and on Dispose it unloads itself and puts the game's manager back. Layers sets up a
 * GUIManager with one layer in a similar way. The tests press real keys through RealInput and read
 * state on the game thread through _fixture.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using SwordFish.GameState;
using SwordFish.GameUtil;
using SwordFish.GUI;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// A gamestate as a program writes one: its Load adds an SFGUI named "t2gui" and loads a scene
    /// file holding a camera (centre 20 10, 400 x 240 units, so window (x, y) is scene
    /// ((x - 400) / 2 + 20, (y - 240) / 2 + 10)) and the given objects. It runs under a gamestate
    /// manager of its own, put where the game's stood; Dispose unloads it and puts the game's back.
    /// </summary>
    internal class GuiState : Gamestate, IDisposable
    {
        private readonly GameFixture _fixture;
        /// <summary>
        /// A unique temporary file per instance, so no two states share a scene file; Dispose
        /// deletes it.
        /// </summary>
        private readonly string _scene = Path.Combine(Path.GetTempPath(), "t2-" + Guid.NewGuid() + ".xml");
        /// <summary>
        /// The game's own manager, kept so Dispose can restore it. It stays null if construction
        /// failed before the swap, and Dispose then skips the restore.
        /// </summary>
        private GamestateManager _gameManager;

        /// <summary>
        /// Set only in Load; while it is null, Dispose knows the state never loaded and skips
        /// unloading.
        /// </summary>
        public SFGUI GUI;

        public GuiState(GameFixture fixture, string objects)
        {
            _fixture = fixture;
            File.WriteAllText(_scene, "<Scene><T2DSceneGraph name=\"t2Graph\"/><T2DSceneCamera name=\"t2Camera\">"
                + "<Position>20 10</Position><Extent>400 240</Extent></T2DSceneCamera>" + objects + "</Scene>");
            try
            {
                // Puts the pointer at window (0, 0), which is scene (-180, -110) by the camera
                // mapping, before the state loads.
                RealInput.MoveTo(fixture, 0, 0);
                fixture.Run(() =>
                {
                    _gameManager = SwordFishGame.GamestateManager;
                    // The new manager takes the old one's place in the update order, so gamestates
                    // update when the game's would have.
                    Replace(fixture.Game, _gameManager, new GamestateManager(fixture.Game), m => SwordFishGame.GamestateManager = m);
                    SwordFishGame.GamestateManager.Register("t2", this);
                    SwordFishGame.GamestateManager.ClearAndLoad("t2", null);
                    SwordFishGame.Mouse.CameraInfoInvalid = true;
                });
                // Polls for up to 10 frames until the loaded state is unpaused and fails with a
                // message otherwise; one more frame then passes after it starts.
                for (int i = 0; fixture.Run(() => IsPaused); i++)
                {
                    Assert.True(i < 10, "The gamestate did not start");
                    fixture.Frames(1);
                }
                fixture.Frames(1);
            }
            catch
            {
                // Dispose undoes whatever part of the setup ran before the failure, and the
                // original exception is rethrown.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// A static sprite with a GUIComponent of "t2gui" (its properties given as XML) and the
        /// given components.
        /// </summary>
        public static string Sprite(string name, string gui, string components = "", string sprite = "")
        {
            // sprite goes before Components, so callers can add sprite properties such as Size.
            return "<T2DStaticSprite name=\"" + name + "\">" + sprite + "<Components><GUIComponent><GUIName>t2gui</GUIName>"
                + gui + "</GUIComponent>" + components + "</Components></T2DStaticSprite>";
        }

        /// <summary>
        /// Sets the same component in place of the old one in the game's update order.
        /// </summary>
        public static void Replace<T>(Game game, T old, T now, Action<T> set) where T : GameComponent
        {
            // The index is read before set runs, because set can change which object is listed.
            int index = game.Components.IndexOf(old);
            set(now);
            // Removing now first keeps it listed once, whether or not set already added it;
            // removing an absent item only returns false.
            game.Components.Remove(now);
            game.Components.Insert(index, now);
        }

        public T2DSceneObject this[string name]
        {
            // Looks the name up in the global object database, which returns null once the object
            // is gone.
            get { return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(name); }
        }

        public GUIComponent Gc(string name)
        {
            return this[name].Components.FindComponent<GUIComponent>();
        }

        /// <summary>
        /// Every primary action of the object logs its Param and returns consume.
        /// </summary>
        public void OnAction(string name, List<string> log, bool consume = true)
        {
            List<TorqueInterfaceWrap<IPrimaryAction>> actions = new List<TorqueInterfaceWrap<IPrimaryAction>>();
            // Gathers every component interface registered as "PrimaryAction" on the object, so
            // each kind of action is redirected.
            this[name].Components.GetInterfaceList("PrimaryAction", string.Empty, actions);
            foreach (TorqueInterfaceWrap<IPrimaryAction> action in actions)
                action.Wrap.SetActionDelegate((gc, param) => { log.Add(param); return consume; });
        }

        public override void Load(GamestateParams param)
        {
            base.Load(param);
            GUI = new SFGUI("t2gui");
            // The GUI named t2gui is added before the scene whose GUIComponents name it is loaded.
            AddComponent(GUI);
            LoadScene(_scene);
        }

        public override void Unload()
        {
            // Unloading reverses Load: the scene goes before the base gamestate.
            UnloadScene(_scene);
            base.Unload();
        }

        public void Dispose()
        {
            _fixture.Run(() =>
            {
                if (GUI != null)
                {
                    // OnStopped runs before Unload, the order the state takes when it stops.
                    OnStopped();
                    Unload();
                }
                if (_gameManager != null)
                    Replace(_fixture.Game, SwordFishGame.GamestateManager, _gameManager, m => SwordFishGame.GamestateManager = m);
                SwordFishGame.Mouse.CameraInfoInvalid = true;
                // These statics outlive the gamestate, so they are reset here before the next
                // test.
                CameraAndScreenDimensions.Camera = null;
            });
            // The file is deleted only after the scene has been unloaded on the game thread.
            File.Delete(_scene);
        }
    }

    [Collection("Game")]
    public class GUITests
    {
        /// <summary>
        /// A sprite whose primary action, on the Action button, logs its name.
        /// </summary>
        private static string OnEnter(string name, string gui)
        {
            return GuiState.Sprite(name, gui, "<GUISingleButtonAction><Button>Action</Button><Param>" + name + "</Param></GUISingleButtonAction>");
        }

        private readonly GameFixture _fixture;

        public GUITests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void FocusedComponentTakesMappedKeyBeforeAlwaysActiveOne()
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture,
                OnEnter("t2Ok", "<IsDefaultFocus>1</IsDefaultFocus>")
                + OnEnter("t2Any", "<AlwaysActive>1</AlwaysActive>")))
            {
                _fixture.Run(() =>
                {
                    state.OnAction("t2Ok", log);
                    state.OnAction("t2Any", log);
                });
                // Enter maps to Action; the focused t2Ok consumes it, so the always-active t2Any
                // never logs.
                RealInput.Press(_fixture, 1, Keys.Enter);
            }
            Assert.Equal(new[] { "t2Ok" }, log);
        }

        [Fact]
        public void InputTheFocusedComponentLeavesGoesToTheFirstAlwaysActiveTaker()
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture,
                OnEnter("t2Ok", "<IsDefaultFocus>1</IsDefaultFocus>")
                + OnEnter("t2Any1", "<AlwaysActive>1</AlwaysActive>")
                + OnEnter("t2Any2", "<AlwaysActive>1</AlwaysActive>")))
            {
                _fixture.Run(() =>
                {
                    // t2Ok logs but does not consume, so Enter passes on to the always-active
                    // components in order; t2Any1 consumes it, and t2Any2 never sees it.
                    state.OnAction("t2Ok", log, false);
                    state.OnAction("t2Any1", log);
                    state.OnAction("t2Any2", log);
                });
                RealInput.Press(_fixture, 1, Keys.Enter);
            }
            Assert.Equal(new[] { "t2Ok", "t2Any1" }, log);
        }

        /// <summary>
        /// Each row lists, in enum order, every logical button one key sets; Enter, for example,
        /// sets Action, Okay and Continue together.
        /// </summary>
        [Theory]
        [InlineData(Keys.Up, "Up")]
        [InlineData(Keys.Down, "Down")]
        [InlineData(Keys.Left, "Left")]
        [InlineData(Keys.Right, "Right")]
        [InlineData(Keys.Enter, "Action Okay Continue")]
        [InlineData(Keys.Escape, "BackToPreviousScreen Cancel BackButton")]
        [InlineData(Keys.Space, "StartButton")]
        [InlineData(Keys.NumPad1, "A")]
        [InlineData(Keys.NumPad3, "B")]
        [InlineData(Keys.NumPad7, "X")]
        [InlineData(Keys.NumPad9, "Y")]
        public void DefaultMappingsTurnKeysIntoLogicalButtons(Keys key, string buttons)
        {
            // This SFGUI belongs to no gamestate, so the finally block disposes it itself.
            SFGUI gui = _fixture.Run(() => new SFGUI("t2map"));
            try
            {
                string pressed = RealInput.Holding(_fixture, key, () => _fixture.Run(() =>
                {
                    // Ticking while the key is held updates the GUI's input before the literal
                    // button states are read.
                    gui.Input.Tick(0.1f);
                    return string.Join(" ", Enum.GetValues<SFGUI.EnumLogicalButton>().Where(b => gui.Input.IsPressedLiteral((int)b)));
                }));
                Assert.Equal(buttons, pressed);
            }
            finally
            {
                _fixture.Run(() => gui.Dispose());
            }
        }

        [Fact]
        public void FocusChangesOnceAFrame()
        {
            using (GuiState state = new GuiState(_fixture,
                GuiState.Sprite("t2A", "<IsDefaultFocus>1</IsDefaultFocus>") + GuiState.Sprite("t2B", "") + GuiState.Sprite("t2C", "")))
            {
                string focused = _fixture.Run(() =>
                {
                    // Both calls come in the same frame, so the second one is ignored and t2B
                    // keeps focus.
                    state.GUI.SetFocus(state["t2B"]);
                    state.GUI.SetFocus(state["t2C"]);
                    return state.GUI.FocusedComponent.SceneObject.Name;
                });
                _fixture.Frames(1);
                focused += _fixture.Run(() =>
                {
                    // After a frame has passed, moving focus to t2C works, which gives "t2Bt2C".
                    state.GUI.SetFocus(state["t2C"]);
                    return state.GUI.FocusedComponent.SceneObject.Name;
                });
                Assert.Equal("t2Bt2C", focused);
            }
        }

        [Fact]
        public void NonFocusableOrDisabledTargetIsRefusedFocusWhileNullStillClearsIt()
        {
            using (GuiState state = new GuiState(_fixture,
                GuiState.Sprite("t2A", "<IsDefaultFocus>1</IsDefaultFocus>", "<GUI4WayNav><South>t2B</South></GUI4WayNav>")
                + GuiState.Sprite("t2B", "<Focusable>0</Focusable>") + GuiState.Sprite("t2C", "<Enabled>0</Enabled>")))
            {
                // Down targets t2B, which cannot take focus, so focus stays on t2A.
                RealInput.Press(_fixture, 1, Keys.Down);
                _fixture.Frames(1);
                string focused = _fixture.Run(() =>
                {
                    // The disabled t2C is refused as well, and t2A is still focused.
                    state.GUI.SetFocus(state["t2C"]);
                    return state.GUI.FocusedComponent.SceneObject.Name;
                });
                _fixture.Frames(1);
                Assert.Equal("t2A", focused);
                Assert.Null(_fixture.Run(() =>
                {
                    // A null target is not refused: it clears focus.
                    state.GUI.SetFocus((GUIComponent)null);
                    return state.GUI.FocusedComponent;
                }));
            }
        }

        [Fact]
        public void DeletedFocusedComponentLosesFocusAndInput()
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture,
                OnEnter("t2Ok", "<IsDefaultFocus>1</IsDefaultFocus>")))
            {
                _fixture.Run(() =>
                {
                    state.OnAction("t2Ok", log);
                    // The focused object is deleted before Enter is pressed, so it neither logs
                    // nor keeps focus.
                    state["t2Ok"].MarkForDelete = true;
                });
                RealInput.Press(_fixture, 1, Keys.Enter);
                Assert.Null(_fixture.Run(() => state.GUI.FocusedComponent));
            }
            Assert.Empty(log);
        }

        [Fact]
        public void ActivationGivesDefaultFocusOnlyWhenNothingHoldsFocus()
        {
            using (GuiState state = new GuiState(_fixture,
                GuiState.Sprite("t2A", "<IsDefaultFocus>1</IsDefaultFocus>") + GuiState.Sprite("t2B", "")))
            {
                // Pauses the state, runs the action, resumes it and reports which object is
                // focused afterwards.
                Func<Action, string> pauseAndResume = act => _fixture.Run(() =>
                {
                    state.Pause(true);
                    act();
                    state.Pause(false);
                    return state.GUI.FocusedComponent.SceneObject.Name;
                });
                _fixture.Run(() => state.GUI.SetFocus(state["t2B"]));
                _fixture.Frames(1);
                // t2B still holds focus, so resuming keeps it.
                string kept = pauseAndResume(() => { });
                // A frame passes, because focus changes only once a frame.
                _fixture.Frames(1);
                // With focus unset while paused, resuming gives it to the default t2A.
                string given = pauseAndResume(() => state.GUI.UnsetFocus(state["t2B"]));
                Assert.Equal("t2B t2A", kept + " " + given);
            }
        }

        /// <summary>
        /// A GUIManager in the game with one layer, "t2low", whose focused object runs a dual action
        /// on the Action button.
        /// </summary>
        private sealed class Layers : IDisposable
        {
            private readonly GameFixture _fixture;
            public readonly List<string> Log = new List<string>();
            public GUIManager Manager;
            public T2DSceneObject Low;

            public Layers(GameFixture fixture)
            {
                _fixture = fixture;
                RealInput.MoveTo(fixture, 0, 0);
                fixture.Run(() =>
                {
                    Manager = new GUIManager(fixture.Game);
                    fixture.Game.Components.Add(Manager);
                    // The layer is pushed before Low is created, and activated only after Low is
                    // registered and focused.
                    Manager.PushGUIs(new[] { "t2low" });
                    Low = new T2DSceneObject();
                    Low.Components.AddComponent(new GUIComponent { GUIName = "t2low" });
                    Low.Components.AddComponent(new GUIDualAction
                    {
                        Button1 = SFGUI.EnumLogicalButton.Action,
                        Action1 = (gc, param) => { Log.Add("low"); return true; },
                    });
                    TorqueObjectDatabase.Instance.Register(Low);
                    Manager.SetFocus(Low);
                    Manager.ActivateGUIs();
                });
                // One frame lets the GUIManager take the layer in before any test input.
                fixture.Frames(1);
            }

            public void Dispose()
            {
                _fixture.Run(() =>
                {
                    Low.MarkForDelete = true;
                    foreach (string name in new[] { "t2low", "t2top" })
                    {
                        // Repeats until GetGUI finds none under the name, so every GUI registered
                        // under it is deactivated and disposed, including "t2top" from the layer
                        // test.
                        for (SFGUI gui = SFGUI.GetGUI(name); gui != null; gui = SFGUI.GetGUI(name))
                        {
                            gui.Deactivate();
                            gui.Dispose();
                        }
                    }
                    // The manager leaves the game's components last, after its GUIs are gone.
                    _fixture.Game.Components.Remove(Manager);
                });
            }
        }

        [Fact]
        public void LayerPushedOnTopTakesInputFromTheOneBelowUntilPopped()
        {
            using (Layers layers = new Layers(_fixture))
            {
                bool lowSeen = _fixture.Run(() =>
                {
                    layers.Manager.PushGUIs(new[] { "t2top" });
                    layers.Manager.ActivateGUIs();
                    // Once "t2top" is pushed and activated, the manager no longer finds "t2low",
                    // and Enter reaches nothing below.
                    return layers.Manager.GetGUI("t2low") != null;
                });
                RealInput.Press(_fixture, 1, Keys.Enter);
                int whileCovered = layers.Log.Count;

                _fixture.Run(() =>
                {
                    // Popping and reactivating brings "t2low" back, and the next Enter logs "low"
                    // once.
                    layers.Manager.PopGUIs();
                    layers.Manager.ActivateGUIs();
                });
                RealInput.Press(_fixture, 1, Keys.Enter);

                Assert.False(lowSeen);
                Assert.Equal(0, whileCovered);
                Assert.Equal(new[] { "low" }, layers.Log);
            }
        }

        [Fact]
        public void GUIManagerTicksItsGUIsWithTheFrameTime()
        {
            using (Layers layers = new Layers(_fixture))
            {
                // Held for 31 frames, the key repeats once the delay, just under 30 frames, is over.
                _fixture.Run(() => layers.Manager.SetGUIDelayTimeOut(0.49f, "t2low"));
                RealInput.Press(_fixture, 31, Keys.Enter);
                // The first log comes from the press, the second from the repeat.
                Assert.Equal(new[] { "low", "low" }, layers.Log);
            }
        }

        [Fact]
        public void GUIManagerClearsFocusForNoObject()
        {
            using (Layers layers = new Layers(_fixture))
            {
                GUIComponent focused = _fixture.Run(() =>
                {
                    // A null object clears the layer's focused component.
                    layers.Manager.SetFocus((T2DSceneObject)null);
                    return layers.Manager.GetGUI("t2low").FocusedComponent;
                });
                Assert.Null(focused);
            }
        }
    }
}
