using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SwordFish.Graphics
{
    /// <summary>
    /// A Width x Height area in the top-left corner of a pooled render target, which may be larger.
    /// Get one from LRTPool.AcquireLRT and hand it back with LRTPool.ReleaseLRT.
    /// </summary>
    public class LogicalRenderTexture
    {
        private RenderTarget2D _renderTarget;
        private Texture2D _texture;
        private int _width;
        private int _height;

        internal LogicalRenderTexture(RenderTarget2D renderTarget, int width, int height)
        {
            _renderTarget = renderTarget;
            _width = width;
            _height = height;
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        /// <summary>
        /// The target to draw into; only Region of it belongs to this texture.
        /// </summary>
        public RenderTarget2D RenderTarget
        {
            get { return _renderTarget; }
        }

        /// <summary>
        /// Null until ResolveTexture is called.
        /// </summary>
        public Texture2D Texture
        {
            get { return _texture; }
        }

        /// <summary>
        /// The part of Texture that holds the drawn contents.
        /// </summary>
        public Rectangle Region
        {
            get { return new Rectangle(0, 0, _width, _height); }
        }

        /// <summary>
        /// Makes the drawn contents readable as Texture. Call it once the target is no longer set
        /// on the device.
        /// </summary>
        public void ResolveTexture()
        {
            _texture = _renderTarget;
        }
    }
}
