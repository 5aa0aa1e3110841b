/*
 * Off-transition that, after the base tick, removes its gamestate from the canvas on every
 * processed tick, whatever the progression.
 */
using RenveBex.Torque.Core;
using SwordFish.GameUtil;

namespace SwordFish.GameState
{
public class TransOff_Instant : TransitionOff
{
	public TransOff_Instant(float duration,
		TransitionData data,
		Gamestate gamestate,
		GamestateParams param)
		: base(duration, data, gamestate, param)
	{
	}

	protected override void ProcessTick(float dt, float progression)
	{
		base.ProcessTick(dt, progression);
		_gamestate.RemoveFromCanvas();
	}
}

}
