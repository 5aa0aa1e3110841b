/*
 * Stores a duration and creates a new TransOn_SlideRight transition per call for the given
 * gamestate and parameters, passing itself as data.
 */
namespace SwordFish.GameState
{
    public class TransOn_SlideRight_Data : TransitionData
    {
        public TransOn_SlideRight_Data(float duration)
        {
            Duration = duration;
        }

        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
        {
            return new TransOn_SlideRight(Duration, this, gamestate, param);
        }
    }
}
