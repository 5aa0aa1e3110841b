using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace SwordFish.GUI
{
  /// <summary>
  /// Input button for the chat pad.
  /// </summary>
  public class InputButtonChatPadKey : InputButton
  {
    /// <summary>
    /// The chat pad key for which to query.
    /// </summary>
    private Keys _key;
    /// <summary>
    /// Read-only; the key is fixed at construction.
    /// </summary>
    public Keys Key { get { return _key; } }

    public InputButtonChatPadKey(PlayerIndex gamepadIndex, Keys key) : base(gamepadIndex)
    {
      _key = key;
    }

    public override bool IsPressed()
    {
      // Chat pad keys are read through the keyboard state of the given player index, not the
      // gamepad state.
      return Keyboard.GetState(GamepadIndex).IsKeyDown(_key);
    }
  }
}
