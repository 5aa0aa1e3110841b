// Stand-in for the engine's GUI (RenveBex.Torque.GUI): scene views on a canvas and a plain
// stand-in for the renderer. It is not a renderer: it calls the materials' setup hooks, then draws
// each visible static sprite's texture as a quad where its view's camera places it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Core;
using RenveBex.Torque.Materials;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.T2D;

namespace RenveBex.Torque.GUI
{
    public class GUIStyle
    {
        public bool IsOpaque { get; set; }
    }

    public class PostProcessor
    {
        public PostProcessMaterial Material { get; set; }
    }

    /// <summary>
    /// Shows its camera's scene graph; views in its folder are child views drawn after it.
    /// </summary>
    public class GUISceneview : TorqueFolder
    {
        public GUIStyle Style { get; set; }

        public T2DSceneCamera Camera { get; set; }

        public PostProcessor PostProcessor { get; set; }
    }

    /// <summary>
    /// The folder of drawn scene views: index 0 is drawn first (the back), the last is the front.
    /// </summary>
    public class GUICanvas : TorqueFolder
    {
        private readonly SceneRenderState _renderState = new SceneRenderState();

        public static GUICanvas Instance { get; internal set; }

        /// <summary>
        /// Calls the setup hooks of every view's post-processor and visible sprites, back to front.
        /// Render targets may be switched here, so it runs before the back buffer is cleared.
        /// </summary>
        internal void Setup()
        {
            foreach (GUISceneview view in Views())
            {
                if (view.PostProcessor != null && view.PostProcessor.Material != null)
                    view.PostProcessor.Material.SetupPostProcess(_renderState);
                foreach (T2DStaticSprite sprite in Sprites(view))
                    sprite.Material.SetupEffect(_renderState);
            }
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            Viewport viewport = spriteBatch.GraphicsDevice.Viewport;
            foreach (GUISceneview view in Views())
            {
                T2DSceneCamera camera = view.Camera;
                Vector2 min = camera.SceneMin;
                Vector2 scale = new Vector2(viewport.Width, viewport.Height) / (camera.SceneMax - min);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                foreach (T2DStaticSprite sprite in Sprites(view))
                {
                    SimpleMaterial material = sprite.Material as SimpleMaterial;
                    Texture2D texture = material == null ? null : material.Texture.Instance as Texture2D;
                    if (texture == null)
                        continue;
                    Vector2 topLeft = (sprite.Position - sprite.Size / 2 - min) * scale;
                    Vector2 size = sprite.Size * scale;
                    SpriteEffects effects = (sprite.FlipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None)
                        | (sprite.FlipY ? SpriteEffects.FlipVertically : SpriteEffects.None);
                    spriteBatch.Draw(texture, new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)size.X, (int)size.Y),
                        null, Color.White, 0, Vector2.Zero, effects, 0);
                }
                spriteBatch.End();
            }
        }

        /// <summary>
        /// The views with a camera, back to front, each followed by its child views.
        /// </summary>
        private List<GUISceneview> Views()
        {
            List<GUISceneview> views = new List<GUISceneview>();
            AddViews(this, views);
            return views;
        }

        private static void AddViews(TorqueFolder folder, List<GUISceneview> views)
        {
            foreach (TorqueObject obj in folder.Objects.ToArray())
            {
                GUISceneview view = obj as GUISceneview;
                if (view == null)
                    continue;
                if (view.Camera != null && view.Camera.SceneGraph != null && view.Camera.SceneGraph.Folder != null)
                    views.Add(view);
                AddViews(view, views);
            }
        }

        private static List<T2DStaticSprite> Sprites(GUISceneview view)
        {
            List<T2DStaticSprite> sprites = new List<T2DStaticSprite>();
            foreach (T2DStaticSprite sprite in view.Camera.SceneGraph.Folder.Itr<T2DStaticSprite>(true))
            {
                if (sprite.Visible && sprite.Material != null)
                    sprites.Add(sprite);
            }
            return sprites;
        }
    }
}
