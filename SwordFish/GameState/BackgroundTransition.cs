/*
 * Base for effects that run while a gamestate moves into or out of the background: the On
 * callbacks switch the state, and Tick forwards each frame to the matching Process hook along with
 * the last value written to Progression.
 */
namespace SwordFish.GameState
{

public abstract class BackgroundTransition
{
	/// <summary>
	/// States follow the order Nop, ToBackground, Idle, FromBackground and back to Nop; Tick does
	/// nothing in Nop.
	/// </summary>
	public enum EnumState { Nop, Idle, FromBackground, ToBackground }

	protected Gamestate _gamestate;
	protected EnumState _state = EnumState.Nop;
	protected float _progression = 0.0f;

	public float Progression
	{
		set { _progression = value; }
	}

	public BackgroundTransition(Gamestate gamestate)
	{
		_gamestate = gamestate;
	}

	public virtual void Tick(float dt)
	{
		switch (_state) {
			case EnumState.Idle:
				Process_Idle(dt);
				break;
			case EnumState.FromBackground:
				Process_FromBackground(dt, _progression);
				break;
			case EnumState.ToBackground:
				Process_ToBackground(dt, _progression);
				break;
		}
	}

	protected virtual void Process_ToBackground(float dt, float progression) { }
	protected virtual void Process_FromBackground(float dt, float progression) { }

	public virtual void OnStartedToBackground()
	{
		_state = EnumState.ToBackground;
	}

	public virtual void OnStartedFromBackground()
	{
		_state = EnumState.FromBackground;
	}

	public virtual void OnCompletedToBackground()
	{
		_state = EnumState.Idle;
	}

	public virtual void OnCompletedFromBackground()
	{
		_state = EnumState.Nop;
	}

	/// <summary>
	/// Cancellation leaves _state unchanged and only notifies the gamestate.
	/// </summary>
	public virtual void OnCancelledToBackground()
	{
		_gamestate.OnTransitionToBackgroundCancelled();
	}

	public virtual void OnCancelledFromBackground()
	{
		_gamestate.OnTransitionFromBackgroundCancelled();
	}

	protected virtual void Process_Idle(float dt)
	{
	}

	public virtual void Setup()
	{
	}

	public virtual void TearDown()
	{
	}
}

}
