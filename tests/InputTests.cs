/*
 * Checks the Input class's button mapping with real keyboard and mouse events. RealInput types
 * keys and mouse buttons into the game window with xdotool and moves the pointer through MonoGame.
 * It then polls on the game thread until MonoGame's own Keyboard or Mouse state shows the change,
 * so the next Tick of an Input reads it. Each test maps its sources to button B on the game
 * thread, ticks the Input with chosen dt values rather than the frame time, and records B's press
 * edge, release edge and delayed repeat as a string of letters.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SwordFish.GUI;
using Xunit;
using XMouse = Microsoft.Xna.Framework.Input.Mouse;

namespace SwordFish.Tests
{
    /// <summary>
    /// Real keys and mouse buttons: xdotool types into the game window under Xvfb, and the pointer is
    /// moved with MonoGame's Mouse.SetPosition. Each call waits until the game sees the new state.
    /// </summary>
    internal static class RealInput
    {
        /// <summary>
        /// The game window's id, found once by this process's id and focused; every later key call
        /// reuses it.
        /// </summary>
        private static string _window;

        /// <summary>
        /// Runs xdotool with the given arguments, waits for it to exit and returns its standard
        /// output, trimmed.
        /// </summary>
        private static string Xdo(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        private static void WaitFor(GameFixture fixture, Func<bool> seen)
        {
            // Up to 1000 polls with 2 ms sleeps between them, each one run on the game thread,
            // before giving up.
            for (int i = 0; !fixture.Run(seen); i++)
            {
                if (i == 1000)
                    throw new TimeoutException("The game did not see the input");
                Thread.Sleep(2);
            }
        }

        public static void Key(GameFixture fixture, Keys key, bool down)
        {
            if (_window == null)
            {
                // The --sync flag makes xdotool wait until a window of this process exists.
                _window = Xdo("search --sync --pid " + Environment.ProcessId);
                Xdo("windowfocus --sync " + _window);
            }
            // Key names for xdotool: Enter is Return, Space is space, and NumPad7 gives 7 - 0 = 7,
            // so KP_7; any other key uses its enum name, such as Up.
            string name = key == Keys.Enter ? "Return" : key == Keys.Space ? "space"
                : key >= Keys.NumPad0 && key <= Keys.NumPad9 ? "KP_" + (key - Keys.NumPad0) : key.ToString();
            Xdo((down ? "keydown " : "keyup ") + name);
            WaitFor(fixture, () => Keyboard.GetState().IsKeyDown(key) == down);
        }

        /// <summary>
        /// Holds the keys for the given number of frames, then lets one frame run with them up.
        /// </summary>
        public static void Press(GameFixture fixture, int frames, params Keys[] keys)
        {
            // The keys are released in finally, so a failing Frames call does not leave them held
            // for later tests; one more frame then runs with them up.
            try
            {
                foreach (Keys key in keys)
                    Key(fixture, key, true);
                fixture.Frames(frames);
            }
            finally
            {
                foreach (Keys key in keys)
                    Key(fixture, key, false);
            }
            fixture.Frames(1);
        }

        /// <summary>
        /// Holds the key while the code runs.
        /// </summary>
        public static T Holding<T>(GameFixture fixture, Keys key, Func<T> code)
        {
            Key(fixture, key, true);
            try
            {
                return code();
            }
            finally
            {
                Key(fixture, key, false);
            }
        }

        public static void MoveTo(GameFixture fixture, int x, int y)
        {
            // The pointer is set on the game thread, then the code waits until MonoGame reports
            // exactly that point.
            fixture.Run(() => XMouse.SetPosition(x, y));
            WaitFor(fixture, () => XMouse.GetState().Position == new Point(x, y));
        }

        public static void LeftButton(GameFixture fixture, bool down)
        {
            // Button 1 is the left mouse button in xdotool.
            Xdo((down ? "mousedown" : "mouseup") + " 1");
            WaitFor(fixture, () => (XMouse.GetState().LeftButton == ButtonState.Pressed) == down);
        }

        public static void ScrollUp(GameFixture fixture)
        {
            int before = fixture.Run(() => XMouse.GetState().ScrollWheelValue);
            // Button 4 is scroll-up; the code waits until the wheel value differs from the one
            // read before the click.
            Xdo("click 4");
            WaitFor(fixture, () => XMouse.GetState().ScrollWheelValue != before);
        }
    }

    [Collection("Game")]
    public class InputTests
    {
        /// <summary>
        /// The one button id that every test maps and reads.
        /// </summary>
        private const int B = 20;
        private readonly GameFixture _fixture;

        public InputTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        private Input Mapped(Action<Input> map)
        {
            return _fixture.Run(() =>
            {
                Input input = new Input();
                map(input);
                // Initialize is called after all the mappings are added.
                input.Initialize();
                return input;
            });
        }

        /// <summary>
        /// Ticks the input and tells what button B reports: p = press edge, r = release edge,
        /// d = pressed with delay and repeat (consumed).
        /// </summary>
        private string Step(Input input, float dt)
        {
            return _fixture.Run(() =>
            {
                input.Tick(dt);
                // Passing true to IsPressedWithDelayRepeat consumes the report, so the delay or
                // repeat timing starts over from that call.
                return (input.WasPressed(B) ? "p" : "") + (input.WasReleased(B) ? "r" : "")
                    + (input.IsPressedWithDelayRepeat(B, true) ? "d" : "");
            });
        }

        /// <summary>
        /// Steps with each dt, the key held, and joins what they tell.
        /// </summary>
        private string Held(Input input, Keys key, params float[] dts)
        {
            return RealInput.Holding(_fixture, key, () => string.Join(",", dts.Select(dt => Step(input, dt))));
        }

        [Fact]
        public void HeldKeyGivesPressEdgeThenRepeatsAfterDelay()
        {
            Input input = Mapped(i => i.MapKeyboardKeyAsButton(B, Keys.Up));
            // The first tick gives the edge and a report; 0.25 + 0.25 = 0.5 s then meets the
            // delay, and 0.0625 + 0.0625 = 0.125 s passes the 0.12 s repeat; the lone step with
            // the key up gives r.
            string steps = Held(input, Keys.Up, 0.25f, 0.25f, 0.25f, 0.0625f, 0.0625f) + ",";
            steps += Step(input, 0.25f) + ",";
            steps += Held(input, Keys.Up, 0.25f);

            // Delay 0.5 s, then every 0.12 s; a release starts over.
            Assert.Equal("pd,,d,,d,r,pd", steps);
        }

        [Fact]
        public void DelayCountsFromTheConsumingCall()
        {
            Input input = Mapped(i => i.MapKeyboardKeyAsButton(B, Keys.Up));
            string seen = RealInput.Holding(_fixture, Keys.Up, () => _fixture.Run(() =>
            {
                string s = "";
                for (int i = 0; i < 4; i++)
                {
                    input.Tick(0.25f);
                    // Passing false does not consume, so each tick reports the button; only the
                    // consuming call starts the delay, and one tick of 0.25 s after it is still
                    // short of 0.5 s.
                    s += input.IsPressedWithDelayRepeat(B, false) ? "q" : "-";
                }
                s += input.IsPressedWithDelayRepeat(B, true) ? "d" : "-";
                input.Tick(0.25f);
                return s + (input.IsPressedWithDelayRepeat(B, true) ? "d" : "-");
            }));
            Assert.Equal("qqqqd-", seen);
        }

        [Fact]
        public void TimeoutsSetOnTheInputReachButtonsAlreadyMapped()
        {
            Input input = Mapped(i => i.MapKeyboardKeyAsButton(B, Keys.Up));
            _fixture.Run(() =>
            {
                input.DelayTimeOut = 0.25f;
                input.RepeatTimeOut = 0.125f;
            });
            // With ticks of 0.125 s: the press gives pd, 0.125 is short of the 0.25 s delay, 0.25
            // meets it, and one tick then meets the 0.125 s repeat.
            Assert.Equal("pd,,d,d", Held(input, Keys.Up, 0.125f, 0.125f, 0.125f, 0.125f));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ButtonIsPressedWhileAnyOfItsSourcesIs(bool chatpad)
        {
            // No pad exists here, so the pad sources stay released and only the key counts.
            Input input = Mapped(i =>
            {
                i.MapGamepadButtonAsButton(B, Buttons.A);
                i.MapGamepadStickAsButton(B, Buttons.LeftThumbstickUp, 0.2f);
                i.MapGamepadStickAsButton(B, 300, 90, 0.2f);
                i.MapKeyboardKeyAsButton(B, Keys.Down);
                if (chatpad)
                    i.MapChatpadKeyAsButton(B, Keys.Enter);
                else
                    i.MapKeyboardKeyAsButton(B, Keys.Enter);
            });
            // No key gives nothing, holding Enter gives pd, and the step after the release gives
            // r; the same string in both cases shows that a chatpad mapping of Enter answers the
            // keyboard's Enter here.
            string steps = Step(input, 0.1f) + "," + Held(input, Keys.Enter, 0.1f) + ",";
            Assert.Equal(",pd,r", steps + Step(input, 0.1f));
        }

        [Fact]
        public void UnmappedKeyNoLongerPressesTheButton()
        {
            Input input = Mapped(i =>
            {
                i.MapKeyboardKeyAsButton(B, Keys.Up);
                i.MapKeyboardKeyAsButton(B, Keys.Down);
            });
            // Unmapping returns true when it removes a mapping and false once the key is no longer
            // mapped.
            Assert.True(_fixture.Run(() => input.UnMapKeyboardKeyFromButton(B, Keys.Up)));
            Assert.False(_fixture.Run(() => input.UnMapKeyboardKeyFromButton(B, Keys.Up)));

            // The unmapped Up gives nothing and Down gives pd; after RemoveAllButtons, Down gives
            // nothing either.
            string steps = Held(input, Keys.Up, 0.1f) + "," + Held(input, Keys.Down, 0.1f) + ",";
            _fixture.Run(() => input.RemoveAllButtons());
            Assert.Equal(",pd,", steps + Held(input, Keys.Down, 0.1f));
        }

        [Fact]
        public void KeyHeldWhenTheInputStartsGivesNoPressEdge()
        {
            // The Input is created and initialized while Up is down, so the first tick reports the
            // button as held, with no press edge.
            string step = RealInput.Holding(_fixture, Keys.Up, () => Step(Mapped(i => i.MapKeyboardKeyAsButton(B, Keys.Up)), 0.1f));
            Assert.Equal("d", step);
        }
    }
}
