using System.Linq;
using Microsoft.Xna.Framework;
using SwordFish.GameState;

namespace SwordFish.GameState {
    /// <summary>
    /// A <see cref="Transition"/> that transitions an active <see cref="BackgroundState"/> to its foreground gamestate.
    /// This is required in order to prevent alpha flashing when a gamestate is about to move from the background
    /// to the fullyOn state.
    /// </summary>
    public class TransitionFromBackground : Transition {

        /// <summary>
        /// The <see cref="BackgroundTransition"/> that is in the background state before this transition started.
        /// </summary>
        protected BackgroundTransition _bgTransition;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="duration">
        /// The target duration of this transition. The actual duration could be different in case the transition
        /// is cancelled, reversed before the transitionduration has passed.
        /// </param>
        /// <param name="data">The <see cref="TransitionData"/> that created this instance.</param>
        /// <param name="gamestate">The <see cref="Gamestate"/> that is the target of this transition.</param>
        /// <param name="param">The <see cref="GamestateParams"/> that was passed in to switch to this gamestate.</param>
        public TransitionFromBackground(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) : base(duration, data, gamestate, param) {}

        /// <summary>
        /// Called to set up this transition. This is called before the transition even starts.
        /// Called in the context of the owner gamestate's <see cref="Gamestate.StateSwitch"/>
        /// method.
        /// </summary>
        public override void Setup() {
            // Setup does not call the base class; it only records the background transition that
            // is already active. That transition must be non-null here, since every later callback
            // uses it without a check.
            _bgTransition = _gamestate.ActiveBackgroundTransition;
        }

        #region Life cycle methods.

        /// <summary>
        /// Called when the transition starts (i.e. transitions from the <see cref="TransitionState.Pending"/> to
        /// the <see cref="TransitionState.InProgress"/> state for the first time). The owner gamestate is guaranteed
        /// to still be inactive (not shown) and any changes made in the <see cref="OnStarted"/> method before it
        /// can be shown (e.g. change position of scene cameras, resize the canvas, etc..) and these changes would
        /// not be visible to the user. This is called before any tick processing is done.
        /// </summary>
        public override void OnStarted() {
            base.OnStarted();
            // The background transition is told the foreground is returning, so the two can
            // animate together.
            _bgTransition.OnStartedFromBackground();
        }

        public override void Teardown() {
            // Teardown also skips the base class, and it is where the gamestate is told it has
            // returned to the foreground.
            _gamestate.OnMovedToForeground();
        }

        /// <summary>
        /// Called when the transition is cancelled. A cancelled transition is usually forced back to null immediately
        /// after this method returns.
        /// </summary>
        public override void OnCancelled() {
            // Cancellation is forwarded to the background transition only; the base class is not
            // called.
            _bgTransition.OnCancelledFromBackground();
        }

        /// <summary>
        /// Called to cleanup after this transition after it has logically completed all its work. This is called
        /// BEFORE the transition is set to null. Where the transition is going is not deterministic and could be:
        /// <list type="bullet">
        /// <item>Continue to full transition-on state (usually fullyOn)</item>
        /// <item>Continue to full transition-off state (usually fullyOff)</item>
        /// <item>Continue to background state (usually background)</item>
        /// <item>Be forced to null.</item>
        /// </list>
        /// </summary>
        public override void OnCompleted() {
            base.OnCompleted();
            _bgTransition.OnCompletedFromBackground();
        }

        /// <summary>
        /// The base tick is not called; instead the gamestate and the background transition are
        /// driven with the same progression value so their animations stay in step.
        /// </summary>
        protected override void ProcessTick(float dt, float progression) {
            _gamestate.TransitioningFromBackground(dt, progression);
            _bgTransition.Progression = progression;
        }
        
        #endregion
    }

    /// <summary>
    /// A <see cref="Transition"/> that transitions an active <see cref="BackgroundState"/> AWAY from its foreground gamestate.
    /// This is required in order to prevent alhpa flashing when a gamestate is about to move to the background state
    /// from its foreground.
    /// </summary>
    public class TransitionToBackground : Transition {


        /// <summary>
        /// The <see cref="BackgroundTransition"/> that is about to become active after this transition.
        /// </summary>
        protected BackgroundTransition _bgTransition;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="duration">
        /// The target duration of this transition. The actual duration could be different in case the transition
        /// is cancelled, reversed before the transitionduration has passed.
        /// </param>
        /// <param name="data">The <see cref="TransitionData"/> that created this instance.</param>
        /// <param name="gamestate">The <see cref="Gamestate"/> that is the target of this transition.</param>
        /// <param name="param">The <see cref="GamestateParams"/> that was passed in to switch to this gamestate.</param>
        public TransitionToBackground(float duration, TransitionData data, Gamestate gamestate, GamestateParams param) :
            base(duration, data, gamestate, param)
        {
        }

        /// <summary>
        /// Called to set up this transition. This is called before the transition even starts.
        /// Called in the context of the owner gamestate's <see cref="Gamestate.StateSwitch"/>
        /// method.
        /// </summary>
        public override void Setup() {
            // The data must be a TransitionToBackgroundData. The "as" cast yields null for any
            // other type, and the call on it then throws.
            _bgTransition = (_data as TransitionToBackgroundData).CreateBackgroundTransitionInstance();
            _bgTransition.Setup();
            // The background transition is set up before the gamestate is handed it, so the
            // gamestate never receives an uninitialised transition.
            _gamestate.OnMovedToBackground(_bgTransition);
        }

        #region Life cycle methods.

        /// <summary>
        /// Called when the transition starts (i.e. transitions from the <see cref="TransitionState.Pending"/> to
        /// the <see cref="TransitionState.InProgress"/> state for the first time). The owner gamestate is guaranteed
        /// to still be inactive (not shown) and any changes made in the <see cref="OnStarted"/> method before it
        /// can be shown (e.g. change position of scene cameras, resize the canvas, etc..) and these changes would
        /// not be visible to the user. This is called before any tick processing is done.
        /// </summary>
        public override void OnStarted() {
            base.OnStarted();
            _bgTransition.OnStartedToBackground();
        }

        /// <summary>
        /// Called when the transition is cancelled. A cancelled transition is usually forced back to null immediately
        /// after this method returns.
        /// </summary>
        public override void OnCancelled() {
            _bgTransition.OnCancelledToBackground();
        }

        /// <summary>
        /// Called to cleanup after this transition after it has logically completed all its work. This is called
        /// BEFORE the transition is set to null. Where the transition is going is not deterministic and could be:
        /// <list type="bullet">
        /// <item>Continue to full transition-on state (usually fullyOn)</item>
        /// <item>Continue to full transition-off state (usually fullyOff)</item>
        /// <item>Continue to background state (usually background)</item>
        /// <item>Be forced to null.</item>
        /// </list>
        /// </summary>
        public override void OnCompleted() {
            base.OnCompleted();
            _bgTransition.OnCompletedToBackground();
        }

        /// <summary>
        /// As in the reverse transition, the base tick is skipped so the gamestate and the
        /// background transition share the same progression.
        /// </summary>
        protected override void ProcessTick(float dt, float progression) {
            _gamestate.TransitioningToBackground(dt, progression);
            _bgTransition.Progression = progression;
        }

        #endregion
    }
}
