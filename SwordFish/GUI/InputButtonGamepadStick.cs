/*
 * Treats one direction of a thumbstick as a button: IsPressed reads the current state of the
 * configured gamepad on every call and reports pressed when the matching axis passes the threshold
 * in that direction.
 */
using RenveBex.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SwordFish.GUI
{
public class InputButtonGamepadStick : InputButton
{
	#region Properties
	public Buttons Stick 
	{ 
		get { return _stick; }
	}
	#endregion

	#region Constructors
	/// <summary>
	/// stick should be one of the eight thumbstick direction values of Buttons, since any other
	/// value makes IsPressed return false; minDistance is compared with the raw axis value, so 0
	/// makes a centred stick count as pressed in every direction, because 0 &gt;= 0 and 0 &lt;= -0
	/// both hold.
	/// </summary>
	public InputButtonGamepadStick(PlayerIndex gamepadIndex,
		Buttons stick, float minDistance)
		: base (gamepadIndex)
	{
		_stick = stick;
		_minDistance = minDistance;
	}

	#endregion

	#region Methods

	public override bool IsPressed()
	{
		switch (_stick) {
			case Buttons.LeftThumbstickLeft:
			{
				GamePadState currentGamePadState = GamePad.GetState(GamepadIndex);
				// Negative directions compare against the negated threshold: with minDistance 0.5,
				// an X of -0.6 counts as left while -0.4 does not.
				if (currentGamePadState.ThumbSticks.Left.X <= -_minDistance) {
					return true;
				}
				break;
			}
			case Buttons.LeftThumbstickRight:
			{
				GamePadState currentGamePadState = GamePad.GetState(GamepadIndex);
				if (currentGamePadState.ThumbSticks.Left.X >= _minDistance) {
					return true;
				}
				break;
			}
			case Buttons.LeftThumbstickDown:
			{
				GamePadState currentGamePadState = GamePad.GetState(GamepadIndex);
				if (currentGamePadState.ThumbSticks.Left.Y <= -_minDistance) {
					return true;
				}
				break;
			}
			case Buttons.LeftThumbstickUp:
			{
				// Y is positive when the stick is pushed up, so Up tests Y against the positive
				// threshold.
				if (GamePad.GetState(GamepadIndex).ThumbSticks.Left.Y >= _minDistance) {
					return true;
				}
				break;
			}
			case Buttons.RightThumbstickLeft:
			{
				GamePadState currentGamePadState = GamePad.GetState(GamepadIndex);
				if (currentGamePadState.ThumbSticks.Right.X <= -_minDistance) {
					return true;
				}
				break;
			}
			case Buttons.RightThumbstickRight:
			{
				GamePadState currentGamePadState = GamePad.GetState(GamepadIndex);
				if (currentGamePadState.ThumbSticks.Right.X >= _minDistance) {
					return true;
				}
				break;
			}
			case Buttons.RightThumbstickDown:
			{
				GamePadState currentGamePadState = GamePad.GetState(GamepadIndex);
				if (currentGamePadState.ThumbSticks.Right.Y <= -_minDistance) {
					return true;
				}
				break;
			}
			case Buttons.RightThumbstickUp:
			{
				if (GamePad.GetState(GamepadIndex).ThumbSticks.Right.Y >= _minDistance) {
					return true;
				}
				break;
			}
		}
		return false;
	}

	#endregion

	#region Members
	Buttons _stick = Buttons.LeftThumbstickLeft;
	float _minDistance = 0;
	#endregion
} // class InputButtonGamepadStick

} // namespace SwordFish.GUI
