/*
 * Reads the XNA mouse state once per update, maps the pointer from virtual display coordinates
 * into scene coordinates through the camera, and turns the changes since the previous pass into
 * events. ProcessUpdate calls ProcessMouse. ProcessMouse first raises the global update, move,
 * wheel and button events, then hit-tests the registered IMouseable components and sends enter,
 * leave, move, wheel and button calls to the one under the pointer. The previous position, wheel
 * value and button states are the shared state that each pass compares against and then overwrites
 * at its end. Mapping uses cached camera values, which are recomputed while marked invalid or on
 * every call when DynamicCamera is set.
 */
using System;
using System.Collections.Generic;

using RenveBex.Torque.Core;
using RenveBex.Torque.GFX;
using RenveBex.Torque.Platform;
using RenveBex.Torque.Materials;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MX = Microsoft.Xna.Framework.Input.Mouse;
using System.ComponentModel;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

namespace SwordFish.GameUtil
{
    public class Mouse : SwordFishXNAComponent
    {
        /// <summary>
        /// These values serve as indices into the per-button arrays, and loop counters are cast
        /// back to this type, so they must stay 0 to NUM_BUTTONS - 1 in this order.
        /// </summary>
        public enum EnumMouseButton
        {
            Left = 0,
            Right = 1,
            Middle = 2,
            X1 = 3,
            X2 = 4,
        }
        /// <summary>
        /// Length of every per-button array. A new button needs both a new enum value and a larger
        /// count.
        /// </summary>
        private const int NUM_BUTTONS = 5;

        #region Events
        public event MouseMoveHandler OnMouseMoved;
        public event MouseButtonHandler OnMouseButton;
        public event MouseScrollWheelHandler OnMouseWheelScrolled;
        public event MouseUpdateStarted OnMouseUpdateStarted;
        #endregion Events

        #region Properties
        /// <summary>
        /// The setter moves the new cursor straight to the current mapped pointer position, so the
        /// value must not be null. After that, ProcessMouse moves the cursor only on passes where
        /// the pointer moved.
        /// </summary>
        public T2DSceneObject Cursor
        {
            get { return _cursor; }
            set
            {
                _cursor = value;
                _cursor.Position = this.CurrentPos;
            }
        }

        /// <summary>
        /// Multiplied by half the cursor's size in ProcessMouse. For example, with size (4, 4) and
        /// offset (1, -1) the cursor is placed at pos - (2, -2).
        /// </summary>
        private Vector2 _cursorHotspotOffset = Vector2.Zero;
        public Vector2 CursorHotspotOffset { get { return _cursorHotspotOffset; } set { _cursorHotspotOffset = value; } }

        /// <summary>
        /// When true, every mapping looks up the camera and recomputes the ratio and centre, which
        /// suits a moving camera. When false, this happens only while CameraInfoInvalid is set.
        /// </summary>
        public bool DynamicCamera
        {
            get { return _dynamicCamera; }
            set { _dynamicCamera = value; }
        }

        /// <summary>
        /// The hit test searches this list in insertion order, so where two components overlap the
        /// one registered earlier wins.
        /// </summary>
        private List<IMouseable> _mousableComponents = new List<IMouseable>();

        /// <summary>
        /// Starts true so that the first mapping reads the camera. UpdateCameraInfo clears it and a
        /// device reset sets it again.
        /// </summary>
        private bool _cameraInfoInvalid = true;
        public bool CameraInfoInvalid
        {
            get { return _cameraInfoInvalid; }
            set { _cameraInfoInvalid = value; }
        }
        /// <summary>
        /// Scene units per virtual display pixel on each axis. _cameraPosition is the scene point
        /// that the centre of the virtual display maps to.
        /// </summary>
        private Vector2 _windowToSceneRatio = Vector2.One;
        private Vector2 _cameraPosition = Vector2.Zero;
        #endregion Properties

        #region Public Functions
        public Mouse(Game game) :
            base(game)
        {
            // Empty
        }

        public override void Initialize()
        {
            // Caches the virtual display size and its half, which the mapping uses on every call.
            _virtualDisplayWidth = GFXDevice.Instance.CurrentVideoMode.VirtualWidth;
            _virtualDisplayHeight = GFXDevice.Instance.CurrentVideoMode.VirtualHeight;
            _virtualDisplayWidthHalf = _virtualDisplayWidth * 0.5f;
            _virtualDisplayHeightHalf = _virtualDisplayHeight * 0.5f;

            // handle device resets
            TorqueEventManager.ListenEvents<bool>(GFXDevice.Instance.DeviceReset, OnDeviceReset);

            // Seeds the previous position and button states from the current mouse, so the first
            // ProcessMouse does not report buttons that are already held as presses.
            MouseState mouseState = MX.GetState();
            _prevPos = MapCoordinatesWindowToScene(mouseState.X, mouseState.Y);

            for (int i = 0; i < NUM_BUTTONS; i++)
                _prevButtonPressedState[i] = ButtonIsPressed(mouseState, (EnumMouseButton)i);

            base.Initialize();
        }

        /// <summary>
        /// Called through the DeviceReset event subscribed in Initialize. The bool argument is not
        /// used.
        /// </summary>
        private void OnDeviceReset(string eventName, bool blah)
        {
            // Update the virtual display width and height, and its half
            _virtualDisplayWidth = GFXDevice.Instance.CurrentVideoMode.VirtualWidth;
            _virtualDisplayHeight = GFXDevice.Instance.CurrentVideoMode.VirtualHeight;
            _virtualDisplayWidthHalf = _virtualDisplayWidth * 0.5f;
            _virtualDisplayHeightHalf = _virtualDisplayHeight * 0.5f;
            // The window-to-scene ratio depends on that size, so it is worked out again.
            CameraInfoInvalid = true;
        }

        public bool ButtonIsPressed(EnumMouseButton button)
        {
            return ButtonIsPressed(MX.GetState(), button);
        }

        /// <summary>
        /// Maps an enum value onto the matching ButtonState field of a MouseState. Any other value
        /// counts as not pressed.
        /// </summary>
        protected bool ButtonIsPressed(MouseState state, EnumMouseButton button)
        {
            switch (button)
            {
                case EnumMouseButton.Left:
                    return (state.LeftButton == ButtonState.Pressed);
                case EnumMouseButton.Right:
                    return (state.RightButton == ButtonState.Pressed);
                case EnumMouseButton.Middle:
                    return (state.MiddleButton == ButtonState.Pressed);
                case EnumMouseButton.X1:
                    return (state.XButton1 == ButtonState.Pressed);
                case EnumMouseButton.X2:
                    return (state.XButton2 == ButtonState.Pressed);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Capture flags are indexed by the enum's integer value, so a value outside 0 to 4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public bool ButtonCapturesInput(EnumMouseButton button)
        {
            return _buttonCapturesInput[(int)button];
        }

        /// <summary>
        /// While a button whose flag is set is held, InputIsCaptured keeps the active component
        /// receiving input even when the pointer is outside it.
        /// </summary>
        public void SetButtonCapturesInput(EnumMouseButton button, bool capture)
        {
            _buttonCapturesInput[(int)button] = capture;
        }

        /// <summary>
        /// Duplicates are ignored, so each component is hit-tested at most once per pass.
        /// </summary>
        public void Register(IMouseable component)
        {
            if (!_mousableComponents.Contains(component))
                _mousableComponents.Add(component);
        }

        /// <summary>
        /// Clearing the active component keeps ProcessMouse from sending OnMouseLeave or any other
        /// call to a component that has been removed.
        /// </summary>
        public void Unregister(IMouseable component)
        {
            _mousableComponents.Remove(component);
            if (_activeMousableComponent == component)
                _activeMousableComponent = null;
        }

        public bool IsRegistered(IMouseable component)
        {
            return _mousableComponents.Contains(component);
        }
        #endregion Public Functions

        #region Events
        /// <summary>
        /// Utility function to FireEvent events
        /// </summary>
        protected virtual void FireEvent_MouseMoved(MouseMoveArgs args)
        {
            // Invoke the event.
            if (OnMouseMoved != null)
                OnMouseMoved(this, args);
        }

        /// <summary>
        /// Utility function to FireEvent events
        /// </summary>
        protected virtual void FireEvent_MouseButton(MouseButtonArgs args)
        {
            // Invoke the event.
            if (OnMouseButton != null)
                OnMouseButton(this, args);
        }

        /// <summary>
        /// Utility function to FireEvent events
        /// </summary>
        protected virtual void FireEvent_MouseScrollWheel(MouseScrollWheelArgs args)
        {
            // Invoke the event.
            if (OnMouseWheelScrolled != null)
                OnMouseWheelScrolled(this, args);
        }

        /// <summary>
        /// Utility function to FireEvent events
        /// </summary>
        protected virtual void FireEvent_MouseUpdateStarted(MouseUpdateStartedArgs args)
        {
            // Invoke the event.
            if (OnMouseUpdateStarted != null)
                OnMouseUpdateStarted(this, args);
        }
        #endregion Events

        #region Protected Internal Functions
        protected override void ProcessUpdate(GameTime gameTime)
        {
            ProcessMouse();
            base.ProcessUpdate(gameTime);
        }

        /// <summary>
        /// The steps run in a fixed order: update-started event, one state sample, cursor move,
        /// global events, component dispatch, and last the copy into the previous-pass fields.
        /// Every comparison needs the old values, so the copy must stay at the end.
        /// </summary>
        protected virtual void ProcessMouse()
        {
            FireEvent_MouseUpdateStarted(new MouseUpdateStartedArgs());

            MouseState state = MX.GetState();
            Vector2 pos = MapCoordinatesWindowToScene(state.X, state.Y);
            // All button states are taken from the single sample above, so one pass sees a
            // consistent set.
            bool[] buttonIsPressedState = new bool[NUM_BUTTONS];
            int scrollWheelValue = state.ScrollWheelValue;

            for (int i = 0; i < NUM_BUTTONS; i++)
                buttonIsPressedState[i] = ButtonIsPressed(state, (EnumMouseButton)i);

            if (_cursor != null && pos != _prevPos)
                _cursor.Position = pos - (CursorHotspotOffset * _cursor.Size * 0.5f);

            if (pos != _prevPos)
                FireEvent_MouseMoved(new MouseMoveArgs(pos));

            // The wheel value is cumulative, so listeners get the difference from the last pass.
            // For example, 360 after 240 gives 120.
            if (scrollWheelValue != _prevScrollWheelValue)
                FireEvent_MouseScrollWheel(new MouseScrollWheelArgs(scrollWheelValue - _prevScrollWheelValue));

            // Global button events fire for both press and release, and IsPressed holds the new
            // state.
            for (int i = 0; i < NUM_BUTTONS; i++)
            {
                if (buttonIsPressedState[i] != _prevButtonPressedState[i])
                    FireEvent_MouseButton(new MouseButtonArgs((EnumMouseButton)i, buttonIsPressedState[i]));
            }

            IMouseable hitComponent = null;
            // While input is captured, the hit test is skipped and the active component stays the
            // target wherever the pointer is.
            if (!InputIsCaptured())
            {  // Find the component that the mouse is (currently) on
                int count = _mousableComponents.Count;
                for (int index = 0; index < count; index++)
                {
                    if (_mousableComponents[index].HitTest(pos))
                    {
                        hitComponent = _mousableComponents[index];
                        break;
                    }
                }
            }
            else
                hitComponent = _activeMousableComponent;

            // Send Messages to Active Mousable Component
            if (hitComponent == _activeMousableComponent && _activeMousableComponent != null)
            {
                if (pos != _prevPos)
                    _activeMousableComponent.OnMouseMove(pos);

                if (scrollWheelValue != _prevScrollWheelValue)
                    _activeMousableComponent.OnMouseScrollWheel(scrollWheelValue - _prevScrollWheelValue);

                // button press/release/click events
                for (int i = 0; i < NUM_BUTTONS; i++)
                {
                    // A press is a change from false to true between passes. A release is a change
                    // from true to false and is followed at once by a click call for the same
                    // button.
                    if (!_prevButtonPressedState[i] && buttonIsPressedState[i])
                        _activeMousableComponent.OnMouseButtonPressed((EnumMouseButton)i);

                    if (_prevButtonPressedState[i] && !buttonIsPressedState[i])
                    {
                        _activeMousableComponent.OnMouseButtonReleased((EnumMouseButton)i);
                        _activeMousableComponent.OnMouseButtonClicked((EnumMouseButton)i);
                    }
                }
            }
            else if (hitComponent != null)
            {
                if (_activeMousableComponent != null)
                    _activeMousableComponent.OnMouseLeave();
                _activeMousableComponent = hitComponent;
                _activeMousableComponent.OnMouseEnter();
            }
            else if (_activeMousableComponent != null)
            {
                _activeMousableComponent.OnMouseLeave();
                _activeMousableComponent = null;
            }

            _prevPos = pos;
            _prevScrollWheelValue = scrollWheelValue;
            for (int i = 0; i < NUM_BUTTONS; i++)
                _prevButtonPressedState[i] = buttonIsPressedState[i];
        }

        /// <summary>
        /// Reads the previous pass's button states, because it runs before ProcessMouse copies in
        /// the new ones. As a result, capture starts on the pass after a press and still holds on
        /// the pass of the release, so the release reaches the active component. With no active
        /// component, nothing can hold capture.
        /// </summary>
        private bool InputIsCaptured()
        {
            if (_activeMousableComponent == null)
                return false;

            for (int i = 0; i < NUM_BUTTONS; i++)
            {
                if (_prevButtonPressedState[i]
                    && _buttonCapturesInput[i])
                    return true;
            }

            return false;
        }

        public void UpdateCameraInfo(T2DSceneCamera camera)
        {
            // A null camera leaves the cached values and CameraInfoInvalid unchanged, so the next
            // mapping tries again.
            if (camera == null)
                return;

            Vector2 cameraMin = camera.SceneMin;
            Vector2 cameraMax = camera.SceneMax;
            float sceneWidth = cameraMax.X - cameraMin.X;
            float sceneHeight = cameraMax.Y - cameraMin.Y;

            // Visible scene size divided by virtual display size. For example, a 100 by 75 scene
            // on an 800 by 600 display gives 0.125 on both axes.
            _windowToSceneRatio = new Vector2(sceneWidth / _virtualDisplayWidth, sceneHeight / _virtualDisplayHeight);
            _cameraPosition = camera.CenterPosition;
            this.CameraInfoInvalid = false;
        }

        /// <summary>
        /// Offsets the point from the display centre, scales it, and adds the camera centre. For
        /// example, with an 800 by 600 display, ratio 0.125 and camera centre (10, 0), the point
        /// (600, 150) maps to ((600 - 400) * 0.125 + 10, (150 - 300) * 0.125) = (35, -18.75).
        /// </summary>
        protected Vector2 MapCoordinatesWindowToScene(float x, float y)
        {
            if (CameraInfoInvalid || DynamicCamera)
            {
                T2DSceneCamera camera = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>();
                UpdateCameraInfo(camera);
            }

            return new Vector2((x - _virtualDisplayWidthHalf) * _windowToSceneRatio.X + _cameraPosition.X,
                               (y - _virtualDisplayHeightHalf) * _windowToSceneRatio.Y + _cameraPosition.Y);
        }

        protected Vector2 MapCoordinatesWindowToScene(Vector2 position)
        {
            return MapCoordinatesWindowToScene(position.X, position.Y);
        }

        /// <summary>
        /// Reads the raw cumulative value from a new sample, not the value stored by the last
        /// update.
        /// </summary>
        public int ScrollWheelValue
        {
            get { return MX.GetState().ScrollWheelValue; }
        }

        /// <summary>
        /// Takes a new sample and maps it, so the result can differ from the position seen by the
        /// last ProcessMouse.
        /// </summary>
        public Vector2 CurrentPos
        {
            get
            {
                MouseState state = MX.GetState();
                return MapCoordinatesWindowToScene(state.X, state.Y);
            }
        }
        #endregion Protected Internal Functions

        #region Private Copied
        private float _virtualDisplayWidth;
        private float _virtualDisplayHeight;
        private float _virtualDisplayWidthHalf;
        private float _virtualDisplayHeightHalf;
        private T2DSceneObject _cursor;

        private bool _dynamicCamera;
        private Vector2 _prevPos;

        /// <summary>
        /// The component that last received OnMouseEnter and has not yet been left. It is the
        /// target of all per-component calls.
        /// </summary>
        private IMouseable _activeMousableComponent;

        private int _prevScrollWheelValue;
        private bool[] _prevButtonPressedState = new bool[NUM_BUTTONS];
        private bool[] _buttonCapturesInput = new bool[NUM_BUTTONS];



        #endregion Private Copied
    }

    #region Delegate
    /// <summary>
    /// The position is in scene coordinates, already mapped from the window.
    /// </summary>
    public class MouseMoveArgs : EventArgs
    {
        private Vector2 _position;
        public Vector2 Position { get { return _position; } }

        public MouseMoveArgs(Vector2 position)
        {
            _position = position;
        }
    }

    public class MouseButtonArgs : EventArgs
    {
        private Mouse.EnumMouseButton _button;
        public Mouse.EnumMouseButton Button { get { return _button; } }

        private bool _isPressed;
        public bool IsPressed { get { return _isPressed; } }

        public MouseButtonArgs(Mouse.EnumMouseButton button, bool isPressed)
        {
            _button = button;
            _isPressed = isPressed;
        }
    }

    /// <summary>
    /// The change in the cumulative wheel value since the previous update, negative when the value
    /// went down.
    /// </summary>
    public class MouseScrollWheelArgs : EventArgs
    {
        private int _scrollDistance;
        public int ScrollDistance { get { return _scrollDistance; } }

        public MouseScrollWheelArgs(int scrollDistance)
        {
            _scrollDistance = scrollDistance;
        }
    }

    public class MouseUpdateStartedArgs : EventArgs
    {
        public MouseUpdateStartedArgs()
        {
        }
    }
    #endregion Delegate
}
