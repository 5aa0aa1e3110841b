// Stand-in for the engine's 2D scene (RenveBex.Torque.T2D): scene graphs, cameras and scene objects
// as plain state, only as far as SwordFish calls them.
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.Materials;
using RenveBex.Torque.SceneGraph;

namespace RenveBex.Torque.T2D
{
    /// <summary>
    /// A scene graph's objects live in the graph's own folder.
    /// </summary>
    public class T2DSceneGraph : TorqueObject
    {
    }

    public class T2DSceneObject : TorqueObject, ISceneContainerObject
    {
        private T2DSceneGraph _sceneGraph;

        public bool Visible { get; set; } = true;

        /// <summary>
        /// The object's full width and height in world units.
        /// </summary>
        public Vector2 Size { get; set; } = new Vector2(10, 10);

        /// <summary>
        /// The object's centre in world units.
        /// </summary>
        public Vector2 Position { get; set; }

        public bool FlipX { get; set; }

        public bool FlipY { get; set; }

        /// <summary>
        /// Setting moves the object into the graph's folder.
        /// </summary>
        public T2DSceneGraph SceneGraph
        {
            get { return _sceneGraph; }
            set
            {
                _sceneGraph = value;
                if (value != null && value.Folder != null)
                    Folder = value.Folder;
            }
        }
    }

    public class T2DStaticSprite : T2DSceneObject
    {
        public RenderMaterial Material { get; set; }
    }

    /// <summary>
    /// Looks at Position; sees Extent (world width and height) divided by Zoom. Y points down the
    /// screen.
    /// </summary>
    public class T2DSceneCamera : TorqueObject
    {
        private T2DSceneGraph _sceneGraph;

        public Vector2 Position { get; set; }

        public Vector2 Extent { get; set; } = new Vector2(100, 75);

        public float Zoom { get; set; } = 1;

        public Vector2 SceneMin
        {
            get { return Position - Extent / (2 * Zoom); }
        }

        public Vector2 SceneMax
        {
            get { return Position + Extent / (2 * Zoom); }
        }

        public Vector2 CenterPosition
        {
            get { return Position; }
        }

        /// <summary>
        /// Setting moves the camera into the graph's folder.
        /// </summary>
        public T2DSceneGraph SceneGraph
        {
            get { return _sceneGraph; }
            set
            {
                _sceneGraph = value;
                if (value != null && value.Folder != null)
                    Folder = value.Folder;
            }
        }
    }

    public class T2DAnimationData
    {
    }
}
