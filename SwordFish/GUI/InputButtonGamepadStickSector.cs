/*
 * Reports the left thumbstick as pressed when it is pushed at least a minimum distance and its
 * angle lies inside a sector given by a start angle and a sweep, both in degrees.
 */
using RenveBex.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SwordFish.GameUtil;

namespace SwordFish.GUI
{
public class InputButtonGamepadStickSector : InputButton
{
	#region Properties
	public float StartAngle
	{
		get { return _startAngle; }
	}
	#endregion

	#region Constructors

	public InputButtonGamepadStickSector(PlayerIndex gamepadIndex,
		float startAngle, float sweepAngle, float minDistance)
		: base (gamepadIndex)
	{
		_startAngle = startAngle;
		// Squared once here so IsPressed can compare x*x + y*y without a square root: minDistance
		// 0.5 gives 0.25, and a stick at (0.3, 0.3), with 0.18, is rejected.
		_minSquaredDistance = minDistance * minDistance;
		if (_startAngle < 0) {
			_startAngle += 360.0f;
		}
		_endAngle = _startAngle + sweepAngle;
		// A sector that reaches 360 or beyond also covers small angles: start -30 and sweep 60
		// become 330 to 390, and IsPressed then retries an angle of 10 as 370, which falls inside.
		if (sweepAngle >= (360.0f - _startAngle)) {
			_spansZeroDegrees = true;
		} else {
			_spansZeroDegrees = false;
		}
	}

	#endregion

	#region Methods

	public override bool IsPressed()
	{
		float x;
		float y;
		GamePadState currentGamePadState = GamePad.GetState(GamepadIndex);
		x = currentGamePadState.ThumbSticks.Left.X;
		y = currentGamePadState.ThumbSticks.Left.Y;
		if (((x * x) + (y * y)) < _minSquaredDistance) {
			return false;
		}
		float angle = Util.PointToAngle(x, y);
		bool isInside = false;
		if ((angle >= _startAngle) && (angle <= _endAngle)) {
			isInside = true;
		} else if (_spansZeroDegrees) {
			angle += 360.0f;
			if ((angle >= _startAngle) && (angle <= _endAngle)) {
				isInside = true;
			}
		}
		return isInside;
	}

	#endregion

	#region Members
	float _startAngle;
	float _endAngle;
	float _minSquaredDistance;
	bool _spansZeroDegrees;
	#endregion

} // class InputButtonGamepadStickSector

} // namespace SwordFish.GUI
