using System.Collections.Generic;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;

namespace SwordFish.GameState
{
    /// <summary>
    /// Slides a gamestate's cameras in from the right so the scene appears to move leftwards into
    /// view over the transition's duration.
    /// </summary>
    public class TransOn_SlideRight : TransitionOn
    {

        /// <summary>
        /// The cameras to translate.
        /// </summary>
        protected CameraSlideTransitionInfo[] _cameras;

        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="duration"></param>
        public TransOn_SlideRight(float duration, TransitionData data, Gamestate gamestate, GamestateParams param)
            :
            base(duration, data, gamestate, param)
        {
        }

        /// <summary>
        /// Setup the transition info.
        /// </summary>
        public override void Setup()
        {
            // Base setup runs first; the camera list is captured here, before OnStarted moves any
            // camera, so TargetPos holds the resting position.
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
                // The info object is a class, so later writes through transInfo update this stored
                // entry.
                _cameras[i].Camera = cameraList[i];
                // Only the current position is recorded; StartPos is derived in OnStarted from the
                // camera's extent at that moment.
                _cameras[i].TargetPos = cameraList[i].Position;
            }
        }

        /// <summary>
        /// Start the transition.
        /// </summary>
        public override void OnStarted()
        {
            // Rendering is added before the cameras are offset, so the first drawn frame already
            // shows the shifted view.
            base.OnStarted();

            // Add the gamestate rendering.
            _gamestate.AddToCanvas();

            // Now set the initial positions for the transition.
            for (int i = 0; i < _cameras.Length; i++)
            {
                // With TargetPos.X = 0 and Extent.X = 800, StartPos.X = 800, one full view width
                // to the right.
                CameraSlideTransitionInfo transInfo = _cameras[i];

                // Its position is to the right by one width.
                transInfo.StartPos = new Vector2(
                    transInfo.TargetPos.X + transInfo.Camera.Extent.X,
                    transInfo.TargetPos.Y);

                // Update its starting position.
                transInfo.Camera.Position = transInfo.StartPos;
            }
        }

        /// <summary>
        /// Tick the transition off.
        /// </summary>
        /// <param name="dt"></param>
        protected override void ProcessTick(float dt, float progression)
        {
            // Only X is interpolated; Y stays at the target, so the slide is purely horizontal.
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
        /// OnCompleted.
        /// </summary>
        public override void OnCompleted()
        {
            // Snapping to the target removes any gap left when the last tick's progression was
            // below 1.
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
