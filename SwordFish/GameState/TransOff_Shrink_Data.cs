/*
 * Holds a duration and builds a new TransOff_Shrink transition for each gamestate, passing itself
 * as the transition's data.
 */
namespace SwordFish.GameState
{
    public class TransOff_Shrink_Data : TransitionData
    {
        public TransOff_Shrink_Data(float duration)
        {
            Duration = duration;
        }

        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
        {
            return new TransOff_Shrink(Duration, this, gamestate, param);
        }
    }
}
