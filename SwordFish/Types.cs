using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SwordFish {
    /// <summary>
    /// A delegate definition for a method that handles or receives when a starts button is pressed on a gamepad.
    /// </summary>
    /// <param name="gamePadIndex">The index of the gamepad whose start button is pressed.<see cref="PlayerIndex"/></param>
    public delegate void StartButtonPressedDelegate(PlayerIndex gamePadIndex);
}
