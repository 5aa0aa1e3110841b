/*
 * Transition data that builds a TransitionToBackground and records the gamestate it was built for,
 * so subclasses can create their background transition for it.
 */
namespace SwordFish.GameState
{
public abstract class TransitionToBackgroundData : TransitionData
{
	protected Gamestate _gamestate;

	public TransitionToBackgroundData(float duration)
	{
		Duration = duration;
	}

	public override Transition CreateTransitionInstance(Gamestate gamestate,
		GamestateParams param)
	{
		// Subclasses reading _gamestate get null until this has run, and each later call replaces
		// it.
		_gamestate = gamestate;
		return new TransitionToBackground(Duration, this, gamestate, param);
	}

	public abstract BackgroundTransition CreateBackgroundTransitionInstance();

}

}
