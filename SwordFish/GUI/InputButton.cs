/*
 * Abstract input source that answers through IsPressed whether it is pressed, and carries the
 * gamepad index that subclasses poll.
 */
using RenveBex.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SwordFish.GUI
{
public abstract class InputButton
{
	#region Properties
    public PlayerIndex GamepadIndex 
	{ 
		get { return _gamepadIndex; }
		set { _gamepadIndex = value; }
	}
	#endregion

	#region Constructors

	public InputButton(PlayerIndex gamepadIndex)
	{
		_gamepadIndex = gamepadIndex;
	}

	#endregion

	#region Methods

	public abstract bool IsPressed();

	/// <summary>
	/// Same effect as the GamepadIndex setter; being virtual lets a subclass react when the gamepad
	/// changes.
	/// </summary>
	public virtual void SetGamepadToUse(Microsoft.Xna.Framework.PlayerIndex gamepadIndex)
	{
		_gamepadIndex = gamepadIndex;
	}
	#endregion

	#region Members
	PlayerIndex _gamepadIndex = PlayerIndex.One;
	#endregion
} // class InputButton

} // namespace SwordFish.GUI
