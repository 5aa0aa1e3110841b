using Microsoft.Xna.Framework;

namespace SwordFish.GameState {
    /// <summary>
    /// A <see cref="TransitionData"/> subclass creates a <see cref="TransitionFromBackground"/> instance.
    /// </summary>
    public class TransitionFromBackgroundData : TransitionData {

        /// <summary>
        /// Holds only the duration, which is passed to each instance this data creates.
        /// </summary>
        public TransitionFromBackgroundData(float duration) {
            Duration = duration;
        }

        /// <summary>
        /// Creates a <see cref="TransitionFromBackground"/> instance.
        /// </summary>
        /// <param name="gamestate">The gamestate owner of the <see cref="Transition"/> instance. Can be null.</param>
        /// <param name="param">
        /// The <see cref="GamestateParams"/> containing parameters to instantiate the <see cref="Gamestate"/> instance
        /// if necessary. Can be null.
        /// </param>
        /// <returns>The instance of <see cref="TransitionFromBackground"/> created.</returns>
        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param) {
            // A new instance per switch; the background transition it later uses is read from the
            // gamestate at setup time, not taken from this data.
            return new TransitionFromBackground(Duration, this, gamestate, param);
        }
    }
}
