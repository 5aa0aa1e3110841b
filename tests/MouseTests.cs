/*
 * Drives the game's mouse with real window input and checks, after frames have run, what reaches
 * scene objects and GUI focus. Record is the shared harness for the raw-event, routing and capture
 * tests. It hooks Recorder squares onto SwordFishGame.Mouse through a caller-supplied hook, runs
 * the steps, then unhooks them and returns one joined log. The other tests build GUI scenes with
 * GuiState and read focus, positions or CurrentPos back inside _fixture.Run. Every window position
 * used maps through the same camera, two window pixels to one scene unit, so (502, 290) lands on
 * scene (71, 35).
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// The pointer goes to window positions; through the camera of GuiState's scene, window (500, 290)
    /// is scene (70, 35).
    /// </summary>
    [Collection("Game")]
    public class MouseTests
    {
        private readonly GameFixture _fixture;

        public MouseTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// A 10 x 10 button placed at scene (70, 35), the point that MoveTo(500, 290) reaches.
        /// </summary>
        private const string Button70x35 = "<Position>70 35</Position><Size>10 10</Size>";

        /// <summary>
        /// A square that logs what the mouse sends it, and the mouse's raw events.
        /// </summary>
        private class Recorder : IMouseable
        {
            public string Name;
            public Vector2 Centre;
            /// <summary>
            /// Half the side of the square. HitTest compares with a strict less-than, so with
            /// Centre (70, 35) and Half 5 the point x = 75 misses and x = 74.9 hits.
            /// </summary>
            public float Half = 5;
            /// <summary>
            /// Record sets this to one list shared by every recorder, so entries from several
            /// recorders keep the order they arrived in.
            /// </summary>
            public List<string> Log;

            public bool HitTest(Vector2 pos)
            {
                return Math.Abs(pos.X - Centre.X) < Half && Math.Abs(pos.Y - Centre.Y) < Half;
            }

            public void OnMouseEnter() { Log.Add(Name + " enter"); }
            public void OnMouseLeave() { Log.Add(Name + " leave"); }
            public void OnMouseMove(Vector2 pos) { Log.Add(Name + " move " + pos.X + " " + pos.Y); }
            public void OnMouseButtonPressed(Mouse.EnumMouseButton button) { Log.Add(Name + " press " + button); }
            public void OnMouseButtonReleased(Mouse.EnumMouseButton button) { Log.Add(Name + " release " + button); }
            public void OnMouseButtonClicked(Mouse.EnumMouseButton button) { Log.Add(Name + " click " + button); }
            public void OnMouseScrollWheel(int scrollDistance) { Log.Add(Name + " scroll " + scrollDistance); }
            /// <summary>
            /// Handlers for the mouse's raw events; they write to the same log as the IMouseable
            /// calls so both kinds of test compare plain strings.
            /// </summary>
            public void Moved(object sender, MouseMoveArgs e) { OnMouseMove(e.Position); }
            public void Button(object sender, MouseButtonArgs e) { Log.Add(Name + " " + e.Button + " " + e.IsPressed); }
            public void Scrolled(object sender, MouseScrollWheelArgs e) { OnMouseScrollWheel(e.ScrollDistance); }
        }

        /// <summary>
        /// Hooks the recorders to the game's mouse (hook(mouse, recorder, true)), runs the steps, each
        /// followed by a frame, unhooks them and gives the log.
        /// </summary>
        private string Record(Action<Mouse, Recorder, bool> hook, Recorder[] recorders, params Action[] steps)
        {
            // One list for all recorders, joined at the end with ", " to match the expected
            // strings.
            List<string> log = new List<string>();
            // The empty GuiState supplies the scene and camera that map window pixels to scene
            // positions, and it is disposed only after the recorders are unhooked.
            using (new GuiState(_fixture, ""))
            {
                _fixture.Run(() => Array.ForEach(recorders, r =>
                {
                    r.Log = log;
                    hook(SwordFishGame.Mouse, r, true);
                }));
                // The finally unhooks even when a step or frame throws; otherwise the recorders
                // would stay on the shared game mouse and log during later tests.
                try
                {
                    foreach (Action step in steps)
                    {
                        step();
                        _fixture.Frames(1);
                    }
                }
                finally
                {
                    _fixture.Run(() =>
                    {
                        Array.ForEach(recorders, r => hook(SwordFishGame.Mouse, r, false));
                        // The capture test turns left-button capture on, so it is switched off
                        // here for every test that uses Record.
                        SwordFishGame.Mouse.SetButtonCapturesInput(Mouse.EnumMouseButton.Left, false);
                    });
                }
            }
            return string.Join(", ", log);
        }

        /// <summary>
        /// Adapts Register and Unregister to Record's hook signature, choosing between them by the
        /// flag.
        /// </summary>
        private static void Register(Mouse mouse, Recorder recorder, bool on)
        {
            if (on)
                mouse.Register(recorder);
            else
                mouse.Unregister(recorder);
        }

        [Fact]
        public void PointerOverButtonTakesFocusAndClickRunsItsAction()
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture, GuiState.Sprite("t2A", "<IsDefaultFocus>1</IsDefaultFocus>")
                + GuiState.Sprite("t2B", "", "<GUIClickableAction><Param>b</Param></GUIClickableAction>", Button70x35)))
            {
                // Hooks t2B's click action to the log; the expected "b" is the Param of t2B's
                // GUIClickableAction.
                _fixture.Run(() => state.OnAction("t2B", log));
                RealInput.MoveTo(_fixture, 500, 290);
                _fixture.Frames(1);
                Assert.Same(_fixture.Run(() => state.Gc("t2B")), _fixture.Run(() => state.GUI.FocusedComponent));

                // A press and a release on separate frames, with the pointer still on t2B, make
                // the click that runs the action.
                RealInput.LeftButton(_fixture, true);
                _fixture.Frames(1);
                RealInput.LeftButton(_fixture, false);
                _fixture.Frames(1);
            }
            // Checked after the GuiState is disposed, so the log must hold exactly one entry from
            // the single click.
            Assert.Equal(new[] { "b" }, log);
        }

        [Fact]
        public void RawEventsGiveScenePositionButtonAndWheel()
        {
            // The hook removes all three handlers before adding them, so hooking a recorder twice
            // does not double its entries, and unhooking only removes them.
            string log = Record((mouse, r, on) =>
                {
                    mouse.OnMouseMoved -= r.Moved;
                    mouse.OnMouseButton -= r.Button;
                    mouse.OnMouseWheelScrolled -= r.Scrolled;
                    if (on)
                    {
                        mouse.OnMouseMoved += r.Moved;
                        mouse.OnMouseButton += r.Button;
                        mouse.OnMouseWheelScrolled += r.Scrolled;
                    }
                }, new[] { new Recorder { Name = "raw" } },
                () => RealInput.MoveTo(_fixture, 500, 290),
                () => RealInput.LeftButton(_fixture, true),
                () => RealInput.LeftButton(_fixture, false),
                () => RealInput.ScrollUp(_fixture));
            // Window (500, 290) arrives as scene (70, 35). One ScrollUp arrives as a distance of
            // 120.
            Assert.Equal("raw move 70 35, raw Left True, raw Left False, raw scroll 120", log);
        }

        [Fact]
        public void EventsGoToTheFirstRegisteredComponentUnderThePointer()
        {
            // Both squares are centred on (70, 35), but small is registered first and wins
            // wherever the two overlap. At scene x 71 the pointer is inside both, so small gets
            // the move and the button and wheel events. Window 520 is scene x 80: this is 10 from
            // the centre, outside small's 5 but inside big's 20, so small leaves and big enters.
            // Window 600 is x 120, outside both, so big leaves. The first move only produces an
            // enter, not a move entry.
            string log = Record(Register, new[]
                {
                    new Recorder { Name = "small", Centre = new Vector2(70, 35) },
                    new Recorder { Name = "big", Centre = new Vector2(70, 35), Half = 20 },
                },
                () => RealInput.MoveTo(_fixture, 500, 290),
                () => RealInput.MoveTo(_fixture, 502, 290),
                () => RealInput.LeftButton(_fixture, true),
                () => RealInput.LeftButton(_fixture, false),
                () => RealInput.ScrollUp(_fixture),
                () => RealInput.MoveTo(_fixture, 520, 290),
                () => RealInput.MoveTo(_fixture, 600, 290));
            Assert.Equal("small enter, small move 71 35, small press Left, small release Left, small click Left, "
                + "small scroll 120, small leave, big enter, big leave", log);
        }

        [Theory]
        [InlineData(true, "r enter, r press Left, r move 90 35, r release Left, r click Left, r leave")]
        [InlineData(false, "r enter, r press Left, r leave")]
        public void CapturingButtonKeepsThePressedComponentUntilRelease(bool capture, string expected)
        {
            // Window 540 is scene x 90, 20 from the centre and outside Half 5. With capture on, r
            // keeps the move, release and click while the button is down and only leaves
            // afterwards. Without capture, r leaves as soon as the pointer goes and sees no
            // release or click. The empty last step just gives one more frame after the release.
            string log = Record(Register, new[] { new Recorder { Name = "r", Centre = new Vector2(70, 35) } },
                () =>
                {
                    // Capture is set before the pointer first arrives, so it is in force for the
                    // press.
                    _fixture.Run(() => SwordFishGame.Mouse.SetButtonCapturesInput(Mouse.EnumMouseButton.Left, capture));
                    RealInput.MoveTo(_fixture, 500, 290);
                },
                () => RealInput.LeftButton(_fixture, true),
                () => RealInput.MoveTo(_fixture, 540, 290),
                () => RealInput.LeftButton(_fixture, false),
                () => { });
            Assert.Equal(expected, log);
        }

        [Fact]
        public void CursorObjectFollowsThePointerOffsetByItsHotspot()
        {
            // The game's mouse is kept here and swapped for a new Mouse; the finally swaps the
            // original back so later tests get it again.
            Mouse gameMouse = _fixture.Run(() => SwordFishGame.Mouse);
            _fixture.Run(() => GuiState.Replace(_fixture.Game, gameMouse, new Mouse(_fixture.Game), m => SwordFishGame.Mouse = m));
            try
            {
                using (GuiState state = new GuiState(_fixture, "<T2DSceneObject name=\"t2Cursor\"><Size>20 10</Size>"
                    + "<Components><MouseCursor><HotspotOffset>1 1</HotspotOffset></MouseCursor></Components></T2DSceneObject>"))
                {
                    RealInput.MoveTo(_fixture, 500, 290);
                    _fixture.Frames(1);
                    // The expected (60, 30) is the pointer's scene position (70, 35) less (10, 5),
                    // which is half the cursor's 20 x 10 size.
                    Assert.Equal(new Vector2(60, 30), _fixture.Run(() => state["t2Cursor"].Position));
                }
            }
            finally
            {
                _fixture.Run(() => GuiState.Replace(_fixture.Game, SwordFishGame.Mouse, gameMouse, m => SwordFishGame.Mouse = m));
            }
        }

        [Fact]
        public void PointerThatHasNotMovedLeavesKeyboardFocusAlone()
        {
            using (GuiState state = new GuiState(_fixture,
                GuiState.Sprite("t2A", "<IsDefaultFocus>1</IsDefaultFocus>") + GuiState.Sprite("t2B", "", "", Button70x35)))
            {
                // Reads the focused component's name inside _fixture.Run each time it is called.
                Func<string> focused = () => _fixture.Run(() => state.GUI.FocusedComponent.SceneObject.Name);
                RealInput.MoveTo(_fixture, 500, 290);
                _fixture.Frames(2);
                string seen = focused();
                // Focus is moved by code while the pointer stays over t2B. The three frames show
                // that a pointer that has not moved does not take focus back, while the later
                // 2-pixel move does.
                _fixture.Run(() => state.GUI.SetFocus(state["t2A"]));
                _fixture.Frames(3);
                seen += " " + focused();
                RealInput.MoveTo(_fixture, 502, 290);
                _fixture.Frames(1);
                Assert.Equal("t2B t2A t2B", seen + " " + focused());
            }
        }

        [Fact]
        public void AResetToAnotherResolutionMapsThePointerByTheNewSize()
        {
            // The cast assumes the registered IGraphicsDeviceManager is a GraphicsDeviceManager.
            // The finally restores 800 x 480, the size the other tests' positions assume.
            GraphicsDeviceManager graphics = (GraphicsDeviceManager)_fixture.Game.Services.GetService(typeof(IGraphicsDeviceManager));
            Action<int, int> resize = (width, height) => _fixture.Run(() =>
            {
                graphics.PreferredBackBufferWidth = width;
                graphics.PreferredBackBufferHeight = height;
                graphics.ApplyChanges();
            });
            using (new GuiState(_fixture, ""))
            {
                // CurrentPos is read straight after the move, with no frame in between. At 800 x
                // 480, (300, 170) gives (-30, -25). At 400 x 240 the same pixel gives (120, 60).
                // Both sizes put the window centre at scene (20, 10), and only the scale changes,
                // from 0.5 to 1.
                RealInput.MoveTo(_fixture, 300, 170);
                Assert.Equal(new Vector2(-30, -25), _fixture.Run(() => SwordFishGame.Mouse.CurrentPos));
                try
                {
                    // Half the size each way: the camera's 400x240 now spans 400x240 pixels.
                    resize(400, 240);
                    RealInput.MoveTo(_fixture, 300, 170);
                    Assert.Equal(new Vector2(120, 60), _fixture.Run(() => SwordFishGame.Mouse.CurrentPos));
                }
                finally
                {
                    resize(800, 480);
                }
            }
        }

        [Theory]
        [InlineData("<Enabled>0</Enabled>")]
        [InlineData("<Mousable>0</Mousable>")]
        public void DisabledOrUnmousableComponentIsNotHovered(string gui)
        {
            // Either setting keeps t2B from being hovered, so the pointer over it leaves focus on
            // the default t2A.
            using (GuiState state = new GuiState(_fixture,
                GuiState.Sprite("t2A", "<IsDefaultFocus>1</IsDefaultFocus>") + GuiState.Sprite("t2B", gui, "", Button70x35)))
            {
                RealInput.MoveTo(_fixture, 500, 290);
                _fixture.Frames(2);
                Assert.Equal("t2A", _fixture.Run(() => state.GUI.FocusedComponent.SceneObject.Name));
            }
        }
    }
}
