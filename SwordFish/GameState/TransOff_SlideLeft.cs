/*
 * Slides a gamestate's scene cameras one extent to the right, so the visible content moves off to
 * the left. Setup records each camera's start and target positions, ProcessTick interpolates only
 * X by progression, and OnCompleted places each camera on its target.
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
  public class TransOff_SlideLeft : TransitionOff
  {
    protected CameraSlideTransitionInfo[] _cameras;

    public TransOff_SlideLeft(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) : base(duration, data, gamestate, param)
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
        _cameras[i].StartPos = cameras[i].Position;
        // A camera at (100, 50) with extent width 640 targets (740, 50).
        _cameras[i].TargetPos = new Vector2(_cameras[i].StartPos.X + _cameras[i].Camera.Extent.X, _cameras[i].StartPos.Y);
      }
    }

    protected override void ProcessTick(float dt, float progression)
    {
      base.ProcessTick(dt, progression);

      for (int i = 0; i < _cameras.Length; i++)
      {
        CameraSlideTransitionInfo cam = _cameras[i];
        // With the numbers above, progression 0.5 gives x = 420; Y stays at its start value
        // because the target shares it.
        cam.Camera.Position = new Vector2(MathHelper.Lerp(cam.StartPos.X, cam.TargetPos.X, progression), cam.TargetPos.Y);
      }
    }

    public override void OnCompleted()
    {
      base.OnCompleted();

      for (int i = 0; i < _cameras.Length; i++)
      {
        CameraSlideTransitionInfo cam = _cameras[i];
        // Snapping to the target makes the final position exact whatever progression the last tick
        // reached.
        cam.Camera.Position = cam.TargetPos;
      }
    }
  }
}
