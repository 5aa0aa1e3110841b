using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GUI {
    /// <summary>
    /// Implemented by objects, specifically a <see cref="GUIMouseable"/> subclass, that implements a mouse
    /// scrollwheel action.
    /// </summary>
    public interface IMouseOnScrollWheelHandler {
        /// <summary>
        /// Handles a mouse scrollwheel press.
        /// </summary>
        /// <param name="scrollDistance">The scrolling distance.</param>
        /// <returns>
        /// Whether the <see cref="SwordFish.GameUtil.SwordFishEntityManager"/> should stop sending this message to
        /// other <see cref="SwordFish.GameUtil.Mouseable"/> entities. True if this message should not be sent to other
        /// entities. False if this message can continue to be sent to other entities.
        /// </returns>
        bool OnMouseScrollWheel(int scrollDistance);
    }
}
