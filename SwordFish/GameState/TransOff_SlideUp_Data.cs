namespace SwordFish.GameState {
    /// <summary>
    /// A <see cref="TransitionData"/> subclass creates a <see cref="TransOff_SlideUp"/> instance.
    /// </summary>
    public class TransOff_SlideUp_Data : TransitionData {

        /// <summary>
        /// Stores only the duration, which is passed unchanged to each slide-off instance.
        /// </summary>
        public TransOff_SlideUp_Data(float duration) {
            Duration = duration;
        }

        /// <summary>
        /// Creates a <see cref="TransOff_SlideUp"/> instance.
        /// </summary>
        /// <param name="gamestate">The gamestate owner of the <see cref="Transition"/> instance. Can be null.</param>
        /// <param name="param">
        /// The <see cref="GamestateParams"/> containing parameters to instantiate the <see cref="Gamestate"/> instance
        /// if necessary. Can be null.
        /// </param>
        /// <returns>The instance of <see cref="TransOff_SlideUp"/> created.</returns>
        public override Transition CreateTransitionInstance(Gamestate gamestate, GamestateParams param) {
            // A new instance per call keeps the camera arrays of separate runs independent.
            return new TransOff_SlideUp(Duration, this, gamestate, param);
        }
    }
}
