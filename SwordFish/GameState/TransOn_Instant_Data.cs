/*
 * Factory that builds a TransOn_Instant with this data's Duration for the given gamestate and
 * parameters.
 */
using RenveBex.Torque.Core;

namespace SwordFish.GameState
{
public class TransOn_Instant_Data : TransitionData
{
	public override Transition CreateTransitionInstance(Gamestate gamestate,
		GamestateParams param)
	{
		return new TransOn_Instant(this.Duration, this, gamestate, param);
	}
}

}
