/*
 * Transition data whose background transition is a BGTNone bound to the gamestate that
 * TransitionToBackgroundData recorded.
 */
namespace SwordFish.GameState
{
public class BGTNoneData : TransitionToBackgroundData
{
	public BGTNoneData(float duration)
		: base(duration)
	{
	}

	public override BackgroundTransition CreateBackgroundTransitionInstance()
	{
		return new BGTNone(_gamestate);
	}
}

}
