/*
 * Holds a duration and builds a new TransOn_Grow transition for each gamestate, passing itself as
 * the transition's data.
 */
namespace SwordFish.GameState
{
    public class TransOn_Grow_Data : TransitionData
    {
        public TransOn_Grow_Data(float duration)
        {
            Duration = duration;
        }

        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
        {
            return new TransOn_Grow(Duration, this, gamestate, param);
        }
    }
}
