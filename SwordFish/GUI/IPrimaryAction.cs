namespace SwordFish.GUI {
    /// <summary>
    /// An interface that supports a single action, currently with one optional string param.
    /// This interface might supersede the <see cref="IClickable"/> interface as its name suggests,
    /// it could apply to more than just "click" actions. Also, it supports an optional string param
    /// that dictates the action. 
    /// 
    /// WHILE IT DOESN'T SUPERSEDE <see cref="IClickable"/>, IT IS MEANT TO BE COMPATIBLE WITH ANY
    /// COMPONENT IMPLEMENTING <see cref="IClickable"/>.
    /// </summary>
    public interface IPrimaryAction {
		
        /// <summary>
        /// Gets the <see cref="GUIActionDelegate"/> associated with this clickable action (e.g. button).
        /// Returns null if no action has been set.
        /// </summary>
        /// <returns>The <see cref="GUIActionDelegate"/> associated with this clickable action.</returns>
        GUIActionDelegate GetActionDelegate();

        /// <summary>
        /// Sets the <see cref="GUIActionDelegate"/> associated with the clickable action.
        /// </summary>
        /// <param name="action">The <see cref="GUIActionDelegate"/> associated with the clickable action.</param>
		
		void SetActionDelegate(GUIActionDelegate action);
		
        /// <summary>
        /// Gets the string parameter to be passed into the <see cref="IPrimaryAction"/> action delegate.
        /// Returns null if not string parameter was defined.
        /// </summary>
        /// <returns>The string parameter passed into the <see cref="IPrimaryAction"/></returns>
        string GetActionParam();

        /// <summary>
        /// Sets the string parameter to be passed into the <see cref="IPrimaryAction"/> action delegate.
        /// </summary>
        /// <param name="param">The string parameter to be passed in.</param>
        void SetActionParam(string param);
    }
}
