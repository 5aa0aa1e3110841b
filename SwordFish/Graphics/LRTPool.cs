using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

using RenveBex.Torque.XNA;

namespace SwordFish.Graphics
{
    /// <summary>
    /// Hands out render targets for short-lived drawing and keeps released ones for reuse, so
    /// drawing many small pieces each frame does not create a render target for every piece.
    /// </summary>
    public class LRTPool
    {
        private static LRTPool _instance;

        public static LRTPool Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LRTPool();
                return _instance;
            }
        }

        private GraphicsDevice _device;

        /// <summary>
        /// Every target the pool created, handed out or not.
        /// </summary>
        private List<RenderTarget2D> _targets = new List<RenderTarget2D>();

        /// <summary>
        /// Released targets waiting to be reused.
        /// </summary>
        private List<RenderTarget2D> _freeTargets = new List<RenderTarget2D>();

        protected LRTPool()
        {
        }

        /// <summary>
        /// Needs the graphics device, so it is called once the device exists.
        /// </summary>
        public void Init()
        {
            _device = TorqueEngineComponent.Instance.Game.GraphicsDevice;
        }

        /// <summary>
        /// Disposes every target the pool created, including those still handed out.
        /// </summary>
        public void Dispose()
        {
            foreach (RenderTarget2D target in _targets)
            {
                target.Dispose();
            }
            _targets.Clear();
            _freeTargets.Clear();
        }

        /// <summary>
        /// Reuses the smallest released target that is at least width x height, or creates one of
        /// exactly that size. The target's old contents remain until the caller clears it.
        /// </summary>
        public LogicalRenderTexture AcquireLRT(int width, int height)
        {
            RenderTarget2D best = null;
            foreach (RenderTarget2D target in _freeTargets)
            {
                if (target.Width >= width && target.Height >= height &&
                    (best == null || target.Width * target.Height < best.Width * best.Height))
                {
                    best = target;
                }
            }

            if (best != null)
            {
                _freeTargets.Remove(best);
            }
            else
            {
                best = new RenderTarget2D(_device, width, height, false, SurfaceFormat.Color, DepthFormat.None);
                _targets.Add(best);
            }

            return new LogicalRenderTexture(best, width, height);
        }

        /// <summary>
        /// Gives the texture's target back for reuse; the texture must not be used afterwards.
        /// </summary>
        public void ReleaseLRT(LogicalRenderTexture lrt)
        {
            _freeTargets.Add(lrt.RenderTarget);
        }
    }
}
