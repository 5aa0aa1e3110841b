using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;

namespace SwordFish.GameState
{
    /// <summary>
    /// Zoom info for a camera in a grow or shrink transition.
    /// </summary>
    public class CameraGrowShrinkTransitionInfo
    {
        /// <summary>
        /// Camera's zoom target value
        /// </summary>
        public float TargetZoom;
        
        /// <summary>
        /// The camera's start zoom.
        /// </summary>
        public float StartZoom;

        /// <summary>
        /// The camera itself.
        /// </summary>
        public T2DSceneCamera Camera;
    }
}
