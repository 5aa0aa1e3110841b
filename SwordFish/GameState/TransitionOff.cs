/*
 * Base for transitions that take a gamestate off: Setup stops it, each tick forwards dt and
 * progression to its TransitioningOff, Teardown unloads it, and cancelling does nothing.
 */
namespace SwordFish.GameState
{
    /// <summary>
    /// Base class that transitions off a game state.
    /// </summary>
    public abstract class TransitionOff : Transition
    {
        public TransitionOff(float duration, TransitionData data, Gamestate gamestate, GamestateParams param)
            : base(duration, data, gamestate, param) 
        {
            
        }

        public override void Setup()
        {
            // Subclasses overriding Setup must call the base to stop the gamestate.
            _gamestate.OnStopped();
        }

        public override void Teardown()
        {
            _gamestate.Unload();
        }

        public override void OnCancelled()
        {
        }


        protected override void ProcessTick(float dt, float progression)
        {
            _gamestate.TransitioningOff(dt, progression);
        }
    }
}
