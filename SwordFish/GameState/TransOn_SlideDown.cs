/*
 * Slides a starting gamestate's cameras into place from one camera height away along Y. Setup
 * records each camera's current position as its target. OnStarted adds the state to the canvas and
 * moves the cameras to the offset start. ProcessTick interpolates back, and OnCompleted snaps to
 * the targets.
 */
namespace SwordFish.GameState
{
    public class TransOn_SlideDown : TransitionOn
    {
        protected CameraSlideTransitionInfo[] _cameras;

        public TransOn_SlideDown(float duration, TransitionData data, Gamestate gamestate, GamestateParams param)
            : base(duration, data, gamestate, param)
        {
        }

        public override void Setup()
        {
            base.Setup();

            System.Collections.Generic.List<RenveBex.Torque.T2D.T2DSceneCamera> cameras = _gamestate.GetSceneCameras();
            _cameras = new CameraSlideTransitionInfo[cameras.Count];

            for (int i = 0; i < cameras.Count; i++)
            {
                _cameras[i] = new CameraSlideTransitionInfo();
                _cameras[i].Camera = cameras[i];
                // StartPos is filled in OnStarted, so ProcessTick relies on OnStarted having
                // already run.
                _cameras[i].TargetPos = cameras[i].Position;
            }
        }

        public override void OnStarted()
        {
            base.OnStarted();

            _gamestate.AddToCanvas();

            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraSlideTransitionInfo entry = _cameras[i];

                // The start raises Y by the extent height: a target Y of 40 with a height of 60
                // starts at 100 and reaches 70 at progression 0.5.
                entry.StartPos = new Microsoft.Xna.Framework.Vector2(entry.TargetPos.X, entry.TargetPos.Y + entry.Camera.Extent.Y);
                entry.Camera.Position = entry.StartPos;
            }
        }

        protected override void ProcessTick(float dt, float progression)
        {
            base.ProcessTick(dt, progression);

            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraSlideTransitionInfo entry = _cameras[i];

                entry.Camera.Position = new Microsoft.Xna.Framework.Vector2(entry.TargetPos.X, Microsoft.Xna.Framework.MathHelper.Lerp(entry.StartPos.Y, entry.TargetPos.Y, progression));
            }            
        }

        public override void OnCompleted()
        {
            base.OnCompleted();

            // Cameras end exactly at their recorded positions, whatever progression the last tick
            // used.
            for (int i = 0; i < _cameras.Length; i++)
            {
                CameraSlideTransitionInfo entry = _cameras[i];
                entry.Camera.Position = entry.TargetPos;
            }        
        }
    }
}
