using Microsoft.Xna.Framework;

namespace SwordFish.GameState {
    /// <summary>
    /// A <see cref="TransitionData"/> subclass that slides this gamestate and all its scene cameras upwards.
    /// </summary>
    public class TransOn_SlideUp_Data : TransitionData {

        /// <summary>
        /// Only the duration is stored; every transition instance created from this data reuses
        /// that same duration.
        /// </summary>
        public TransOn_SlideUp_Data(float duration) {
            Duration = duration;
        }

        /// <summary>
        /// Creates a <see cref="TransOn_SlideUp"/> instance.
        /// </summary>
        /// <param name="gamestate">The gamestate owner of the <see cref="Transition"/> instance. Can be null.</param>
        /// <param name="param">
        /// The <see cref="GamestateParams"/> containing parameters to instantiate the <see cref="Gamestate"/> instance
        /// if necessary. Can be null.
        /// </param>
        /// <returns>The instance of <see cref="TransOn_SlideUp"/> created.</returns>
        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param) {
            // Each call builds a fresh transition, so per-run camera state is never shared between
            // switches.
            return new TransOn_SlideUp(Duration, this, gamestate, param);
        }
    }
}
