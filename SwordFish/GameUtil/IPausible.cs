namespace SwordFish.GameUtil {
    /// <summary>
    /// An interface for an object that can be paused when something else in the game pauses execution
    /// when an event occurs. For example, this could be applied to a component that can be paused when the
    /// Start button is pressed which would then suspend sound, open a menu, etc...
    /// </summary>
    public interface IPausible {
        /// <summary>
        /// A single call handles both directions: true pauses and false resumes.
        /// </summary>
        void Pause(bool pause);
    }
}
