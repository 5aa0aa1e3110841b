using Microsoft.Xna.Framework;

namespace SwordFish.GameUtil {  
    /// <summary>
    /// An event handler delegate for a when a button is pressed on the <see cref="Mouse"/>.
    /// </summary>
    /// <param name="sender">The object that sent this event. This is usually a <see cref="Mouse"/> instance.</param>
    /// <param name="e">The event args.</param>
    public delegate void MouseButtonHandler(object sender, MouseButtonArgs e);

    /// <summary>
    /// An event handler delegate for when the mouse is moving.
    /// </summary>
    /// <param name="sender">The object that sent this event. This is usually a <see cref="Mouse"/> instance.</param>
    /// <param name="e">The event args.</param>
    public delegate void MouseMoveHandler(object sender, MouseMoveArgs e);

    /// <summary>
    /// An event handler delegate for when the mouse scrollwheel is moving.
    /// </summary>
    /// <param name="sender">The object that sent this event. This is usually a <see cref="Mouse"/> instance.</param>
    /// <param name="e">The event args.</param>
    public delegate void MouseScrollWheelHandler(object sender, MouseScrollWheelArgs e);

    /// <summary>
    /// An event handler delegate for when the <see cref="Mouse"/> starts updating.
    /// </summary>
    /// <param name="sender">The object that sent this event. This is usually a <see cref="Mouse"/> instance.</param>
    /// <param name="e">The event args.</param>
    public delegate void MouseUpdateStarted(object sender, MouseUpdateStartedArgs e);
}
