using Microsoft.Xna.Framework;
using SwordFish.GameState;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using SwordFish.GameUtil;

namespace SwordFish.GUI {
    /// <summary>
    /// An interface for GUI entities, specifically those on <see cref="T2DSceneObject"/> entities, that are
    /// notified when they are activated or deactivated.
    /// </summary>
    public interface IGUIActivation {
        /// <summary>
        /// Called when the GUI entity is activated.
        /// </summary>
        void OnGUIActivated();

        /// <summary>
        /// Called when the GUI entity is deactivated.
        /// </summary>
        void OnGUIDeactivated();
    }
}
