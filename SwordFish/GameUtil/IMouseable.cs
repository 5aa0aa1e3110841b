using Microsoft.Xna.Framework;

namespace SwordFish.GameUtil
{
    /// <summary>
    /// An interface that is applied to any <see cref="SwordFishComponent"/> instance that receives mouse events.
    /// </summary>
    public interface IMouseable
    {
        /// <summary>
        /// Called when the <see cref="MouseableManager"/> has detected a mouse event and wants to know if
        /// this entity received any event. (I.e. an entity that can receive mouse events in the region that the
        /// mouse has clicked was the mouse event was sent to.)
        /// </summary>
        /// <param name="pos">The position of the mouse, in screen coordinates.</param>
        /// <returns>
        /// True if the mouse event was received by this entity. False if the mouse event was not received
        /// by this entity.
        /// </returns>
        bool HitTest(Vector2 pos);

        /// <summary>
        /// Called when the <see cref="MouseableManager"/> has detected that the mouse is now on the
        /// <see cref="Mouseable"/> manager. This is only called once, when the mouse enters <see cref="Mouseable"/>.
        /// As the mouse moves around inside the <see cref="Mouseable"/>, nothing further is called. This is not
        /// called when the mouse was originally on this entity and the mouse position still remains there.
        /// </summary>
        void OnMouseEnter();

        /// <summary>
        /// Called when the <see cref="MouseableManager"/> has detected that the mouse is no longer on the
        /// <see cref="Mouseable"/> manager. This is only called once, when the mouse leaves the <see cref="Mouseable"/>.
        /// As the mouse moves around outside the <see cref="Mouseable"/>, nothing further is called. This is not
        /// called when the mouse was originally not on this entity and the mouse position moved elsewhere.
        /// </summary>
        void OnMouseLeave();

        /// <summary>
        /// Called when the mouse moves inside this <see cref="Mouseable"/>.
        /// </summary>
        /// <param name="pos">The updated mouse position inside this <see cref="Mouseable"/></param>
        void OnMouseMove(Vector2 pos);

        /// <summary>
        /// Handles a mouse button press.
        /// </summary>
        /// <param name="button">The <see cref="Mouse.EnumMouseButton"/> that was pressed.</param>
        void OnMouseButtonPressed(Mouse.EnumMouseButton button);

        /// <summary>
        /// Handles a mouse button release.
        /// </summary>
        /// <param name="button">The <see cref="Mouse.EnumMouseButton"/> that was released.</param>
        void OnMouseButtonReleased(Mouse.EnumMouseButton button);

        /// <summary>
        /// Handles a mouse button click.
        /// </summary>
        /// <param name="button">The <see cref="Mouse.EnumMouseButton"/> that was pressed.</param>
        void OnMouseButtonClicked(Mouse.EnumMouseButton button);

        /// <summary>
        /// Handles a mouse scrollwheel press.
        /// </summary>
        /// <param name="scrollDistance">The scrolling distance.</param>
        void OnMouseScrollWheel(int scrollDistance);
    }
}
