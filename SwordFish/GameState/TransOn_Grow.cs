using System.Collections.Generic;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GameState
{
    /// <summary>
    /// Zooms a gamestate's cameras from one hundredth of their resting zoom up to that zoom, so the
    /// scene grows into view.
    /// </summary>
    public class TransOn_Grow : TransitionOn
    {

        /// <summary>
        /// The cameras to translate.
        /// </summary>
        protected CameraGrowShrinkTransitionInfo[] _cameras;

        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="duration"></param>
        public TransOn_Grow(float duration, TransitionData data, Gamestate gamestate, GamestateParams param)
            :
            base(duration, data, gamestate, param)
        {
        }

        /// <summary>
        /// Setup the transition info.
        /// </summary>
        public override void Setup()
        {
            // The target zoom is read here, before OnStarted shrinks the camera.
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
                // Only the resting zoom is stored; the start zoom is derived from it in OnStarted.
                _cameras[i].TargetZoom = cameraList[i].Zoom;
            }
        }

        /// <summary>
        /// Start the transition.
        /// </summary>
        public override void OnStarted()
        {
            // The gamestate is added to the canvas before the zoom drops, so the first frame
            // already shows the tiny scene.
            base.OnStarted();

            // Add the gamestate rendering.
            _gamestate.AddToCanvas();

            // Now set the initial positions for the transition.
            for (int i = 0; i < _cameras.Length; i++)
            {
                // A target zoom of 2 gives a start zoom of 0.02; a target of 0 gives 0 for both.
                CameraGrowShrinkTransitionInfo transInfo = _cameras[i];

                // Its zoom is multiplied by almost zero.
                transInfo.StartZoom = transInfo.TargetZoom * 0.01f;

                // Update its starting zoom.
                transInfo.Camera.Zoom = transInfo.StartZoom;

                // Reapply its position.
                transInfo.Camera.Position = transInfo.Camera.Position;
            }
        }

        /// <summary>
        /// Tick the transition off.
        /// </summary>
        /// <param name="dt"></param>
        protected override void ProcessTick(float dt, float progression)
        {
            // The zoom follows Util.Sqerp from start to target rather than a straight lerp.
            base.ProcessTick(dt, progression);

            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraGrowShrinkTransitionInfo transInfo = _cameras[i];

                // Just move the camera's zoom.
                transInfo.Camera.Zoom = Util.Sqerp(
                    transInfo.StartZoom,
                    transInfo.TargetZoom,
                    progression);
            }
        }

        /// <summary>
        /// OnCompleted.
        /// </summary>
        public override void OnCompleted()
        {
            // The zoom is forced to the exact target in case the last tick ended short of full
            // progression.
            base.OnCompleted();

            // Force all the cameras to their target values.
            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraGrowShrinkTransitionInfo transInfo = _cameras[i];
                transInfo.Camera.Zoom = transInfo.TargetZoom;
            }
        }
    }
}
