/*
 * Brings a gamestate's cameras in from one extent to the left of their resting positions. Setup
 * only records the current positions as targets. OnStarted adds the gamestate to the canvas,
 * computes each start point and moves the camera there. The offset is therefore applied when the
 * transition begins, not during Setup. ProcessTick then interpolates X back to the target, and
 * OnCompleted snaps each camera onto it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;

namespace SwordFish.GameState
{
  /// <summary>
  /// Slides sceneview cameras' view by their extent to the left.
  /// </summary>
  public class TransOn_SlideLeft : TransitionOn
  {
    protected CameraSlideTransitionInfo[] _cameras;

    public TransOn_SlideLeft(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) : base(duration, data, gamestate, param)
    {
    }

    public override void Setup()
    {
      base.Setup();

      List<T2DSceneCamera> cameras = _gamestate.GetSceneCameras();
      _cameras = new CameraSlideTransitionInfo[cameras.Count];
      for (int i = 0; i < cameras.Count; i++)
      {
        _cameras[i] = new CameraSlideTransitionInfo();
        _cameras[i].Camera = cameras[i];
        // The camera's position at Setup is where it must end up.
        _cameras[i].TargetPos = cameras[i].Position;
      }
    }

    public override void OnStarted()
    {
      base.OnStarted();

      _gamestate.AddToCanvas();

      for (int i = 0; i < _cameras.Length; i++)
      {
        CameraSlideTransitionInfo cam = _cameras[i];
        // A target of (100, 50) with extent width 640 gives a start of (-540, 50).
        cam.StartPos = new Vector2(cam.TargetPos.X - cam.Camera.Extent.X, cam.TargetPos.Y);

        cam.Camera.Position = cam.StartPos;
      }
    }

    protected override void ProcessTick(float dt, float progression)
    {
      base.ProcessTick(dt, progression);

      for (int i = 0; i < _cameras.Length; i++)
      {
        CameraSlideTransitionInfo cam = _cameras[i];
        // With the numbers above, progression 0.5 gives x = -220.
        cam.Camera.Position = new Vector2(MathHelper.Lerp(cam.StartPos.X, cam.TargetPos.X, progression), cam.TargetPos.Y);
      }
    }

    public override void OnCompleted()
    {
      base.OnCompleted();

      for (int i = 0; i < _cameras.Length; i++)
      {
        CameraSlideTransitionInfo cam = _cameras[i];
        // Snapping makes the resting position exact regardless of the last progression value.
        cam.Camera.Position = cam.TargetPos;
      }
    }
  }
}
