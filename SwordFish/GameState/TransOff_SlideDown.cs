/*
 * Slides every scene camera of a stopping gamestate by one camera height along Y over the
 * transition. Setup records each camera's start and target positions, ProcessTick interpolates Y
 * by progression, and OnCompleted snaps to the targets.
 */
namespace SwordFish.GameState
{
    public class TransOff_SlideDown : TransitionOff
    {
        protected CameraSlideTransitionInfo[] _cameras;

        public TransOff_SlideDown(float duration, TransitionData data, Gamestate gamestate, GamestateParams param)
            : base(duration, data, gamestate, param)
        {
        }

        public override void Setup()
        {
            base.Setup();

            // Start is the current position, and the target lowers Y by the extent height, e.g. Y
            // 100 with a height of 60 gives a target Y of 40.
            System.Collections.Generic.List<RenveBex.Torque.T2D.T2DSceneCamera> cameras = _gamestate.GetSceneCameras();
            _cameras = new CameraSlideTransitionInfo[cameras.Count];

            for (int i = 0; i < cameras.Count; i++)
            {
                _cameras[i] = new CameraSlideTransitionInfo();
                _cameras[i].Camera = cameras[i];
                _cameras[i].StartPos = cameras[i].Position;
                _cameras[i].TargetPos = new Microsoft.Xna.Framework.Vector2(
                    _cameras[i].StartPos.X, _cameras[i].StartPos.Y - _cameras[i].Camera.Extent.Y);
            }
        }

        protected override void ProcessTick(float dt, float progression)
        {
            base.ProcessTick(dt, progression);

            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraSlideTransitionInfo entry = _cameras[i];

                // X stays fixed because target X equals start X; at progression 0.5 the example
                // camera sits at Y 70.
                entry.Camera.Position = new Microsoft.Xna.Framework.Vector2(
                    entry.TargetPos.X, Microsoft.Xna.Framework.MathHelper.Lerp(
                    entry.StartPos.Y, entry.TargetPos.Y, progression));
            }
        }

        public override void OnCompleted()
        {
            base.OnCompleted();
            
            // Snapping to the target makes the final position independent of the last progression
            // value.
            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraSlideTransitionInfo entry = _cameras[i];
                entry.Camera.Position = entry.TargetPos;
            }
        }
    }
}
