/*
 * Checks how gamestates place their scenes, using the GamestateTestBase helpers _manager, State,
 * Scene, OnCanvas and RecordingState. A loaded state's scene goes into a root scene view on the
 * GUI canvas. A further scene can share that view or hang a child view under it, and overlays
 * stack on top. Unloading or switching states takes the views off the canvas and the objects out
 * of the object database.
 */
using System;
using System.Linq;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    [Collection("Game")]
    public class SceneTests : GamestateTestBase
    {
        public SceneTests(GameFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Names of the visible objects, sorted so the comparisons do not depend on load order.
        /// </summary>
        private static string[] Names(RecordingState state)
        {
            return state.GetVisibleObjects().Select(o => o.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void AGamestateLoadsItsSceneIntoItsRootViewOnTheCanvasAndUnloadsIt()
        {
            // t1Hidden is loaded with the scene but must not appear among the visible objects.
            RecordingState a = new RecordingState { Scene = Scene("<T2DSceneObject name='t1Shown'/>"
                + "<T2DSceneObject name='t1Hidden'><Visible>0</Visible></T2DSceneObject>") };
            State("B", false);
            _fixture.Run(() => _manager.Register("A", a));
            _fixture.Run(() => _manager.Load("A", null));
            _fixture.Frames(1);
            GUISceneview view = _fixture.Run(() =>
            {
                Assert.Same(a.RootSceneView, a.GetSceneviews().Single());
                Assert.Same(a.RootSceneView.Camera, a.GetSceneCameras().Single());
                Assert.Equal(new[] { "t1Shown" }, Names(a));
                Assert.Same(a.RootSceneView.Camera.SceneGraph, a.GetVisibleObjects()[0].SceneGraph);
                return a.RootSceneView;
            });
            Assert.True(OnCanvas(a));

            // Switching to B unloads A, so A's old view loses its parent and its object can no
            // longer be found by name.
            _fixture.Run(() => _manager.Load("B", null));
            _fixture.Frames(1);
            Assert.Null(view.Folder);
            Assert.Null(_fixture.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("t1Shown")));
        }

        [Fact]
        public void AsyncLoadSceneCompletesThroughTheLoaderOnTheNextUpdate()
        {
            RecordingState a = State("A", false);
            string file = Scene("<T2DSceneObject name='t1Async'/>");
            _fixture.Run(() => _manager.Load("A", null));
            _fixture.Frames(1);
            int calls = 0;
            IAsyncResult seen = null;
            // The load is only queued. The result is incomplete and no root view exists until the
            // next frame, and then the callback runs once with the same result and the "token"
            // state.
            AsyncSceneLoaderResult result = _fixture.Run(() =>
                a.AsyncLoadScene(file, null, null, r => { calls++; seen = r; }, "token"));
            Assert.False(result.IsCompleted);
            Assert.Null(a.RootSceneView);

            _fixture.Frames(1);
            Assert.True(result.IsCompleted);
            Assert.Equal(1, calls);
            Assert.Same(result, seen);
            Assert.Equal("token", result.AsyncState);
            Assert.Contains(result.SceneData.Objects, o => (o as TorqueObject)?.Name == "t1Async");
            Assert.Equal(new[] { "t1Async" }, _fixture.Run(() => Names(a)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ASecondSceneSharesTheRootViewOrGetsAChildViewOfIt(bool ownView)
        {
            RecordingState a = new RecordingState { Scene = Scene("<T2DSceneObject name='t1First'/>") };
            string second = Scene("<T2DSceneObject name='t1Second'/>");
            _fixture.Run(() => _manager.Register("A", a));
            _fixture.Run(() => _manager.Load("A", null));
            _fixture.Frames(1);
            // With a view of its own, the second scene's view is parented under the root view.
            // Without one, the scene shares the root view, so one view and one camera remain.
            GUISceneview view = ownView ? new GUISceneview() : null;
            _fixture.Run(() =>
            {
                a.LoadInto(second, view);
                int views = ownView ? 2 : 1;
                Assert.Equal(views, a.GetSceneviews().Count);
                Assert.Equal(views, a.GetSceneCameras().Count);
                Assert.Equal(new[] { "t1First", "t1Second" }, Names(a));
                if (ownView)
                    Assert.Same(a.RootSceneView, view.Folder);

                // Unloading only the second scene leaves the first scene in a root view that is
                // still on the canvas, and detaches the extra view.
                a.Unload(second);
                Assert.Same(a.RootSceneView, a.GetSceneviews().Single());
                Assert.Equal(new[] { "t1First" }, Names(a));
                Assert.Same(GUICanvas.Instance, a.RootSceneView.Folder);
                if (ownView)
                    Assert.Null(view.Folder);
            });
        }

        [Fact]
        public void AnOverlayIsLayeredInFrontOfTheStateBelow()
        {
            RecordingState a = State("A"), b = State("B");
            _fixture.Run(() => _manager.Load("A", null));
            _fixture.Frames(1);
            _fixture.Run(() => _manager.LoadAsOverlay("B", null));
            _fixture.Frames(1);
            _fixture.Run(() =>
            {
                // The canvas lists its children bottom to top, so the overlay's view is last and
                // A's is just below it.
                int count = GUICanvas.Instance.GetNumObjects();
                Assert.Same(b.RootSceneView, GUICanvas.Instance.GetObject(count - 1));
                Assert.Same(a.RootSceneView, GUICanvas.Instance.GetObject(count - 2));
            });
            _fixture.Run(() => _manager.UnloadTopmostOverlay(null));
            _fixture.Frames(1);
            Assert.True(OnCanvas(a));
            Assert.Null(b.RootSceneView);
        }
    }
}
