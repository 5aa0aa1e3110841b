/*
 * Routes gamepad and keyboard input and mouse events to a set of GUI components, at most one of
 * which holds focus. Each instance joins a static registry when built and, when a mouse exists,
 * hooks its update-start event to clear a per-frame flag. Each tick the Input is advanced and
 * offered first to the focused component and then to the always-active components. The first one
 * to consume it, or any focus change, raises the flag, so later mouse handlers, hit tests, input
 * passes and SetFocus calls that frame return early. With auto-activation, gamestate start, stop
 * and pause drive Activate and Deactivate.
 */
using System;
using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Math;
using RenveBex.Torque.Platform;
using RenveBex.Torque.Platform.Cache;
using RenveBex.Torque.Rendering;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SwordFish.GUI
{
	/// <summary>
	/// Registers with the game's mouse as an IMouseable in Activate and unregisters in Deactivate;
	/// the mouse callbacks below all defer to the focused component.
	/// </summary>
	public class SFGUI : GameState.GamestateComponent, GameUtil.IMouseable
	{
		public enum EnumLogicalButton
		{
			None = 0,
			Up,
			Down,
			Left,
			Right,
			Action,
			BackToPreviousScreen,
			Cancel,
			Okay,
			Continue,
			X,
			Y,
			A,
			B,
			StartButton,
			BackButton,
			/// <summary>
			/// Equals 16, one past BackButton; since the defaults are passed to Input as ints,
			/// further mappings can use ids from this value on without clashing with them.
			/// </summary>
			FIRST_CUSTOM_BUTTON
		};

		public const int MAX_LOGICAL_BUTTONS = 32;
		/// <summary>
		/// Every constructed GUI in construction order, until Dispose removes it; GetGUI searches
		/// it.
		/// </summary>
		protected static List<SFGUI> _GUIs = new List<SFGUI>();

		private string _name;
		public string Name
		{
			get { return _name; }
		}

		private bool _autoActivate;
		/// <summary>
		/// Raised when a component consumes input or focus changes, and cleared at the start of
		/// each mouse update, or every tick when there is no mouse. While it is raised,
		/// ProcessTick, HitTest, SetFocus and the mouse callbacks do nothing, so input is consumed
		/// once per frame.
		/// </summary>
		private bool _hasProcessedInputOrChangedFocus = false;

		/// <summary>
		/// Stick deflection threshold for the directional mappings. It is read only when
		/// SetupDefaultButtonMappings runs, which the constructor may do before a caller can change
		/// it, so a later change has no effect until mappings are set up again.
		/// </summary>
		public float StickAsButtonMinDistance = 0.2f;

		private GUIComponent _focusedComponent;
		public float DelayTimeOut
		{
			get { return _input.DelayTimeOut; }
			set { _input.DelayTimeOut = value; }
		}

		public float RepeatTimeOut
		{
			get { return _input.RepeatTimeOut; }
			set { _input.RepeatTimeOut = value; }
		}

		private Input _input;
		public Input Input
		{
			get { return _input; }
			set { _input = value; }
		}

		private List<GUIComponent> _components = new List<GUIComponent>();
		private List<GUIComponent> _alwaysActiveComponents = new List<GUIComponent>();
		public GUIComponent FocusedComponent
		{
			get { return _focusedComponent; }
		}

		private bool _isActive;
		public bool IsActive
		{
			get { return _isActive; }
		}

		private GUIComponent _defaultFocus;

		/// <summary>
		/// When true, HitTest fires enter and leave only if the cursor position differs from the
		/// previous hit test, so a still cursor does not repeat those events while focus is moved
		/// by other input.
		/// </summary>
		private bool _requireMouseMovementToChangeFocus = true;
		public bool RequireMouseMovementToChangeFocus
		{
			get { return _requireMouseMovementToChangeFocus; }
			set { _requireMouseMovementToChangeFocus = value; }
		}

		private Vector2 _lastHitTestPos = Vector2.Zero;

		public SFGUI(string name)
			: this(name, true, true)
		{

		}

		/// <summary>
		/// When setupDefaultButtonMappings is true, a virtual method is called from the
		/// constructor, so an override runs before the derived class's constructor body has set its
		/// own fields.
		/// </summary>
		public SFGUI(string name, bool autoActivate, bool setupDefaultButtonMappings)
		{
			_name = name;
			_autoActivate = autoActivate;
			_input = new Input();
			_GUIs.Add(this);

			// Hooked only if the mouse exists at construction; Dispose unhooks under the same
			// check.
			if (GameUtil.SwordFishGame.Mouse != null)
				GameUtil.SwordFishGame.Mouse.OnMouseUpdateStarted += new GameUtil.MouseUpdateStarted(OnMouseUpdateStarted);

			if (setupDefaultButtonMappings)
				SetupDefaultButtonMappings();
		}

		/// <summary>
		/// Unhooking with a new delegate instance works because delegates with the same target and
		/// method compare equal.
		/// </summary>
		public override void Dispose()
		{
			if (GameUtil.SwordFishGame.Mouse != null)
				GameUtil.SwordFishGame.Mouse.OnMouseUpdateStarted -= new GameUtil.MouseUpdateStarted(OnMouseUpdateStarted);

			_GUIs.Remove(this);
		}

		public static SFGUI GetGUI(string name)
		{
			// A null or empty name returns the most recently constructed GUI still registered;
			// with none registered the index is -1 and the list throws.
			if (name == null || name == "")
				return _GUIs[_GUIs.Count - 1];

			for (int i = 0; i < _GUIs.Count; ++i)
			{
				if (_GUIs[i].Name == name)
					return _GUIs[i];
			}

			return null;
		}

		private void OnMouseUpdateStarted(object sender, GameUtil.MouseUpdateStartedArgs e)
		{
			// Runs at the start of each mouse update and reopens this GUI to input for the new
			// frame.
			_hasProcessedInputOrChangedFocus = false;
		}

		public override void OnGamestateStarted()
		{
			base.OnGamestateStarted();
			if (_autoActivate)
				Activate();
		}

		public override void OnGamestateStopped()
		{
			base.OnGamestateStopped();
			if (_autoActivate)
				Deactivate();

			// Focus is dropped without calling OnFocusLost, so the next Activate applies the
			// default focus again.
			_focusedComponent = null;
		}

		public override void OnGamestatePaused(bool paused)
		{
			base.OnGamestatePaused(paused);
			if (_autoActivate)
			{
				if (paused)
					Deactivate();
				else
					Activate();
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			_input.Initialize();
		}

		protected override void ProcessTick(float dt)
		{
			if (!_isActive)
				return;

			// While the gamer services guide overlay is visible, input is neither advanced nor
			// offered to components.
			if (GameUtil.SwordFishGame.Instance.UsingGamerServices && Guide.IsVisible)
				return;

			_input.Tick(dt);

			// Without a mouse nothing else clears the flag, so it is reset here every tick.
			if (GameUtil.SwordFishGame.Mouse == null)
				_hasProcessedInputOrChangedFocus = false;

			if (_hasProcessedInputOrChangedFocus)
				return;

			if (_focusedComponent != null)
			{
				// The focused component gets the first chance at the input.
				if (_focusedComponent.ProcessInput(_input))
					NotifyHasProcessedInput();
			}

			// The count is taken once, so components added during the pass are not visited this
			// tick.
			int len = _alwaysActiveComponents.Count;

			for (int i = 0; i < len; ++i)
			{
				// Also stops the pass after the focused component consumed input above, or after a
				// focus change made inside a ProcessInput call that returned false, since SetFocus
				// raises the flag too.
				if (_hasProcessedInputOrChangedFocus)
					return;

				if (_alwaysActiveComponents[i].ProcessInput(_input))
				{
					NotifyHasProcessedInput();
					return;
				}
			}
		}

		public virtual void SetGamepadToUse(PlayerIndex gamepadIndex)
		{
			_input.SetGamepadToUse(gamepadIndex);
		}

		/// <summary>
		/// Directions map to the D-pad, the left stick past StickAsButtonMinDistance, and the arrow
		/// keys. Several logical buttons share a physical one: gamepad A and Enter both drive
		/// Action, Continue and Okay, with A also driving logical A. Gamepad B and Escape drive
		/// BackToPreviousScreen and Cancel, and Escape also drives BackButton.
		/// </summary>
		public virtual void SetupDefaultButtonMappings()
		{
			// Main GUI buttons
			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Up,
				Buttons.DPadUp);
			_input.MapGamepadStickAsButton(
				(int)EnumLogicalButton.Up,
				Buttons.LeftThumbstickUp, StickAsButtonMinDistance);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Up,
				Keys.Up);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Down,
				Buttons.DPadDown);
			_input.MapGamepadStickAsButton(
				(int)EnumLogicalButton.Down,
				Buttons.LeftThumbstickDown, StickAsButtonMinDistance);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Down,
				Keys.Down);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Left,
				Buttons.DPadLeft);
			_input.MapGamepadStickAsButton(
				(int)EnumLogicalButton.Left,
				Buttons.LeftThumbstickLeft, StickAsButtonMinDistance);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Left,
				Keys.Left);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Right,
				Buttons.DPadRight);
			_input.MapGamepadStickAsButton(
				(int)EnumLogicalButton.Right,
				Buttons.LeftThumbstickRight, StickAsButtonMinDistance);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Right,
				Keys.Right);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Action,
				Buttons.A);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Action,
				Keys.Enter);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.BackToPreviousScreen,
				Buttons.B);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.BackToPreviousScreen,
				Keys.Escape);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Cancel,
				Buttons.B);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Cancel,
				Keys.Escape);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Continue,
				Buttons.A);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Continue,
				Keys.Enter);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Okay,
				Buttons.A);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Okay,
				Keys.Enter);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.A,
				Buttons.A);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.A,
				Keys.NumPad1);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.B,
				Buttons.B);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.B,
				Keys.NumPad3);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.X,
				Buttons.X);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.X,
				Keys.NumPad7);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.Y,
				Buttons.Y);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.Y,
				Keys.NumPad9);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.BackButton,
				Buttons.Back);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.BackButton,
				Keys.Escape);

			_input.MapGamepadButtonAsButton(
				(int)EnumLogicalButton.StartButton,
				Buttons.Start);
			_input.MapKeyboardKeyAsButton(
				(int)EnumLogicalButton.StartButton,
				Keys.Space);
		}

		/// <summary>
		/// Duplicates are ignored. AlwaysActive is read only here, so changing it after adding does
		/// not move the component between lists.
		/// </summary>
		public virtual void AddGUIComponent(GUIComponent guiComponent)
		{
			if (!_components.Contains(guiComponent))
				_components.Add(guiComponent);
			if (guiComponent.AlwaysActive && !_alwaysActiveComponents.Contains(guiComponent))
				_alwaysActiveComponents.Add(guiComponent);
		}

		/// <summary>
		/// Returns whether the component was in the main list; a removed focused component loses
		/// focus through UnsetFocus, which ignores the per-frame flag.
		/// </summary>
		public virtual bool RemoveGUIComponent(GUIComponent guiComponent)
		{
			bool ret = _components.Remove(guiComponent);
			_alwaysActiveComponents.Remove(guiComponent);

			if (_focusedComponent == guiComponent)
				UnsetFocus(guiComponent);

			return ret;
		}

		/// <summary>
		/// A null object clears focus; an object without a GUIComponent leaves focus unchanged.
		/// </summary>
		public virtual void SetFocus(T2DSceneObject sceneObject)
		{
			if (sceneObject == null)
			{
				SetFocus((GUIComponent)null);
				return;
			}

			GUIComponent guiComponent = sceneObject.Components.FindComponent<GUIComponent>();
			if (guiComponent == null)
				return;

			SetFocus(guiComponent);
		}

		/// <summary>
		/// Steps run in order: refuse disabled or unfocusable targets, ignore a request for the
		/// current focus, refuse a second change in the same frame, then raise the flag before
		/// OnFocusLost and OnFocusGained. Example: if the focused component's ProcessInput calls
		/// SetFocus on a neighbour, the flag rises, ProcessTick stops before the always-active
		/// components, and another SetFocus that frame is ignored.
		/// </summary>
		public virtual void SetFocus(GUIComponent guiComponent)
		{
			// A component that is not focusable or not enabled cannot take focus; a null request
			// still clears it.
			if (guiComponent != null)
			{
				if (!guiComponent.Focusable)
					return;

				if (guiComponent != null && !guiComponent.Enabled)
					return;
			}

			if (_focusedComponent == guiComponent)
				return;

			if (_hasProcessedInputOrChangedFocus)
				return;

			NotifyHasProcessedInput();

			if (_focusedComponent != null)
				_focusedComponent.OnFocusLost();

			_focusedComponent = guiComponent;
			if (guiComponent != null)
				guiComponent.OnFocusGained();
		}

		/// <summary>
		/// Clears focus only if the object's GUIComponent is the focused one.
		/// </summary>
		public virtual void UnsetFocus(T2DSceneObject sceneObject)
		{
			GUIComponent guiComponent = sceneObject.Components.FindComponent<GUIComponent>();
			if (guiComponent == null)
				return;

			UnsetFocus(guiComponent);
		}

		/// <summary>
		/// Unlike SetFocus, this ignores the per-frame flag and does not raise it; passing null
		/// when nothing is focused does nothing.
		/// </summary>
		public virtual void UnsetFocus(GUIComponent guiComponent)
		{
			if (_focusedComponent == guiComponent)
			{
				if (_focusedComponent != null)
					_focusedComponent.OnFocusLost();

				_focusedComponent = null;
			}
		}

		public virtual void NotifyHasProcessedInput()
		{
			_hasProcessedInputOrChangedFocus = true;
		}

		/// <summary>
		/// Registers with the mouse, notifies every component, then applies the default focus if
		/// nothing is focused; that SetFocus is refused if input was already consumed this frame.
		/// </summary>
		public virtual void Activate()
		{
			if (GameUtil.SwordFishGame.Mouse != null)
				GameUtil.SwordFishGame.Mouse.Register(this);

			_isActive = true;
			int len = _components.Count;
			for (int i = 0; i < len; ++i)
				_components[i].OnGUIActivated();

			if (_focusedComponent == null && _defaultFocus != null)
				SetFocus(_defaultFocus);
		}

		/// <summary>
		/// Used only by Activate, and only when no component has focus at that moment.
		/// </summary>
		public virtual void SetDefaultFocus(GUIComponent guiComponent)
		{
			_defaultFocus = guiComponent;
		}

		/// <summary>
		/// Stores null when the object has no GUIComponent, which leaves Activate with no default
		/// to apply.
		/// </summary>
		public virtual void SetDefaultFocus(T2DSceneObject obj)
		{
			_defaultFocus = obj.Components.FindComponent<GUIComponent>();
		}

		/// <summary>
		/// Focus stays set, so activating again after a pause resumes on the same component.
		/// </summary>
		public virtual void Deactivate()
		{
			if (GameUtil.SwordFishGame.Mouse != null)
				GameUtil.SwordFishGame.Mouse.Unregister(this);

			_isActive = false;
			int len = _components.Count;
			for (int i = 0; i < len; ++i)
				_components[i].OnGUIDectivated();
		}

		/// <summary>
		/// The first component in add order that reports a hit wins, and enter and leave fire only
		/// when it differs from the focused component. Example: with
		/// RequireMouseMovementToChangeFocus on and the cursor resting at (100, 50) over P while Q
		/// has focus, repeated calls see the same position and send nothing. Moving to (101, 50)
		/// sends OnMouseLeave to Q and OnMouseEnter to P. Returns whether any component was hit.
		/// </summary>
		public virtual bool HitTest(Vector2 pos)
		{
			// Once input has been consumed this frame, it reports no hit and leaves the last
			// position unchanged.
			if (_hasProcessedInputOrChangedFocus)
				return false;

			int len = _components.Count;
			GUIComponent gc = null;
			for (int i = 0; i < len; ++i)
			{
				if (_components[i].HitTest(pos))
				{
					gc = _components[i];
					break;
				}
			}

			if (gc != _focusedComponent)
			{
				if (!_requireMouseMovementToChangeFocus || _lastHitTestPos != pos)
				{
					if (_focusedComponent != null)
						_OnMouseLeave(_focusedComponent);
					if (gc != null)
						_OnMouseEnter(gc);
				}
			}

			_lastHitTestPos = pos;

			return (gc != null);
		}

		/// <summary>
		/// Empty GUI-level hooks; component enter and leave go through _OnMouseEnter and
		/// _OnMouseLeave.
		/// </summary>
		public virtual void OnMouseEnter()
		{
		}

		public virtual void OnMouseLeave()
		{
		}

		/// <summary>
		/// Checks the flag again because the leave sent just before it in HitTest may have changed
		/// focus and raised the flag, in which case this enter is skipped.
		/// </summary>
		protected virtual void _OnMouseEnter(GUIComponent gc)
		{
			if (_hasProcessedInputOrChangedFocus)
				return;

			gc.OnMouseEnter();
		}

		protected virtual void _OnMouseLeave(GUIComponent gc)
		{
			if (_hasProcessedInputOrChangedFocus)
				return;

			gc.OnMouseLeave();
		}

		/// <summary>
		/// This and the button and wheel callbacks go only to the focused component, and a true
		/// result raises the per-frame flag as NotifyHasProcessedInput does.
		/// </summary>
		public virtual void OnMouseMove(Vector2 pos)
		{
			if (_hasProcessedInputOrChangedFocus)
				return;

			if (_focusedComponent != null)
			{
				if (_focusedComponent.OnMouseMove(pos))
					_hasProcessedInputOrChangedFocus = true;
			}
		}

		public virtual void OnMouseButtonPressed(GameUtil.Mouse.EnumMouseButton button)
		{
			if (_hasProcessedInputOrChangedFocus)
				return;

			if (_focusedComponent != null)
			{
				if (_focusedComponent.OnMouseButtonPressed(button))
					_hasProcessedInputOrChangedFocus = true;
			}
		}

		public virtual void OnMouseButtonReleased(GameUtil.Mouse.EnumMouseButton button)
		{
			if (_hasProcessedInputOrChangedFocus)
				return;

			if (_focusedComponent != null)
			{
				if (_focusedComponent.OnMouseButtonReleased(button))
					_hasProcessedInputOrChangedFocus = true;
			}
		}

		public virtual void OnMouseButtonClicked(GameUtil.Mouse.EnumMouseButton button)
		{
			if (_hasProcessedInputOrChangedFocus)
				return;

			if (_focusedComponent != null)
			{
				if (_focusedComponent.OnMouseButtonClicked(button))
					_hasProcessedInputOrChangedFocus = true;
			}
		}

		public virtual void OnMouseScrollWheel(int scrollDistance)
		{
			if (_hasProcessedInputOrChangedFocus)
				return;

			if (_focusedComponent != null)
			{
				if (_focusedComponent.OnMouseScrollWheel(scrollDistance))
					_hasProcessedInputOrChangedFocus = true;
			}
		}

	}
}
