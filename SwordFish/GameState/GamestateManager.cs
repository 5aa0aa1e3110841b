using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GameState
{
  /// <summary>
  /// This is a pretty important piece of code.
  /// 
  /// This class manages the gamestates. It can Load and Unload specific named gamestates. 
  /// Gamestates are registered by name. It provides functionality for simple transitions from state to state,
  /// it also provides a stack for transitioning between gamestates. This class is flexible enough to allow overlapping gamestates.
  /// </summary>
  public class GamestateManager : SwordFishXNAComponent
  {
    /// <summary>
    /// Name of the gamestate that is currently being transitioned to.
    /// </summary>
    protected string _targetGamestate;

    /// <summary>
    /// Returns the top most active gamestate.
    /// </summary>
    public Gamestate TopActiveGameState
    {
      get
      {
        // The last entry of _activeGamestates is the top of the stack.
        return (_activeGamestates.Count > 0)
               ? _registeredGamestates[_activeGamestates[_activeGamestates.Count - 1]]
               : null;
      }
    }

    /// <summary>
    /// Returns the name of the top most active gamestate.
    /// </summary>
    public string TopActiveGameStateName
    {
      get
      {
        return (_activeGamestates.Count > 0)
               ? _activeGamestates[_activeGamestates.Count - 1]
               : null;
      }
    }

    /// <summary>
    /// List of registered gamestates.
    /// </summary>
    protected Dictionary<string, Gamestate> _registeredGamestates = new Dictionary<string, Gamestate>();

    /// <summary>
    /// Stack of active gamestates.
    /// </summary>
    protected List<string> _activeGamestates = new List<string>();

    /// <summary>
    /// List containing all of the active transitions.
    /// </summary>
    protected List<Transitioner> _activeTransitions = new List<Transitioner>();

    /// <summary>
    /// Maps transition info to pairs of gamestates.
    /// </summary>
    protected Dictionary<string, TransitionInfo> _transitionMap = new Dictionary<string, TransitionInfo>();

    //---------------------------------------------------------------
    // Construction

    public GamestateManager(Game game) : base(game)
    {
    }
    //---------------------------------------------------------------



    //---------------------------------------------------------------
    // Registration

    /// <summary>
    /// Registers a gamestate with the manager.
    /// </summary>
    /// <param name="name">Name of the gamestate.</param>
    /// <param name="gs">Actual gamestate.</param>
    public virtual void Register(string name, Gamestate gs)
    {
      // Registering a name twice keeps the first gamestate and skips OneTimeInit for the second.
      if (_registeredGamestates.ContainsKey(name))
      {
        return;
      }

      _registeredGamestates.Add(name, gs);
      // OneTimeInit runs once, at registration, not on each load.
      _registeredGamestates[name].OneTimeInit();
    }

    /// <summary>
    /// Removes a gamestate with the given name from registration.
    /// </summary>
    /// <param name="name">Name to unregister.</param>
    /// <returns>Returns a value indicating whether the Gamestate was removed.</returns>
    public virtual bool UnRegister(string name)
    {
      // Only the registration is removed; an active entry with this name stays on the stack.
      return _registeredGamestates.Remove(name);
    }

    /// <summary>
    /// Removes a gamestate from the registration based on its instance.
    /// </summary>
    /// <param name="gs">Gamestate to remove.</param>
    /// <returns>Returns a value indicating whether the Gamestate was removed.</returns>
    public virtual bool UnRegister(Gamestate gs)
    {
      // The loop returns right after Remove, so the dictionary is never enumerated after being
      // changed. Only the first matching entry is removed.
      foreach (KeyValuePair<string, Gamestate> pair in _registeredGamestates)
      {
        if (pair.Value == gs)
        {
          return _registeredGamestates.Remove(pair.Key);
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the name the given gamestate is registered as.
    /// </summary>
    /// <param name="gs">Gamestate to retrieve the name of.</param>
    /// <returns>Returns the name of the gamestate, or null if it is not registered.</returns>
    public virtual string GetNameOf(Gamestate gs)
    {
      foreach (KeyValuePair<string, Gamestate> pair in _registeredGamestates)
      {
        if (pair.Value == gs)
        {
          // When one instance is registered under several names, the first found in enumeration is
          // returned.
          return pair.Key;
        }
      }

      return null;
    }
    //---------------------------------------------------------------



    //---------------------------------------------------------------
    // Interface

    public Gamestate GetNamedState(string name)
    {
      Gamestate result;
      // Returns null for an unknown name instead of throwing.
      _registeredGamestates.TryGetValue(name, out result);

      return result;
    }
    //---------------------------------------------------------------

    //---------------------------------------------------------------
    // Transition mapping

    /// <summary>
    /// Registers a TransitionInfo for a gamestate pair. This allows the
    /// gamestate to provide specific transition pairs.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestateOff">Gamestate that is turning off.</param>
    /// <param name="transitionInfo">Info to use for transition set up.</param>
    public virtual void RegisterTransitionInfo(string gamestateOn, string gamestateOff, TransitionInfo transitionInfo)
    {
      // Dictionary.Add throws if the same pair is already registered.
      _transitionMap.Add(TransitionInfoMappingStringFor(gamestateOn, gamestateOff), transitionInfo);
    }

    /// <summary>
    /// Unregisters a transition info pair.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestateOff">Gamestate that is turning off.</param>
    /// <returns>Returns a value indicating whether the info has been removed.</returns>
    public virtual bool UnregisterTransitionInfo(string gamestateOn, string gamestateOff)
    {
      return _transitionMap.Remove(TransitionInfoMappingStringFor(gamestateOn, gamestateOff));
    }

    /// <summary>
    /// Registers a TransitionInfo for a gamestate pair. This allows the
    /// gamestate to provide specific transition pairs.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestatesOff">Array of gamestates that is unloaded.</param>
    /// <param name="transitionInfo">Info to use for transition set up.</param>
    public virtual void RegisterTransitionInfo(string gamestateOn, string[] gamestatesOff, TransitionInfo transitionInfo)
    {
      // The key depends on the order of gamestatesOff, so {"A","B"} and {"B","A"} are different
      // entries.
      _transitionMap.Add(TransitionInfoMappingStringFor(gamestateOn, gamestatesOff), transitionInfo);
    }

    /// <summary>
    /// Unregisters a transition info pair.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestatesOff">Gamestate that is unloaded.</param>
    /// <returns>Returns a value indicating whether the info has been removed.</returns>
    public virtual bool UnregisterTransitionInfo(string gamestateOn, string[] gamestatesOff)
    {
      return _transitionMap.Remove(TransitionInfoMappingStringFor(gamestateOn, gamestatesOff));
    }

    /// <summary>
    /// Returns the TransitionInfo of a gamestate pair.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestateOff">Gamestate that is turning off.</param>
    /// <returns>Registered Transition info.</returns>
    public virtual TransitionInfo GetTransitionInfoFor(string gamestateOn, string gamestateOff)
    {
      TransitionInfo info;
      _transitionMap.TryGetValue(TransitionInfoMappingStringFor(gamestateOn, gamestateOff), out info);

      return info;
    }

    /// <summary>
    /// Returns the TransitionInfo of a gamestate pair.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestatesOff">Gamestate that is unloaded.</param>
    /// <returns>Registered Transition info.</returns>
    public virtual TransitionInfo GetTransitionInfoFor(string gamestateOn, string[] gamestatesOff)
    {
      TransitionInfo info;
      _transitionMap.TryGetValue(TransitionInfoMappingStringFor(gamestateOn, gamestatesOff), out info);

      return info;
    }

    protected virtual string TransitionInfoMappingStringFor(string gamestateOn, string gamestateOff)
    {
      // A single name gives "on/off"; this equals the array form with one element, so both
      // overloads share keys.
      return gamestateOn + "/" + gamestateOff;
    }

    /// <summary>
    /// Returns the TransitionInfo of a gamestate pair.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestateOff">Gamestate that is turning off.</param>
    /// <returns>Registered Transition info.</returns>
    public virtual TransitionInfo GetTransitionInfoFor(Gamestate gamestateOn, Gamestate gamestateOff)
    {
      // Unregistered gamestates map to null names and yield a key such as "menu/".
      return GetTransitionInfoFor(GetNameOf(gamestateOn), GetNameOf(gamestateOff));
    }

    /// <summary>
    /// Returns the TransitionInfo of a gamestate pair.
    /// </summary>
    /// <param name="gamestateOn">Gamestate that is turning on.</param>
    /// <param name="gamestatesOff">Gamestate that is unloaded.</param>
    /// <returns>Registered Transition info.</returns>
    public virtual TransitionInfo GetTransitionInfoFor(Gamestate gamestateOn, Gamestate[] gamestatesOff)
    {
      string turningOn = GetNameOf(gamestateOn);
      string[] turnsOff = new string[gamestatesOff.Length];
      for (int i = 0; i < gamestatesOff.Length; i++)
      {
        turnsOff[i] = GetNameOf(gamestatesOff[i]);
      }

      return GetTransitionInfoFor(turningOn, turnsOff);
    }

    protected virtual string TransitionInfoMappingStringFor(string gamestateOn, string[] gamestatesOff)
    {
      // Example: "game" over {"menu","hud"} gives "game/menu+hud"; an empty array gives "game/".
      string result = gamestateOn + "/";
      if (gamestatesOff.Length > 0)
      {
        result += gamestatesOff[0];
        for (int i = 1; i < gamestatesOff.Length; i++)
        {
          result += "+" + gamestatesOff[i];
        }
      }

      return result;
    }
    //---------------------------------------------------------------



    //---------------------------------------------------------------
    // Main Gamestate Handling

    /// <summary>
    /// Loads a named gamestate and replaces top most gamestate.
    /// </summary>
    /// <param name="gamestateName"></param>
    /// <param name="param">Gamestate parameters.</param>
    public virtual void Load(string gamestateName, GamestateParams param)
    {
      // Unknown names are ignored and the stack is left as is.
      if (!_registeredGamestates.ContainsKey(gamestateName))
      {
        return;
      }

      if (param == null)
      {
        param = new GamestateParams();
      }

      // Recorded before the stack changes, so it names the state being replaced.
      param.PreviousGamestate = TopActiveGameStateName;

      string gamestateToLoad = gamestateName;
      string[] gamestatesToUnload = (TopActiveGameStateName != null)
                                  ? new string[] { TopActiveGameStateName }
                                  : new string[0];
      if (TopActiveGameStateName != null)
      {
        // The replaced state leaves the stack now; the new one is pushed only when its transition
        // completes in ProcessUpdate.
        _activeGamestates.RemoveAt(_activeGamestates.Count - 1);
      }

      AddTransition(gamestateToLoad, gamestatesToUnload, param);
    }

    /// <summary>
    /// Loads a named gamestate on top of the topmost gamestate.
    /// </summary>
    /// <param name="gamestateName"></param>
    /// <param name="param">Gamestate parameters.</param>
    public virtual void LoadAsOverlay(string gamestateName, GamestateParams param)
    {
      if (!_registeredGamestates.ContainsKey(gamestateName))
      {
        return;
      }

      if (param == null)
      {
        param = new GamestateParams();
      }

      // The top state is handed to the transition to unload but stays on the stack, so both remain
      // active underneath the new one.
      param.PreviousGamestate = TopActiveGameStateName;

      string gamestateToLoad = gamestateName;
      string[] gamestatesToUnload = (TopActiveGameStateName != null)
                                  ? new string[] { TopActiveGameStateName }
                                  : new string[0];

      AddTransition(gamestateToLoad, gamestatesToUnload, param);
    }

    /// <summary>
    /// Unloads all gamestates and replaces the stack with a new one.
    /// </summary>
    /// <param name="gamestateName"></param>
    /// <param name="param">Gamestate parameters.</param>
    public virtual void ClearAndLoad(string gamestateName, GamestateParams param)
    {
      if (!_registeredGamestates.ContainsKey(gamestateName))
      {
        return;
      }

      if (param == null)
      {
        param = new GamestateParams();
      }

      param.PreviousGamestate = TopActiveGameStateName;

      string gamestateToLoad = gamestateName;
      // A zero-length array is valid when nothing is active, giving a transition that unloads
      // nothing.
      string[] gamestatesToUnload = new string[_activeGamestates.Count];
      if (_activeGamestates.Count != 0)
      {
        _activeGamestates.CopyTo(gamestatesToUnload);
        // The stack is emptied right away; the new state is added when its transition finishes.
        _activeGamestates.Clear();
      }

      AddTransition(gamestateToLoad, gamestatesToUnload, param);
    }

    /// <summary>
    /// Returns whether the specified gamestate is active.
    /// </summary>
    /// <param name="gamestate">Name of the gamestate to test.</param>
    /// <returns>Returns true if it is active.</returns>
    public virtual bool IsActive(string gamestate)
    {
      return _activeGamestates.Contains(gamestate);
    }

    /// <summary>
    /// Returns whether the specified gamestate is active.
    /// </summary>
    /// <param name="gamestate">Name of the gamestate to test.</param>
    /// <returns>Returns true if it is active.</returns>
    public virtual bool IsActive(Gamestate gamestate)
    {
      for (int i = 0; i < _activeGamestates.Count; i++)
      {
        // Compares instances, so a gamestate registered under two names matches through either
        // one.
        if (_registeredGamestates[_activeGamestates[i]] == gamestate)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Unloads the second to topmost gamestate. Useful when calling from a topmost gamestate that wants to remove
    /// itself from the stack.
    /// </summary>
    public virtual void UnloadTopmostOverlay(GamestateParams param)
    {
      // we require at least one gamestate to remain loaded
      if (_activeGamestates.Count <= 1)
      {
        // With one state, or none while a Load or ClearAndLoad is still transitioning, there is
        // no state below the top to go back to.
        return;
      }

      // Load removes the top and transitions to the second entry, which is still on the stack.
      Load(_activeGamestates[_activeGamestates.Count - 2], param);
    }
    //---------------------------------------------------------------



    //---------------------------------------------------------------
    // Transition Handling

    /// <summary>
    /// Adds a transition for the specified gamestates. Transitions that are still running
    /// are cancelled in favour of the new one.
    /// </summary>
    /// <param name="gamestateToLoad">Gamestate that is loaded.</param>
    /// <param name="gamestatesToUnload">Gamestate to unload.</param>
    /// <param name="param">Gamestate parameters.</param>
    protected virtual void AddTransition(string gamestateToLoad, string[] gamestatesToUnload, GamestateParams param)
    {

      // Only the latest request is tracked; an earlier target is dropped and will not be pushed
      // when its transition ends.
      _targetGamestate = gamestateToLoad;

      Gamestate toLoad = _registeredGamestates[gamestateToLoad];

      // If there are active transitions...
      if (_activeTransitions.Count > 0)
      {
        // We want to cancel the previously on-transitioning game state if there is one
        for (int i = 0; i < _activeTransitions.Count; i++)
        {
          // A transition that was turning toLoad off is stopped, so it is not hidden while coming
          // back.
          _activeTransitions[i].CancelTransitioningOff(toLoad);
        }

        // If the last transition isn't going to the gamestate to load...
        Transitioner lastTransition = _activeTransitions[_activeTransitions.Count - 1];
        // The new transition unloads whatever the last one was bringing on, replacing the caller's
        // unload list.
        if (lastTransition.GamestateOn != toLoad)
        {
          // Let the new transition know to turn off the game state that it is transitioning on
          gamestatesToUnload = new string[] { GetNameOf(lastTransition.GamestateOn) };
        }
        else
        {
          // The state is already transitioning on, so there is nothing to turn off
          gamestatesToUnload = new string[0];
        }

        // Unload the top state, if anything, make sure the transition doesn't continue
        lastTransition.CancelTransitioningOn();
      }

      // Create and setup the new transition
      Transitioner newTransition = CreateTransitioner(gamestateToLoad, gamestatesToUnload, param);
      // Added before Setup, so the transition is already in the list when its setup runs.
      _activeTransitions.Add(newTransition);
      newTransition.Setup();
    }

    /// <summary>
    /// Creates the Transitioner for loading/unloading the given gamestates.
    /// </summary>
    /// <param name="gamestateToLoad">Gamestate that is loaded.</param>
    /// <param name="gamestatesToUnload">Gamestate to unload.</param>
    /// <param name="param">Gamestate parameters.</param>
    /// <returns>Returns the transitioner for this switch.</returns>
    protected virtual Transitioner CreateTransitioner(string gamestateToLoad, string[] gamestatesToUnload, GamestateParams param)
    {
      // Set up the game state objects from the state names
      Gamestate toLoad = _registeredGamestates[gamestateToLoad];
      Gamestate[] toUnload = new Gamestate[gamestatesToUnload.Length];
      for (int i = 0; i < gamestatesToUnload.Length; i++)
      {
        // Every name must be registered; an unknown name throws KeyNotFoundException.
        toUnload[i] = _registeredGamestates[gamestatesToUnload[i]];
      }

      // Create the transition
      return new Transitioner(toLoad, toUnload, param);
    }
    //---------------------------------------------------------------



    //---------------------------------------------------------------
    // IXNAComponent

    protected override void ProcessUpdate(GameTime gameTime)
    {
      base.ProcessUpdate(gameTime);

      float dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f;

      // Tick all the active transitions
      for (int i = 0; i < _activeTransitions.Count; i++)
      {
        Transitioner trans = _activeTransitions[i];
        if (!trans.Tick(dt))
        {
          // Only the transition bringing on the current target pushes a state onto the stack;
          // cancelled ones just tear down.
          if (_targetGamestate != null && (trans.GamestateOn == _registeredGamestates[_targetGamestate]))
          {
            // Guards against pushing a name already on the stack, for example after an overlay
            // reload.
            if (!IsActive(_targetGamestate))
            {
              _activeGamestates.Add(_targetGamestate);
            }
            _targetGamestate = null;
          }

          _activeTransitions[i].Teardown();
          _activeTransitions.RemoveAt(i);
          // Steps back so the element shifted into slot i is still ticked this frame.
          i--;
        }
      }

      // Tick the active gamestates
      for (int i = 0; i < _activeGamestates.Count; i++)
      {
        // Ticked bottom to top, so overlays update after the states beneath them.
        _registeredGamestates[_activeGamestates[i]].Tick(dt);
      }
    }
    //---------------------------------------------------------------
  }


}
