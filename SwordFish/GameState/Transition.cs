/*
 * Base for timed gamestate transitions: Tick feeds ProcessTick a progress fraction and returns
 * false once the duration has passed. TransitionOn loads and initializes its gamestate in Setup,
 * forwards progress to TransitioningOn, starts the gamestate in Teardown and unloads it if
 * cancelled.
 */
namespace SwordFish.GameState
{
	public abstract class Transition
	{
		protected Gamestate _gamestate;
		protected float _duration;
		protected TransitionData _data;
		protected float _elapsedTime;
		protected GamestateParams _param;

		public Transition(float duration, TransitionData data, Gamestate gamestate, GamestateParams param)
		{
			_duration = duration;
			_data = data;
			_gamestate = gamestate;
			_param = param;
		}

		public virtual void Setup()
		{
		}

		public virtual void Teardown()
		{
		}

		public virtual void OnCancelled()
		{
			OnCompleted();
		}

		public virtual void OnStarted()
		{
		}

		public virtual void OnCompleted()
		{
		}

		/// <summary>
		/// Progress grows from 0 but reaches 1.0 only on the final call. Example: duration 0.5 and
		/// dt 0.2 give 0, 0.4, 0.8, then 1.0 with false. A zero duration ends on the first call, so
		/// no division by zero occurs.
		/// </summary>
		public virtual bool Tick(float dt)
		{
			if (_elapsedTime >= _duration)
			{
				ProcessTick(dt, 1.0f);
				return false;
			}
			else
			{
				float progression = _elapsedTime / _duration;
				ProcessTick(dt, progression);
				_elapsedTime += dt;
				return true;
			}
		}

		protected virtual void ProcessTick(float dt, float progression)
		{

		}
	}

	// The new gamestate is transitioning on
	public abstract class TransitionOn : Transition
	{
		public TransitionOn(float duration, TransitionData data, Gamestate gamestate, GamestateParams param)
			: base(duration, data, gamestate, param)
		{

		}

		public override void Setup()
		{
			_gamestate.Load(_param);
			_gamestate.Initialize();
		}

		public override void Teardown()
		{
			_gamestate.OnStarted();
		}

		public override void OnCancelled()
		{
			_gamestate.Unload();
		}

		protected override void ProcessTick(float dt, float progression)
		{
			_gamestate.TransitioningOn(dt, progression);
		}
	}
}
