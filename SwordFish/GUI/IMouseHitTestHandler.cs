using System.Linq;
using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GUI {
    /// <summary>
    /// Implemented by a <see cref="GUIMouseable"/> that needs to verify hits from a mouse click at a specified
    /// position. Since mouse clicks begin from upper-left of the screen, the specified position would also be
    /// mapped in the same manner.
    /// </summary>
    public interface IMouseHitTestHandler {
        /// <summary>
        /// Called when the <see cref="GUIMouseableManager"/> has detected a mouse event and wants to know if
        /// this entity received any event. (I.e. an entity that can receive mouse events in the region that the
        /// mouse has clicked was the mouse event was sent to.)
        /// </summary>
        /// <param name="pos">The position of the mouse, in screen coordinates.</param>
        /// <returns>
        /// True if the mouse event was received by this entity. False if the mouse event was not received
        /// by this entity.
        /// </returns>
        bool HitTest(Vector2 pos);
    }
}
