/*
 * Tests for the game's utility layer: angle and easing math, link points, pause groups, scene
 * markers, camera scaling and pre-draw callbacks. They run in the shared "Game" collection. Any
 * step that touches engine state is passed to _fixture.Run, and _fixture.Frames advances the game.
 * Ticking objects, task lists, scene files, the camera and pre-draw registrations are then
 * released in finally blocks, so later tests in the collection start from the same engine state
 * even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another and gives them one shared fixture
    /// instance, so engine singletons are never touched by two tests at once.
    /// </summary>
    [Collection("Game")]
    public class UtilTests
    {
        private readonly GameFixture _fixture;

        public UtilTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Counts the ticks its owner gets from the process list.
        /// </summary>
        private class TickCounter : TorqueComponent, ITickObject
        {
            public int Ticks;

            /// <summary>
            /// The tick callback is keyed to the owner, not the component, so pausing the owner is
            /// what stops Ticks from growing.
            /// </summary>
            protected override bool _OnRegister(TorqueObject owner)
            {
                ProcessList.Instance.AddTickCallback(owner, this);
                return base._OnRegister(owner);
            }

            public void ProcessTick(Move move, float dt)
            {
                Ticks++;
            }

            public void InterpolateTick(float k)
            {
            }
        }

        /// <summary>
        /// Records the dt of every PreDraw call in order, so the test can check both how many draws
        /// happened and what step each one passed.
        /// </summary>
        private class PreDrawProbe : IPreDraw
        {
            public List<float> Calls = new List<float>();

            public void PreDraw(float dt)
            {
                Calls.Add(dt);
            }
        }

        /// <summary>
        /// Must run inside _fixture.Run because it registers with the object database; the caller
        /// deletes the owner through MarkForDelete.
        /// </summary>
        private static TickCounter NewTickingObject()
        {
            T2DSceneObject obj = new T2DSceneObject();
            TickCounter counter = new TickCounter();
            obj.Components.AddComponent(counter);
            TorqueObjectDatabase.Instance.Register(obj);
            return counter;
        }

        /// <summary>
        /// Yields null after each step, so every resumption by the task list runs step exactly
        /// once; it never finishes, so its task list has to be removed to stop it.
        /// </summary>
        private static IEnumerator<AsyncTaskStatus> Forever(Action step)
        {
            for (;;)
            {
                step();
                yield return null;
            }
        }

        [Theory]
        [InlineData(0, 1, 0)]
        [InlineData(0, -1, 180)]
        [InlineData(1, 0, 90)]
        [InlineData(-1, 0, 270)]
        [InlineData(1, 1, 45)]
        [InlineData(1, -1, 135)]
        [InlineData(-1, -1, 225)]
        [InlineData(-1, 1, 315)]
        public void PointsAndAnglesConvertClockwiseFromNorth(float x, float y, float angle)
        {
            // For example (1, 1) gives 45 and (-1, -1) gives 225, measured clockwise with +y as
            // north.
            Assert.Equal(angle, Util.PointToAngle(x, y), 3);
            // AngleToVector works in screen space, where north is -y.
            Vector2 direction = Util.AngleToVector(angle) * new Vector2(x, y).Length();
            // For (0, 1) and angle 0 the unit vector is (0, -1) scaled by length 1, which equals
            // (x, -y).
            Assert.Equal(x, direction.X, 3);
            Assert.Equal(-y, direction.Y, 3);
        }

        [Theory]
        [InlineData(30, 90, 60)]
        [InlineData(90, 30, -60)]
        [InlineData(10, 350, -20)]
        [InlineData(350, 10, 20)]
        public void SmallestDiffBetweenAnglesIsSignedByDirection(float from, float to, float diff)
        {
            // The result takes the short way round: from 10 to 350 gives -20, not 340.
            Assert.Equal(diff, Util.SmallestDiffBetweenAngles(from, to), 3);
        }

        [Fact]
        public void EasingAndLinkPointsFollowTheirCurves()
        {
            // Sqerp eases in: 10 + 100 * 0.5² = 35; the inverse eases out: 10 + 100 * (1 - 0.5²) =
            // 85, and both reach 110 at t = 1.
            Assert.Equal(35f, Util.Sqerp(10, 110, 0.5f), 3);
            Assert.Equal(85f, Util.SqerpInverse(10, 110, 0.5f), 3);
            Assert.Equal(110f, Util.SqerpInverse(10, 110, 1), 3);

            T2DSceneObject obj = new T2DSceneObject { Size = new Vector2(10, 20), FlipY = true };
            // Link point (1, 1) scales by half the size (5, 10), and FlipY negates y, giving (5,
            // -10).
            Assert.Equal(new Vector2(5, -10), Util.LinkPointToObjectSpace(new Vector2(1, 1), obj));
        }

        [Fact]
        public void PauseGroupStopsAndRestartsTicksAndTaskLists()
        {
            // A name used only by this test, so removing the list in the finally block cannot drop
            // another test's tasks.
            const string list = "t3 paused list";
            TickCounter member = null, other = null;
            int steps = 0;
            PauseGroup group = new PauseGroup();
            _fixture.Run(() =>
            {
                member = NewTickingObject();
                other = NewTickingObject();
                SwordFishGame.AsyncTasks.NewTaskList(list, true);
                SwordFishGame.AsyncTasks.AddTask(Forever(() => steps++), "counting", list, false);
                // Only member joins the group; other stays outside it and shows that the process
                // list still ticks while the group is paused.
                group.Add(new List<T2DSceneObject> { (T2DSceneObject)member.Owner });
                group.Add(new PausibleAsyncTaskListWrapper(list));
                group.Pause(true);
            });
            try
            {
                // Two frames go by while paused: member and the task must not move, while other
                // must tick at least once per frame.
                _fixture.Frames(2);
                Assert.Equal(0, member.Ticks);
                Assert.Equal(0, steps);
                Assert.True(other.Ticks >= 2);

                _fixture.Run(() => group.Pause(false));
                _fixture.Frames(1);
                Assert.True(member.Ticks >= 1);
                Assert.True(steps >= 1);
            }
            finally
            {
                _fixture.Run(() =>
                {
                    // Done in finally so a failed assertion does not leave ticking objects or an
                    // endless task for later tests.
                    member.Owner.MarkForDelete = true;
                    other.Owner.MarkForDelete = true;
                    SwordFishGame.AsyncTasks.RemoveTaskList(list);
                });
            }
        }

        [Fact]
        public void MarkersAreHiddenAndTemporaryObjectsDeletedAfterSceneInit()
        {
            // A GUID in the name keeps the scene file unique on every run.
            string file = Path.Combine(Path.GetTempPath(), "t3-markers-" + Guid.NewGuid().ToString("N") + ".xml");
            // The third object puts DeleteAfterSceneInit on a scene graph rather than a scene
            // object; the load has to get through it.
            File.WriteAllText(file, "<Scene>" +
                "<T2DSceneObject name='t3Node'><Components><Marker/></Components></T2DSceneObject>" +
                "<T2DSceneObject name='t3Temp'><Components><DeleteAfterSceneInit/></Components></T2DSceneObject>" +
                "<T2DSceneGraph name='t3NotASceneObject'><Components><DeleteAfterSceneInit/></Components></T2DSceneGraph>" +
                "</Scene>");
            try
            {
                _fixture.Run(() =>
                {
                    _fixture.Game.SceneLoader.Load(file);
                    T2DSceneObject node = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t3Node");
                    T2DSceneObject temp = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t3Temp");
                    // Loading alone hides both the marker node and the temporary object, and binds
                    // the Marker to its scene object.
                    Assert.False(node.Visible);
                    Assert.Same(node, node.Components.FindComponent<Marker>().SceneObject);
                    Assert.False(temp.Visible);

                    // Only t3Temp is looked up and gone afterwards; the marker node must remain
                    // registered under its name.
                    DeleteAfterSceneInit.DeleteAllTempObjects();
                    Assert.Null(TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t3Temp"));
                    Assert.Same(node, TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t3Node"));
                });
            }
            finally
            {
                // Unloads the scene before deleting the file it was loaded from.
                _fixture.Run(() => _fixture.Game.SceneLoader.Unload(file));
                File.Delete(file);
            }
        }

        [Fact]
        public void ScreenDimensionsScaleBetweenWindowAndSceneByTheCamera()
        {
            _fixture.Run(() =>
            {
                GFXVideoMode mode = GFXDevice.Instance.CurrentVideoMode;
                Vector2 screen = new Vector2(mode.BackbufferWidth, mode.BackbufferHeight);
                // An extent of a quarter of the backbuffer makes one scene unit span 4 pixels, so
                // window (40, 80) maps to scene (10, 20) and back.
                CameraAndScreenDimensions.Camera = new T2DSceneCamera { Extent = screen / 4 };
                try
                {
                    AssertNear(new Vector2(10, 20), CameraAndScreenDimensions.WindowToScene(new Vector2(40, 80)));
                    AssertNear(new Vector2(40, 80), CameraAndScreenDimensions.SceneToWindow(new Vector2(10, 20)));
                    AssertNear(new Vector2(10, 20), CameraAndScreenDimensions.TextureToScene(new Vector2(40, 80)));
                    AssertNear(new Vector2(40, 80), CameraAndScreenDimensions.SceneToTexture(new Vector2(10, 20)));
                }
                finally
                {
                    // Back to one scene unit a pixel, with no camera held.
                    CameraAndScreenDimensions.Camera = new T2DSceneCamera { Extent = screen };
                    CameraAndScreenDimensions.Camera = null;
                }
            });
        }

        /// <summary>
        /// Compares each component to 3 decimal places, which allows for float rounding in the
        /// camera scaling.
        /// </summary>
        private static void AssertNear(Vector2 expected, Vector2 actual)
        {
            Assert.Equal(expected.X, actual.X, 3);
            Assert.Equal(expected.Y, actual.Y, 3);
        }

        [Fact]
        public void PreDrawManagerCallsItsObjectsOnEachDrawWithDt()
        {
            PreDrawProbe probe = new PreDrawProbe();
            _fixture.Run(() => PreDrawManager.Instance.Register(probe));
            try
            {
                _fixture.Frames(2);
            }
            finally
            {
                _fixture.Run(() => PreDrawManager.Instance.UnRegister(probe));
            }
            // One more frame after unregistering must add no call, so the count stays at the 2
            // from the registered frames.
            _fixture.Frames(1);
            Assert.Equal(2, probe.Calls.Count);
            // Every draw passes the same dt of 1/60, checked to 4 places.
            Assert.All(probe.Calls, dt => Assert.Equal(1f / 60, dt, 4));
        }
    }
}
