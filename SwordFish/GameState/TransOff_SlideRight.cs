using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SwordFish.GameState
{
    /// <summary>
    /// Slides a gamestate's cameras left by one view width, moving the scene out of sight to the
    /// left.
    /// </summary>
    public class TransOff_SlideRight : TransitionOff
    {
        /// <summary>
        /// The cameras to translate.
        /// </summary>
        protected CameraSlideTransitionInfo[] _cameras;

        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="duration"></param>
        public TransOff_SlideRight(
            float duration,
            TransitionData data,
            Gamestate gamestate,
            GamestateParams param)
            :
            base(duration, data, gamestate, param)
        {
        }

        /// <summary>
        /// Setup the transition info.
        /// </summary>
        public override void Setup()
        {
            // Start and target are both fixed at setup, so a camera moved after Setup snaps back
            // to the recorded start on the first tick.
            base.Setup();

            // Get the cameras.
            List<T2DSceneCamera> cameraList = _gamestate.GetSceneCameras();

            // Allocate the translation structures.
            _cameras = new CameraSlideTransitionInfo[cameraList.Count];

            // Now fill in the target positions for the translation.
            for (int i = 0; i < cameraList.Count; i++)
            {
                // Save the info structure.
                _cameras[i] = new CameraSlideTransitionInfo();
                _cameras[i].Camera = cameraList[i];
                // The current position is the start; with StartPos.X = 400 and Extent.X = 800 the
                // target X is -400.
                _cameras[i].StartPos = cameraList[i].Position;

                // Translate it left by its entire width off the screen.
                _cameras[i].TargetPos = new Vector2(
                    _cameras[i].StartPos.X - _cameras[i].Camera.Extent.X,
                    _cameras[i].StartPos.Y);
            }
        }
       
        /// <summary>
        /// Tick the transition off.
        /// </summary>
        /// <param name="dt"></param>
        protected override void ProcessTick(float dt, float progression)
        {
            // Y is held at TargetPos.Y, which equals StartPos.Y, so only X changes.
            base.ProcessTick(dt, progression);

            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraSlideTransitionInfo transInfo = _cameras[i];

                // Just move the camera's position.
                transInfo.Camera.Position = new Vector2(
                    MathHelper.Lerp(transInfo.StartPos.X, transInfo.TargetPos.X, progression),
                    transInfo.TargetPos.Y);
            }
        }

        /// <summary>
        /// OnCompleted
        /// </summary>
        public override void OnCompleted()
        {
            // Unlike the shrink transition, this leaves the gamestate on the canvas with its
            // cameras off screen.
            base.OnCompleted();
            
            // Force all the cameras to their target values.
            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraSlideTransitionInfo transInfo = _cameras[i];
                transInfo.Camera.Position = transInfo.TargetPos;
            }
        }
    }
}
