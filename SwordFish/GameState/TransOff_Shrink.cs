using System.Collections.Generic;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GameState
{
    /// <summary>
    /// Zooms a gamestate's cameras down to one hundredth of their zoom and then takes the gamestate
    /// off the canvas.
    /// </summary>
    public class TransOff_Shrink : TransitionOff
    {
        /// <summary>
        /// The cameras to translate.
        /// </summary>
        protected CameraGrowShrinkTransitionInfo[] _cameras;

        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="duration"></param>
        public TransOff_Shrink(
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
            // The start zoom is captured at setup; a zoom of 1 gives a target of 0.01.
            base.Setup();

            // Get the cameras.
            List<T2DSceneCamera> cameraList = _gamestate.GetSceneCameras();

            // Allocate the translation structures.
            _cameras = new CameraGrowShrinkTransitionInfo[cameraList.Count];

            // Now fill in the target positions for the translation.
            for (int i = 0; i < cameraList.Count; i++)
            {
                // Save the info structure.
                _cameras[i] = new CameraGrowShrinkTransitionInfo();
                _cameras[i].Camera = cameraList[i];
                _cameras[i].StartZoom = cameraList[i].Zoom;
                _cameras[i].TargetZoom = _cameras[i].StartZoom * 0.01f;
            }
        }

        /// <summary>
        /// Tick the transition off.
        /// </summary>
        /// <param name="dt"></param>
        protected override void ProcessTick(float dt, float progression)
        {
            // This uses Util.SqerpInverse, while the grow transition uses Util.Sqerp.
            base.ProcessTick(dt, progression);

            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraGrowShrinkTransitionInfo transInfo = _cameras[i];

                // Just move the camera's zoom.
                transInfo.Camera.Zoom = Util.SqerpInverse(
                    transInfo.StartZoom,
                    transInfo.TargetZoom,
                    progression);
            }
        }

        /// <summary>
        /// OnCompleted
        /// </summary>
        public override void OnCompleted()
        {
            // The final zoom is not restored here, so cameras keep the shrunken zoom after
            // removal.
            base.OnCompleted();

            // Remove the gamestate from rendering.
            _gamestate.RemoveFromCanvas();
        }
    }
}
