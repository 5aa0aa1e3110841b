using Microsoft.Xna.Framework;
using RenveBex.Torque.T2D;

namespace SwordFish.GameState
{
  /// <summary>
  /// Contains camera sliding information for slide left transitions.
  /// </summary>
  public class CameraSlideTransitionInfo
  {
    /// <summary>
    /// Plain per-camera record; positions are in the camera's world units.
    /// </summary>
    public T2DSceneCamera Camera;

    public Vector2 TargetPos;

    public Vector2 StartPos;
  }
}
