using Microsoft.Xna.Framework;
using SwordFish.GameUtil;

namespace SwordFish.GUI {
    /// <summary>
    /// Implemented by an object, specifically a <see cref="GUIMouseable"/> subclass, that responds to mouse button
    /// actions.
    /// </summary>
    public interface IMouseButtonHandler {
        /// <summary>
        /// Handles a mouse button press.
        /// </summary>
        /// <param name="button">The <see cref="SwordFish.GameUtil.Mouse.EnumMouseButton"/> that was pressed.</param>
        /// <returns>
        /// Whether the <see cref="SwordFish.GameUtil.SwordFishEntityManager"/> should stop sending this message to
        /// other <see cref="SwordFish.GameUtil.Mouseable"/> entities. True if this message should not be sent to other
        /// entities. False if this message can continue to be sent to other entities.
        /// </returns>
        bool OnMouseButtonPressed(Mouse.EnumMouseButton button);

        /// <summary>
        /// Handles a mouse button release.
        /// </summary>
        /// <param name="button">The <see cref="SwordFish.GameUtil.Mouse.EnumMouseButton"/> that was released.</param>
        /// <returns>
        /// Whether the <see cref="SwordFish.GameUtil.SwordFishEntityManager"/> should stop sending this message to
        /// other <see cref="SwordFish.GameUtil.Mouseable"/> entities. True if this message should not be sent to other
        /// entities. False if this message can continue to be sent to other entities.
        /// </returns>
        bool OnMouseButtonReleased(Mouse.EnumMouseButton button);

        /// <summary>
        /// Handles a mouse button click.
        /// </summary>
        /// <param name="button">The <see cref="SwordFish.GameUtil.Mouse.EnumMouseButton"/> that was pressed.</param>
        /// <returns>
        /// Whether the <see cref="SwordFish.GameUtil.SwordFishEntityManager"/> should stop sending this message to
        /// other <see cref="SwordFish.GameUtil.Mouseable"/> entities. True if this message should not be sent to other
        /// entities. False if this message can continue to be sent to other entities.
        /// </returns>
        bool OnMouseButtonClicked(Mouse.EnumMouseButton button);
    }
}
