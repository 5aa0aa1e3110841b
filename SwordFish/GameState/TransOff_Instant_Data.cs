/*
 * Factory that builds a TransOff_Instant with this data's Duration for the given gamestate and
 * parameters.
 */
using RenveBex.Torque.Core;

namespace SwordFish.GameState
{
public class TransOff_Instant_Data : TransitionData
{
	public override Transition CreateTransitionInstance(Gamestate gamestate,
		GamestateParams param)
	{
		return new TransOff_Instant(this.Duration, this, gamestate, param);
	}
}

}
