namespace SwordFish.GUI {
    /// <summary>
    /// A <see cref="GUIComponent"/> that implements this interface can be focused on. Focus is a concept
    /// discrimited by mouse, or keyboard (if used) hovering over the component.
    /// </summary>
    public interface IFocusHandler {
        /// <summary>
        /// Called when the <see cref="GUIComponent"/> the mouse/keyboard is now hovering over this
        /// <see cref="GUIComponent"/>. This is not called if the <see cref="GUIComponent"/> is already focused on.
        /// </summary>
        void OnFocusGained();

        /// <summary>
        /// Called when the <see cref="GUIComponent"/> the mouse/keyboard has left hovering over this
        /// <see cref="GUIComponent"/> to a different <see cref="GUIComponent"/>. This is not called if the
        /// <see cref="GUIComponent"/> is not currently focused on.
        /// </summary>
        void OnFocusLost();
    }
}
