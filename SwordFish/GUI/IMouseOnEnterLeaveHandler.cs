using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GUI {
    /// <summary>
    /// Implemented by objects, specifically a <see cref="GUIMouseable"/> subclass, that supports mouse
    /// entering and exiting actions.
    /// </summary>
    public interface IMouseOnEnterLeaveHandler {
        /// <summary>
        /// Called when the <see cref="GUIMouseableManager"/> has detected that the mouse is now on the
        /// <see cref="GUIMouseable"/> manager. This is only called once, when the mouse enters <see cref="GUIMouseable"/>.
        /// As the mouse moves around inside the <see cref="GUIMouseable"/>, nothing further is called. This is not
        /// called when the mouse was originally on this entity and the mouse position still remains there.
        /// </summary>
        void OnMouseEnter();

        /// <summary>
        /// Called when the <see cref="GUIMouseableManager"/> has detected that the mouse is no longer on the
        /// <see cref="GUIMouseable"/> manager. This is only called once, when the mouse leaves the <see cref="GUIMouseable"/>.
        /// As the mouse moves around outside the <see cref="GUIMouseable"/>, nothing further is called. This is not
        /// called when the mouse was originally not on this entity and the mouse position moved elsewhere.
        /// </summary>
        void OnMouseLeave();
    }
}
