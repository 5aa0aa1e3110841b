/*
 * Factory data for TransOff_SlideDown: it stores the duration and hands it, along with itself, to
 * each new instance.
 */
namespace SwordFish.GameState
{
    public class TransOff_SlideDown_Data : TransitionData
    {
        public TransOff_SlideDown_Data(float duration)
        {
            this.Duration = duration;
        }

        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param)
        {
            return new TransOff_SlideDown(this.Duration, this, gamestate, param);
        }
    }
}
