using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace SwordFish.GUI
{
  /// <summary>
  /// Input button for a gamepad.
  /// </summary>
  public class InputButtonGamepadButton : InputButton
  {
    /// <summary>
    /// The gamepad button for which to query.
    /// </summary>
    private Buttons _button;
    /// <summary>
    /// Read-only; the button is fixed at construction.
    /// </summary>
    public Buttons Button { get { return _button; } }

    public InputButtonGamepadButton(PlayerIndex gamepadIndex, Buttons button) : base(gamepadIndex)
    {
      _button = button;
    }

    public override bool IsPressed()
    {
      // Reports the held state, not a fresh press; edge detection is left to the caller.
      return GamePad.GetState(GamepadIndex).IsButtonDown(_button);
    }
  }
}
