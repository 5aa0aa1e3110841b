/*
 * Stores a duration and creates a new TransOff_SlideRight transition per call for the given
 * gamestate and parameters, passing itself as data.
 */
namespace SwordFish.GameState
{
    public class TransOff_SlideRight_Data : TransitionData
    {
        public TransOff_SlideRight_Data(float duration)
        {
            Duration = duration;
        }

        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
        {
            return new TransOff_SlideRight(Duration, this, gamestate, param);
        }
    }
}
