using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using SwordFish.GameState;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;

namespace SwordFish.GUI {
    /// <summary>
    /// The returned bool tells IClickable callers whether to play a click sound.
    /// </summary>
    [TorqueXmlSchemaType]
    public delegate bool GUIActionDelegate(GUIComponent guiComponent, string paramString);
    /// <summary>
    /// An interface that supports a click action.
    /// </summary>
    public interface IClickable {
        /// <summary>
        /// Defines a behavior to be called when a user clicks on a GUIComponent.
        /// </summary>
        /// <returns>Whether a sound should be played for the onClick action.</returns>
        bool OnClicked();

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
    }
}
