using System.Collections.Generic;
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
    public class TransOff_SlideUp : TransitionOff {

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
        public TransOff_SlideUp(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) :
                               base(duration, data, gamestate, param) {
        }

        /// <summary>
        /// Called to set up this transition. This is called before the transition even starts.
        /// Called in the context of the owner gamestate's <see cref="Gamestate.StateSwitch"/>
        /// method.
        /// </summary>
        public override void Setup() {
            base.Setup();

            List<T2DSceneCamera> sceneCameras = _gamestate.GetSceneCameras();
            _cameras = new CameraSlideTransitionInfo[sceneCameras.Count];
            for (int i=0; i <sceneCameras.Count; i++) {
                _cameras[i] = new CameraSlideTransitionInfo();
                _cameras[i].Camera = sceneCameras[i];
                // The current position becomes the start, so the slide begins from wherever the
                // camera is when the transition is set up.
                _cameras[i].StartPos = sceneCameras[i].Position;
                // The target is one camera height further along Y. For example, a start Y of 0
                // with an extent Y of 720 gives a target Y of 720, taking the view fully off
                // screen.
                _cameras[i].TargetPos = new Vector2(_cameras[i].StartPos.X, _cameras[i].StartPos.Y + _cameras[i].Camera.Extent.Y);
            }
        }

        #region Life cycle methods.

        protected override void ProcessTick(float dt, float progression) {
            base.ProcessTick(dt, progression);
            for (int i=0; i<_cameras.Length; i++) {
                CameraSlideTransitionInfo camInfo = _cameras[i];
                // X is held at the target and only Y follows the progression, the same stepping
                // used by the slide-on transition.
                camInfo.Camera.Position = new Vector2(camInfo.TargetPos.X, MathHelper.Lerp(camInfo.StartPos.Y, camInfo.TargetPos.Y, progression));
            }
        }

        public override void OnCompleted() {
            base.OnCompleted();

            for (int i=0; i<_cameras.Length; i++) {
                CameraSlideTransitionInfo camInfo = _cameras[i];
                // Leaves each camera at the off-screen position when the transition completes;
                // nothing here moves it back.
                camInfo.Camera.Position = camInfo.TargetPos;
            }
        }
        
        #endregion
    }
}
