/*
 * Tests gamestate transitions through the base class's states, its manager and its OnCanvas check.
 * Switch registers B's "In" and A's "Out" transitions for the move from A to B. It loads A, waits
 * one frame, and then loads B as a full state or as an overlay. The tests step frames and check
 * camera positions and zooms, post-process material values, which views are on the canvas, and the
 * manager's stack. A frame is 1/60 s, as one test asserts. The frame after a load starts a
 * transition, so 15 more frames reach half of a 0.5 s transition, and 20 after that end it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.T2D;
using SwordFish.GameState;
using SwordFish.Graphics;
using Xunit;

namespace SwordFish.Tests
{
    [Collection("Game")]
    public class TransitionTests : GamestateTestBase
    {
        /// <summary>
        /// Set by Switch and read by the tests that call it.
        /// </summary>
        private RecordingState _a;
        private RecordingState _b;

        public TransitionTests(GameFixture fixture) : base(fixture)
        {
        }

        private T2DSceneCamera Camera(Gamestate state)
        {
            // Single throws if the state has no camera or more than one.
            return _fixture.Run(() => state.GetSceneCameras().Single());
        }

        private static void Near(Vector2 expected, Vector2 actual)
        {
            // Positions count as equal within one unit. The message shows both vectors.
            Assert.True(Vector2.Distance(expected, actual) < 1f, "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// Loads A, then B over it in the given way: B comes on with "In", A goes with "Out".
        /// </summary>
        private void Switch(TransitionData on, TransitionData off, bool overlay = false, float[] delays = null)
        {
            _a = State("A");
            _b = State("B");
            _fixture.Run(() =>
            {
                _b.RegisterSupportedTransition("In", on);
                _a.RegisterSupportedTransition("Out", off);
                // The info for going to B from A. B runs "In" and A runs "Out", with one delay per
                // transition in that order, defaulting to 0 for both.
                _manager.RegisterTransitionInfo("B", "A", new TransitionInfo("In", new[] { "Out" }, delays ?? new[] { 0f, 0f }));
                _manager.Load("A", null);
            });
            // One frame passes so A is loaded before B starts to come on.
            _fixture.Frames(1);
            _fixture.Run(() =>
            {
                if (overlay)
                    _manager.LoadAsOverlay("B", null);
                else
                    _manager.Load("B", null);
            });
        }

        [Fact]
        public void SlideOnMovesTheCameraFromOneExtentAwayToItsTarget()
        {
            RecordingState a = State("A");
            _fixture.Run(() =>
            {
                a.RegisterSupportedTransition("In", new TransOn_SlideLeft_Data(0.5f));
                // Loading A from no state runs only its "In" transition, with no outgoing one.
                _manager.RegisterTransitionInfo("A", new string[0], new TransitionInfo("In", new string[0], new[] { 0f }));
                _manager.Load("A", null);
            });
            _fixture.Frames(1);
            T2DSceneCamera camera = Camera(a);
            // The frame after loading shows progression 0, so the camera is one extent to the
            // left, at -800.
            Near(new Vector2(-800, 0), camera.Position);
            Assert.True(OnCanvas(a));
            _fixture.Frames(15);
            Near(new Vector2(-400, 0), camera.Position);
            // A enters the stack only once its transition has finished.
            Assert.Empty(_manager.Stack);
            _fixture.Frames(20);
            Assert.Equal(Vector2.Zero, camera.Position);
            Assert.Equal(new[] { "A" }, _manager.Stack);
        }

        /// <summary>
        /// Logs the dt and progression of each step of its gamestate's incoming transition.
        /// </summary>
        private class StepLog : GamestateComponent
        {
            /// <summary>
            /// Key holds dt and Value holds progression.
            /// </summary>
            public readonly List<KeyValuePair<float, float>> Steps = new List<KeyValuePair<float, float>>();

            public override void OnGamestateTransitioningOn(float dt, float progression)
            {
                Steps.Add(new KeyValuePair<float, float>(dt, progression));
            }
        }

        [Fact]
        public void EveryTransitionStepUpToTheLastGetsTheFramesDt()
        {
            RecordingState a = State("A");
            StepLog log = new StepLog();
            _fixture.Run(() =>
            {
                a.AddComponent(log);
                // 0.1 s is 6 frames of 1/60 s, so 12 frames give at least 6 steps and finish the
                // transition with progression 1.
                a.RegisterSupportedTransition("In", new TransOn_SlideLeft_Data(0.1f));
                _manager.RegisterTransitionInfo("A", new string[0], new TransitionInfo("In", new string[0], new[] { 0f }));
                _manager.Load("A", null);
            });
            _fixture.Frames(12);
            Assert.Equal(new[] { "A" }, _manager.Stack);
            Assert.True(log.Steps.Count >= 6);
            Assert.Equal(1f, log.Steps.Last().Value);
            // Every step, the last one included, gets the full frame dt and not the remaining
            // time.
            Assert.All(log.Steps, step => Assert.Equal(1 / 60f, step.Key, 0.0001f));
        }

        [Theory]
        [InlineData(typeof(TransOn_SlideLeft_Data), typeof(TransOff_SlideLeft_Data), 800, 0)]
        [InlineData(typeof(TransOn_SlideRight_Data), typeof(TransOff_SlideRight_Data), -800, 0)]
        [InlineData(typeof(TransOn_SlideUp_Data), typeof(TransOff_SlideUp_Data), 0, 600)]
        [InlineData(typeof(TransOn_SlideDown_Data), typeof(TransOff_SlideDown_Data), 0, -600)]
        public void SlidesMoveBothCamerasOneExtentTheSameWay(Type on, Type off, float x, float y)
        {
            // The shift is where A's camera ends up. B's camera starts at minus the shift and ends
            // at zero.
            Vector2 shift = new Vector2(x, y);
            // Both transition types are built through their constructor that takes a duration in
            // seconds, here 0.5.
            Switch((TransitionData)Activator.CreateInstance(on, 0.5f), (TransitionData)Activator.CreateInstance(off, 0.5f));
            T2DSceneCamera cameraA = Camera(_a);
            _fixture.Frames(16);
            // B's camera is read only now, once B's transition has begun.
            T2DSceneCamera cameraB = Camera(_b);
            // At half time A has moved to shift / 2 and B to -shift / 2, so both have moved by
            // shift / 2 in the same direction. For slide left, A goes from 0 to 800 and B from
            // -800 to 0.
            Near(shift / 2, cameraA.Position);
            Near(-shift / 2, cameraB.Position);
            _fixture.Frames(20);
            Assert.Equal(shift, cameraA.Position);
            Assert.Equal(Vector2.Zero, cameraB.Position);
            // When the switch has ended only B's view is on the canvas.
            Assert.False(OnCanvas(_a));
            Assert.True(OnCanvas(_b));
        }

        [Fact]
        public void GrowAndShrinkZoomBetweenAHundredthAndTheRestingZoom()
        {
            Switch(new TransOn_Grow_Data(0.5f), new TransOff_Shrink_Data(0.5f));
            T2DSceneCamera cameraA = Camera(_a);
            _fixture.Frames(1);
            T2DSceneCamera cameraB = Camera(_b);
            // Grow starts B's camera at a zoom of 0.01.
            Assert.Equal(0.01f, cameraB.Zoom, 4);
            Assert.True(OnCanvas(_b));
            _fixture.Frames(15);
            // Grow is quadratic in, shrink quadratic out: both are a quarter of the way at half time.
            Assert.Equal(0.2575f, cameraB.Zoom, 0.001f);
            Assert.Equal(0.2575f, cameraA.Zoom, 0.001f);
            _fixture.Frames(20);
            Assert.Equal(1f, cameraB.Zoom);
            Assert.Equal(0.01f, cameraA.Zoom, 4);
            Assert.False(OnCanvas(_a));
        }

        [Fact]
        public void FadesRampTheAlphaOfBothViewsWhileBothAreShown()
        {
            Switch(new TransOn_FadeFromTransparent_Data(0.5f), new TransOff_FadeToTransparent_Data(0.5f));
            // A's root view carries an alpha material while it fades. B's is read after B's
            // transition has begun.
            AlphaLevelPostProcessMaterial alphaA = _fixture.Run(() => (AlphaLevelPostProcessMaterial)_a.RootSceneView.PostProcessor.Material);
            _fixture.Frames(16);
            AlphaLevelPostProcessMaterial alphaB = _fixture.Run(() => (AlphaLevelPostProcessMaterial)_b.RootSceneView.PostProcessor.Material);
            Assert.Equal(0.5f, alphaB.AlphaLevel, 3);
            Assert.Equal(0.5f, alphaA.AlphaLevel, 3);
            Assert.True(OnCanvas(_a) && OnCanvas(_b));
            _fixture.Frames(20);
            Assert.Equal(1f, alphaB.AlphaLevel);
            Assert.Equal(0f, alphaA.AlphaLevel);
            Assert.False(OnCanvas(_a));
        }

        [Fact]
        public void DesaturateGreysTheBackgroundAndColoursItAgainOnReturn()
        {
            // B comes on at once as an overlay, and A is desaturated underneath it.
            Switch(new TransOn_Instant_Data(), new BGTDesaturateData(0.5f), true);
            _fixture.Run(() => _a.RegisterSupportedTransition("Back", new TransitionFromBackgroundData(0.5f)));
            // Going back to A from B runs A's "Back" transition. The null entry means B runs no
            // transition of its own.
            _fixture.Run(() => _manager.RegisterTransitionInfo("A", "B", new TransitionInfo("Back", new string[] { null }, new[] { 0f, 0f })));
            DesaturatePostProcessMaterial grey = _fixture.Run(() => (DesaturatePostProcessMaterial)_a.RootSceneView.PostProcessor.Material);
            _fixture.Frames(16);
            Assert.Equal(0.5f, grey.DesaturationAmount, 3);
            _fixture.Frames(20);
            Assert.Equal(1f, grey.DesaturationAmount);
            Assert.Equal(new[] { "A", "B" }, _manager.Stack);

            // Unloading the overlay runs A's "Back", which takes the desaturation from 1 back to
            // 0.
            _fixture.Run(() => _manager.UnloadTopmostOverlay(null));
            _fixture.Frames(16);
            Assert.Equal(0.5f, grey.DesaturationAmount, 3);
            _fixture.Frames(20);
            Assert.Equal(0f, grey.DesaturationAmount);
            // After the return, A's post-processor and its background transition are both cleared.
            Assert.Null(_fixture.Run(() => _a.RootSceneView.PostProcessor));
            Assert.Null(_a.ActiveBackgroundTransition);
            Assert.Equal(new[] { "A" }, _manager.Stack);
        }

        [Theory]
        [InlineData(0f, 0.25f)]
        [InlineData(0.25f, 0f)]
        public void EachTransitionWaitsForItsOwnDelay(float onDelay, float offDelay)
        {
            Switch(new TransOn_SlideLeft_Data(0.5f), new TransOff_SlideLeft_Data(0.5f), false, new[] { onDelay, offDelay });
            T2DSceneCamera cameraA = Camera(_a);
            T2DSceneCamera cameraB = Camera(_b);
            // After 10 frames a 0.25 s delay (15 frames) has not yet passed, so only the state
            // with no delay has moved. By 20 frames both have moved.
            _fixture.Frames(10);
            Assert.Equal(onDelay > 0, cameraB.Position == Vector2.Zero);
            Assert.Equal(offDelay > 0, cameraA.Position == Vector2.Zero);
            _fixture.Frames(10);
            Assert.NotEqual(Vector2.Zero, cameraB.Position);
            Assert.NotEqual(Vector2.Zero, cameraA.Position);
        }

        [Fact]
        public void LoadingBackDuringASwitchCancelsItAndRestoresTheFirstState()
        {
            Switch(new TransOn_SlideLeft_Data(0.5f), new TransOff_SlideLeft_Data(0.5f));
            _fixture.Frames(10);
            // Loading A again 10 frames in, before the switch has finished.
            _fixture.Run(() => _manager.Load("A", null));
            _fixture.Frames(2);
            Assert.Equal(new[] { "A" }, _manager.Stack);
            // A is unloaded and loaded afresh, and B is stopped and unloaded. Its root view is
            // then gone, and A's new camera rests at zero.
            Assert.Equal(new[] { "Unload", "Load", "Initialize", "OnStarted" }, _a.Calls.Skip(_a.Calls.Count - 4));
            Assert.Equal(new[] { "OnStopped", "Unload" }, _b.Calls.Skip(_b.Calls.Count - 2));
            Assert.Equal(Vector2.Zero, Camera(_a).Position);
            Assert.True(OnCanvas(_a));
            Assert.Null(_b.RootSceneView);
        }
    }
}
