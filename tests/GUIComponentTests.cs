/*
 * Tests GUI components on sprites inside a GuiState scene. Each test builds sprite XML with
 * GuiState.Sprite, adding component XML from Nav and Material. It then drives the game with real
 * key presses and frames and reads focus, logged action parameters, sprite size or the drawn
 * texture on the game thread. The log assertions come after the using block, so they run once the
 * scene has been unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Materials;
using RenveBex.Torque.T2D;
using SwordFish.GUI;
using Xunit;

namespace SwordFish.Tests
{
    [Collection("Game")]
    public class GUIComponentTests
    {
        private const string Focus = "<IsDefaultFocus>1</IsDefaultFocus>";
        private readonly GameFixture _fixture;

        public GUIComponentTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// XML for a 4-way navigation whose Down target is the named object.
        /// </summary>
        private static string Nav(string south)
        {
            return "<GUI4WayNav><South>" + south + "</South></GUI4WayNav>";
        }

        /// <summary>
        /// XML for a material property holding a SimpleMaterial with the given texture file.
        /// </summary>
        private static string Material(string property, string file)
        {
            return "<" + property + "><SimpleMaterial><TextureFilename>" + file + "</TextureFilename></SimpleMaterial></" + property + ">";
        }

        [Fact]
        public void FourWayNavSkipsDisabledTargetAndClickableActionFires()
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture,
                GuiState.Sprite("t2A", Focus, Nav("t2B")) + GuiState.Sprite("t2B", "<Enabled>0</Enabled>", Nav("t2C"))
                + GuiState.Sprite("t2C", "", "<GUIClickableAction><Param>c</Param></GUIClickableAction>")))
            {
                _fixture.Run(() => state.OnAction("t2C", log));
                // Down from t2A targets the disabled t2B, whose own South leads to t2C, and the
                // focus ends on t2C.
                RealInput.Press(_fixture, 1, Keys.Down);
                // Space triggers t2C's clickable action, which logs its Param "c".
                RealInput.Press(_fixture, 1, Keys.Space);
                Assert.Same(_fixture.Run(() => state.Gc("t2C")), _fixture.Run(() => state.GUI.FocusedComponent));
            }
            Assert.Equal(new[] { "c" }, log);
        }

        [Theory]
        [InlineData(true, "single")]
        [InlineData(false, "single click1 click2")]
        public void FirstInputHandlerToConsumeWinsElseSpaceClicksEveryClickable(bool consume, string expected)
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture, GuiState.Sprite("t2A", Focus,
                "<GUISingleButtonAction><Button>StartButton</Button><Param>single</Param></GUISingleButtonAction>"
                + "<GUIClickableAction><Param>click1</Param></GUIClickableAction><GUIClickableAction><Param>click2</Param></GUIClickableAction>")))
            {
                _fixture.Run(() =>
                {
                    state.OnAction("t2A", log);
                    // The single-button action is replaced after OnAction, so only its return
                    // value follows the row's consume; the clickables still log and consume.
                    state["t2A"].Components.FindComponent<GUISingleButtonAction>().Action = (gc, p) => { log.Add(p); return consume; };
                });
                // One Space press reaches the single-button action first. When it consumes, the
                // log is only "single"; otherwise both clickables log after it.
                RealInput.Press(_fixture, 1, Keys.Space);
            }
            Assert.Equal(expected, string.Join(" ", log));
        }

        [Fact]
        public void SingleButtonActionFiresOncePerPress()
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture, GuiState.Sprite("t2A", Focus,
                "<GUISingleButtonAction><Button>Action</Button><Param>a</Param></GUISingleButtonAction>")))
            {
                _fixture.Run(() => state.OnAction("t2A", log));
                // Holding Enter for 45 frames logs "a" only once, and the separate one-frame press
                // logs it once more.
                RealInput.Press(_fixture, 45, Keys.Enter);
                RealInput.Press(_fixture, 1, Keys.Enter);
            }
            Assert.Equal(new[] { "a", "a" }, log);
        }

        [Fact]
        public void DualActionRunsTheFirstButtonsActionWhenBothArePressed()
        {
            List<string> log = new List<string>();
            using (GuiState state = new GuiState(_fixture, GuiState.Sprite("t2A", Focus,
                "<GUIDualAction><Button1>Action</Button1><Button2>Cancel</Button2><Param1>1</Param1><Param2>2</Param2></GUIDualAction>")))
            {
                _fixture.Run(() =>
                {
                    GUIDualAction dual = state["t2A"].Components.FindComponent<GUIDualAction>();
                    dual.Action1 = dual.Action2 = (gc, p) => { log.Add(p); return true; };
                });
                // With Escape and Enter down together, only Action1 runs, logging "1"; Escape
                // alone then runs Action2 with "2".
                RealInput.Press(_fixture, 1, Keys.Escape, Keys.Enter);
                RealInput.Press(_fixture, 1, Keys.Escape);
            }
            Assert.Equal(new[] { "1", "2" }, log);
        }

        [Fact]
        public void TexturedViewShowsTheMaterialOfItsState()
        {
            using (GuiState state = new GuiState(_fixture, GuiState.Sprite("t2A", Focus) + GuiState.Sprite("t2B", "",
                "<GUITexturedView>" + Material("FocusedMaterial", "f") + Material("UnfocusedMaterial", "u")
                + Material("DisabledMaterial", "d") + "</GUITexturedView>")))
            {
                // Runs the change on the game thread and returns the texture file of t2B's current
                // material, one letter per state.
                Func<Action, string> shown = act => _fixture.Run(() =>
                {
                    act();
                    return ((SimpleMaterial)((T2DStaticSprite)state["t2B"]).Material).TextureFilename;
                });
                // Trace: unfocused "u", focused "f", disabled "d", enabled while focused "f", then
                // after focus moves away "u", "d" and "u", giving "ufdfudu".
                string states = shown(() => { });
                states += shown(() => state.GUI.SetFocus(state["t2B"]));
                states += shown(() => state.Gc("t2B").Enabled = false);
                states += shown(() => state.Gc("t2B").Enabled = true);
                // Focus can change only once per frame, so a frame passes before t2B loses focus
                // again.
                _fixture.Frames(1);
                states += shown(() => state.GUI.SetFocus(state["t2A"]));
                states += shown(() => state.Gc("t2B").Enabled = false);
                states += shown(() => state.Gc("t2B").Enabled = true);
                Assert.Equal("ufdfudu", states);
            }
        }

        [Fact]
        public void FocusGrowShrinkScalesOverItsDurationAndBack()
        {
            using (GuiState state = new GuiState(_fixture, GuiState.Sprite("t2A", Focus) + GuiState.Sprite("t2B", "",
                "<GUIFocusGrowShrink><AnimationDuration>0.125</AnimationDuration></GUIFocusGrowShrink>", "<Size>40 20</Size>")))
            {
                Func<Vector2> size = () => _fixture.Run(() => state["t2B"].Size);
                _fixture.Run(() => state.GUI.SetFocus(state["t2B"]));
                _fixture.Frames(3);
                // After 3 frames the width is 48, 40 × 1.2; after 10 more it holds at 60 × 30, 1.5
                // times the size.
                Vector2 growing = size();
                _fixture.Frames(10);
                Vector2 grown = size();
                _fixture.Run(() => state.GUI.SetFocus(state["t2A"]));
                _fixture.Frames(3);
                // Shrinking runs at the same rate, so 3 frames after losing focus the width is 52,
                // 40 × 1.3, and 10 more frames restore 40 × 20.
                Vector2 shrinking = size();
                _fixture.Frames(10);

                // Scale 1.5 (the default) is reached in 0.125 s: 4 per second.
                Assert.Equal(48, growing.X, 2);
                Assert.Equal(24, growing.Y, 2);
                Assert.Equal(new Vector2(60, 30), grown);
                Assert.Equal(52, shrinking.X, 2);
                Assert.Equal(new Vector2(40, 20), size());
            }
        }

        /// <summary>
        /// Reads every pixel of the texture into an array and reports whether any of them matches.
        /// </summary>
        private static bool Has(Texture2D texture, Func<Color, bool> match)
        {
            Color[] pixels = new Color[texture.Width * texture.Height];
            texture.GetData(pixels);
            return pixels.Any(match);
        }

        [Fact]
        public void ImageTextViewDrawsEachStateInItsColourOverItsBackground()
        {
            using (GuiState state = new GuiState(_fixture, GuiState.Sprite("t2A", Focus) + GuiState.Sprite("t2B", "",
                "<GUIImageTextView><TextValue>W</TextValue><SpriteFontName>DejaVuSans</SpriteFontName><FontHeight>30</FontHeight>"
                + "<FocusedColourRGBA>1 0 0 1</FocusedColourRGBA><UnfocusedColourRGBA>0 0 1 1</UnfocusedColourRGBA>"
                + Material("UnfocusedBackground", "missing.png") + "</GUIImageTextView>", "<Size>60 30</Size>")))
            {
                // Loose thresholds pick out near-pure red, blue and white regardless of edge
                // blending.
                Func<Color, bool> red = c => c.R > 200 && c.G < 60 && c.B < 60;
                Func<Color, bool> blue = c => c.B > 200 && c.R < 60 && c.G < 60;
                Func<Color, bool> white = c => c.R > 240 && c.G > 240 && c.B > 240 && c.A > 240;
                Func<bool[]> look = () =>
                {
                    // A frame passes so the view redraws its texture before it is read.
                    _fixture.Frames(1);
                    return _fixture.Run(() =>
                    {
                        Texture2D texture = ((SimpleMaterial)((T2DStaticSprite)state["t2B"]).Material).Texture.Instance as Texture2D;
                        return new[] { Has(texture, red), Has(texture, blue), Has(texture, white) };
                    });
                };
                bool[] unfocused = look();
                _fixture.Run(() => state.GUI.SetFocus(state["t2B"]));
                bool[] focused = look();

                // Unfocused, the texture has blue text and near-white pixels and no red; focused,
                // it has red text and no white, since only the unfocused state has a background
                // material.
                Assert.Equal(new[] { false, true, true }, unfocused);
                Assert.Equal(new[] { true, false, false }, focused);
            }
        }
    }
}
