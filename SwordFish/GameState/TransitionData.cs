/*
 * Holds a transition's duration and builds a new Transition for a gamestate and params on each
 * request; Gamestate keeps these by name.
 */
namespace SwordFish.GameState
{
    /// <summary>
    /// Base class for transition data. 
    /// </summary>
    public abstract class TransitionData
    {
        protected float _duration;
        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public abstract Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param);

    }
}
