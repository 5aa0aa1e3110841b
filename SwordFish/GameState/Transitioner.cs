/*
 * Runs one switch between gamestates, in which one state transitions on while any number
 * transition off. Setup chooses TransitionData for each state, falling back to default keys, then
 * creates the transitions as pending and gives each a start delay; it must run before Tick, which
 * reads those delays. Each Tick starts the pending transitions whose delay has passed, advances
 * the active ones and files finished ones as completed, and returns false once none are pending or
 * active. Teardown cancels whatever is still running.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using SwordFish.GameUtil;

namespace SwordFish.GameState
{

public class Transitioner
{
	#region Properties

	public Gamestate GamestateOn
	{
		get { return _gamestateOn; }
	}

	public Gamestate[] GamestatesOff
	{
		get { return _gamestatesOff; }
	}

	#endregion

	#region Members

	protected Gamestate _gamestateOn = null;
	protected Gamestate[] _gamestatesOff = null;
	protected GamestateParams _param = null;
	protected List<float> _delays = null;
	protected float _elapsedTime = 0.0f;
	
	/// <summary>
	/// Maps each gamestate to its transition so the Cancel methods can find it, whichever list it
	/// is in.
	/// </summary>
	protected Dictionary<Gamestate, Transition> _transitionLookup = 
		new Dictionary<Gamestate, Transition>();
	protected List<Transition> _pendingTransitions = new List<Transition>();
	protected List<Transition> _activeTransitions = new List<Transition>();
	protected List<Transition> _completedTransitions = new List<Transition>();
	/// <summary>
	/// Cancelled transitions are torn down when cancelled, so Teardown only clears this list.
	/// </summary>
	protected List<Transition> _cancelledTransitions = new List<Transition>();

	#endregion

	#region Constructors

	public Transitioner(Gamestate gamestateOn, Gamestate[] gamestatesOff, 
		GamestateParams param)
	{
		_gamestateOn = gamestateOn;
		_gamestatesOff = gamestatesOff;
		_param = param;
	}

	#endregion

	#region Virtual members

	/// <summary>
	/// Process transitions.
	/// </summary>
	/// <param name="dt">elapsed time</param>
	/// <returns>false, if all transitions are done.</returns>
	public virtual bool Tick(float dt)
	{
		// Delays are measured from the first Tick, not from each other: delays 0 and 0.5 with dt
		// 0.3 start the first transition on tick one and the second on tick two, at 0.6.
		_elapsedTime += dt;

		// _delays[i] is the delay of the i-th pending transition; both lose an entry together.
		if (_pendingTransitions.Count != 0) {
			for (int i = 0; i < _pendingTransitions.Count; i++) {
				if (_elapsedTime >= _delays[i]) {
					StartTransition(i);
					// StartTransition removed entry i, so the next entry has shifted into i and
					// must be checked again.
					i--;
				}
			}
		}

		// Runs after the start loop, so a transition started in this call is also ticked in this
		// call.
		for (int i = 0; i < _activeTransitions.Count; i++) {
            // if a transition is complete...
			if (!_activeTransitions[i].Tick(dt)) {
				TransitionCompleted(i);
				i--;
			}
        }

		// return true, if there are still transitions running.
		return !(_activeTransitions.Count + _pendingTransitions.Count == 0);
	}
	/// <summary>
	/// Moves a pending transition to active and drops its delay at the same index, keeping _delays
	/// aligned with _pendingTransitions.
	/// </summary>
	protected virtual void StartTransition(int pendingTransitionIndex)
	{
		Transition t = _pendingTransitions[pendingTransitionIndex];
		_activeTransitions.Add(t);
		_pendingTransitions.Remove(t);
		_delays.RemoveAt(pendingTransitionIndex);
		t.OnStarted();
	}

	protected virtual void TransitionCompleted(int activeTransitionIndex)
	{
		Transition t = _activeTransitions[activeTransitionIndex];
		t.OnCompleted();
		_completedTransitions.Add(t);
		_activeTransitions.Remove(t);
	}

	/// <summary>
	/// Remove from both pending and active transitions
	/// </summary>
	/// <param name="transition">transition to remove</param>
	/// <returns>false, if the gamestate was not active or pending</returns>
	protected virtual bool CancelTransition(Transition transition)
	{
		// A transition that has already completed is in neither list, so nothing happens and false
		// is returned.
		if (_activeTransitions.Contains(transition)) {
			transition.OnCancelled();
			transition.Teardown();
			_cancelledTransitions.Add(transition);
			_activeTransitions.Remove(transition);
			return true;
		} else if (_pendingTransitions.Contains(transition)) {
			transition.OnCancelled();
			transition.Teardown();
			_cancelledTransitions.Add(transition);
			// The delay is removed first because IndexOf needs the transition still in the pending
			// list.
			_delays.RemoveAt(_pendingTransitions.IndexOf(transition));
			_pendingTransitions.Remove(transition);
			return true;
		}
		return false;
	}

	public virtual void Setup()
	{
		TransitionInfo transInfo = GetTransitionInfo();
		TransitionData[] transData = GetTransitionData(transInfo);
		InitializeTransitions(transData);
		InitializeTransitionDelays(transInfo);
	}

	protected virtual void InitializeTransitionDelays(TransitionInfo transInfo)
	{
		// Transitions without a delay of their own take the last one given.
		_delays = new List<float>(transInfo.Delays);
		// Example: Delays {0, 0.2} with four pending transitions becomes {0, 0.2, 0.2, 0.2}; extra
		// delays beyond the count stay at the end.
		while (_delays.Count < _pendingTransitions.Count)
			_delays.Add(_delays[_delays.Count - 1]);
	}

	protected virtual void InitializeTransitions(TransitionData[] transData)
	{
		// data[i] pairs with states[i]: the on state first, then the off states in their given
		// order.
		List<Gamestate> states = new List<Gamestate>(_gamestatesOff.Length + 1);
		states.Add(_gamestateOn);
		states.AddRange(_gamestatesOff);

		for (int i = 0; i < transData.Length; i++) {
			_pendingTransitions.Add(transData[i].CreateTransitionInstance(states[i], _param));
			// A gamestate appearing twice makes Dictionary.Add throw ArgumentException.
			_transitionLookup.Add(states[i], _pendingTransitions[i]);
		}

		for (int i = 0; i < _pendingTransitions.Count; i++) {
			_pendingTransitions[i].Setup();
		}
	}

	/// <summary>
	/// Return keyword/ transition pairs by reading the array, and if the transition
	/// is not found, look for defaults.
	/// </summary>
	protected virtual TransitionData[] GetTransitionData(TransitionInfo transInfo)
	{
		TransitionData[] data = new TransitionData[_gamestatesOff.Length + 1];
		// The on state falls back to "DefaultFromBg" when GamestateManager reports it already
		// active, otherwise to "DefaultOn".
		data[0] = _gamestateOn.GetSupportedTransition(transInfo.TransitionOn);
		if (data[0] == null) {
			if (GameUtil.SwordFishGame.GamestateManager.IsActive(_gamestateOn)) {
				data[0] = _gamestateOn.GetSupportedTransition("DefaultFromBg");
			} else {
				data[0] = _gamestateOn.GetSupportedTransition("DefaultOn");
			}
		}

		for (int i = 0; i < _gamestatesOff.Length; i++) {
			// off-transitions are optional. Either one, or one for each state may be defined
			if (transInfo.TransitionsOff.Length == 1) {
				// With a single off name such as {"Fade"}, every off state looks up "Fade";
				// otherwise the i-th name goes to the i-th state.
				data[i+1] = _gamestatesOff[i].GetSupportedTransition(transInfo.TransitionsOff[0]);
			} else {
				data[i+1] = _gamestatesOff[i].GetSupportedTransition(transInfo.TransitionsOff[i]);
			}
			if (data[i+1] == null) {
				// Active off states fall back to "DefaultToBg", inactive ones to "DefaultOff".
				if (GameUtil.SwordFishGame.GamestateManager.IsActive(_gamestatesOff[i])) {
					data[i+1] = _gamestatesOff[i].GetSupportedTransition("DefaultToBg");
				} else {
					data[i+1] = _gamestatesOff[i].GetSupportedTransition("DefaultOff");
				}
			}
		}

		return data;
	}

	protected virtual TransitionInfo GetTransitionInfo()
	{
		// Tries the most specific match first: the on state with all off states, then with only
		// the first off state, or with null when there are none.
		TransitionInfo info = SwordFish.GameUtil.SwordFishGame.GamestateManager.GetTransitionInfoFor(_gamestateOn, _gamestatesOff);
		if (info == null) {
			info = SwordFishGame.GamestateManager.GetTransitionInfoFor(_gamestateOn, _gamestatesOff.Length == 0 ? null : _gamestatesOff[0]);
		}
		if (info == null) {
			// Last resort: no on name, one null off name and a single zero delay, which
			// InitializeTransitionDelays repeats for every transition, so all of them start on the
			// first Tick.
			info = new TransitionInfo(null, new string[] {null}, new float[]{0f});
		}
		return info;
	}

	public virtual void Teardown()
	{
		for (int i = 0; i < _completedTransitions.Count; i++) {
			_completedTransitions[i].Teardown();
		}
		_completedTransitions.Clear();

		// Transitions still running or waiting get OnCancelled before Teardown, as in
		// CancelTransition.
		for (int i = 0; i < _activeTransitions.Count; i++) {
			_activeTransitions[i].OnCancelled();
			_activeTransitions[i].Teardown();
		}
		_activeTransitions.Clear();

		for (int i = 0; i < _pendingTransitions.Count; i++) {
			_pendingTransitions[i].OnCancelled();
			_pendingTransitions[i].Teardown();
		}
		_pendingTransitions.Clear();

		_cancelledTransitions.Clear();

		_transitionLookup.Clear();
	}

	public virtual bool HasTransitionOff(Gamestate gs)
	{
		for (int i = 0; i < _gamestatesOff.Length; i++) {
			if (_gamestatesOff[i] == gs) {
				return true;
			}
		}
		return false;
	}

	public virtual bool HasTransitionOn(Gamestate gs)
	{
		return _gamestateOn == gs;
	}

	public virtual bool CancelTransitioningOff(Gamestate gs)
	{
		if (gs == null) {
			return false;
		}

		// Returns true whenever gs is one of the off states, even when its transition had already
		// completed and nothing was cancelled.
		if (HasTransitionOff(gs)) {
			CancelTransition(_transitionLookup[gs]);
			return true;
		}

		return false;
	}

	public virtual bool CancelTransitioningOn(Gamestate gs)
	{
		if (gs == null) {
			return false;
		}

		if (HasTransitionOn(gs)) {
			CancelTransition(_transitionLookup[gs]);
			return true;
		}

		return false;
	}

	public virtual bool CancelTransitioningOn()
	{
		return CancelTransitioningOn(_gamestateOn);
	}

	#endregion

} // class Transitioner

} // namespace SwordFish.GameState
