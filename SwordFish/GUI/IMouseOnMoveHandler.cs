using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GUI {
    /// <summary>
    /// Implemented by objects, specifically, a <see cref="GUIMouseable"/> subclass, that supports mouse moving
    /// actions.
    /// </summary>
    public interface IMouseOnMoveHandler {

        /// <summary>
        /// Called when the mouse moves inside this <see cref="GUIMouseable"/>.
        /// </summary>
        /// <param name="pos">The updated mouse position inside this <see cref="T2DMouseable"/></param>
        /// <returns>
        /// Whether the <see cref="SwordFish.GameUtil.SwordFishEntityManager"/> should stop sending this message to
        /// other <see cref="SwordFish.GameUtil.Mouseable"/> entities. True if this message should not be sent to other
        /// entities. False if this message can continue to be sent to other entities.
        /// </returns>
        bool OnMouseMove(Vector2 pos);
    }
}
