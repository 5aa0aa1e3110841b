using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.T2D;
using SwordFish.GameState;
using RenveBex.Torque.Sim;
using SwordFish.GameUtil;
using RenveBex.Torque.Core;

namespace SwordFish.GameState {
    /// <summary>
    /// A <see cref="Transition"/> that slides this gamestate and all its <see cref="T2DSceneCamera"/> scene cameras upwards.
    /// </summary>
    public class TransOn_SlideUp : TransitionOn {

        /// <summary>
        /// An array of <see cref="CameraSlideTransitionInfo"/> containing information on how each camera
        /// slides through the transition.
        /// </summary>
        protected CameraSlideTransitionInfo[] _cameras;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="duration">
        /// The target duration of this transition. The actual duration could be different in case the transition
        /// is cancelled, reversed before the transitionduration has passed.
        /// </param>
        /// <param name="data">The <see cref="TransitionData"/> that created this instance.</param>
        /// <param name="gamestate">The <see cref="Gamestate"/> that is the target of this transition.</param>
        /// <param name="param">The <see cref="GamestateParams"/> that was passed in to switch to this gamestate.</param>
        public TransOn_SlideUp(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) :
                               base(duration, data, gamestate, param) {
        }

        /// <summary>
        /// Called to set up this transition. This is called before the transition even starts.
        /// Called in the context of the owner gamestate's <see cref="Gamestate.StateSwitch"/>
        /// method.
        /// </summary>
        public override void Setup() {
            base.Setup();

            // Cameras are captured once during setup; a camera added to the gamestate after this
            // point is not moved by the transition.
            List<T2DSceneCamera> sceneCameras = _gamestate.GetSceneCameras();
            _cameras = new CameraSlideTransitionInfo[sceneCameras.Count];
            for (int i=0; i <sceneCameras.Count; i++) {
                _cameras[i] = new CameraSlideTransitionInfo();
                _cameras[i].Camera = sceneCameras[i];
                // The position the camera has at setup time is treated as its resting position, so
                // the slide ends exactly where the scene was laid out.
                _cameras[i].TargetPos = sceneCameras[i].Position;
            }
        }

        #region Life cycle methods.

        /// <summary>
        /// Called when the transition starts (i.e. transitions from the <see cref="TransitionState.Pending"/> to
        /// the <see cref="TransitionState.InProgress"/> state for the first time). The owner gamestate is guaranteed
        /// to still be inactive (not shown) and any changes made in the <see cref="OnStarted"/> method before it
        /// can be shown (e.g. change position of scene cameras, resize the canvas, etc..) and these changes would
        /// not be visible to the user. This is called before any tick processing is done.
        /// </summary>
        public override void OnStarted() {
            base.OnStarted();
            // The gamestate is added to the canvas only once the cameras are about to be moved off
            // screen, so the first visible frame already shows the offset view.
            _gamestate.AddToCanvas();

            for (int i=0; i<_cameras.Length; i++) {
                CameraSlideTransitionInfo camInfo = _cameras[i];
                // Starts one camera height above the target. For example, a target Y of 0 with an
                // extent Y of 720 gives a start Y of -720, and the view then slides down into
                // place.
                camInfo.StartPos = new Vector2(camInfo.TargetPos.X, camInfo.TargetPos.Y - camInfo.Camera.Extent.Y);
                camInfo.Camera.Position = camInfo.StartPos;
            }
        }

        protected override void ProcessTick(float dt, float progression) {
            base.ProcessTick(dt, progression);
            for (int i=0; i<_cameras.Length; i++) {
                CameraSlideTransitionInfo camInfo = _cameras[i];
                // Only Y is interpolated and X stays at the target. Progression 0 gives the start
                // Y and progression 1 gives the target Y; for example, halfway from -720 to 0
                // gives -360.
                camInfo.Camera.Position = new Vector2(camInfo.TargetPos.X, MathHelper.Lerp(camInfo.StartPos.Y, camInfo.TargetPos.Y, progression));
            }
        }

        /// <summary>
        /// Called to cleanup after this transition after it has logically completed all its work. This is called
        /// before the transition is set to null. Where the transition is going is not deterministic and could be:
        /// <list type="bullet">
        /// <item>Continue to full transition-on state (usually fullyOn)</item>
        /// <item>Continue to full transition-off state (usually fullyOff)</item>
        /// <item>Continue to background state (usually background)</item>
        /// <item>Be forced to null.</item>
        /// </list>
        /// </summary>
        public override void OnCompleted() {
            base.OnCompleted();

            for (int i=0; i<_cameras.Length; i++) {
                CameraSlideTransitionInfo camInfo = _cameras[i];
                // Snaps each camera to its resting position so a cancelled or partly run slide
                // never leaves a camera offset.
                camInfo.Camera.Position = camInfo.TargetPos;
            }
        }

        #endregion
    }
}
