namespace SwordFish.GUI {
    /// <summary>
    /// Defines an interface for an object, specifically a <see cref="GUIComponent"/> that implements
    /// the GUIEnable interface, that needs to change its properties prior to becoming shown.
    /// </summary>
    public interface IEnabledHandler {
        /// <summary>
        /// Called when the entity becomes shown. This would be an optimal place to override to change any entity
        /// properties (e.g. change the position prior to being shown).
        /// </summary>
        void OnEnabled(bool enabled);
    }
}
