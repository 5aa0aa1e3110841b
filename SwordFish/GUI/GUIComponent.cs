/*
 * Manages a GUI element on a 2D scene object: it joins a named SFGUI when registered and hands
 * focus, enable, activation, click, keyboard-style and mouse events to other components on the
 * same owner. At registration it collects those components by interface name into typed lists,
 * adds itself to the GUI and can claim default focus; unregistering removes it again. Each
 * dispatcher treats a null list like an empty one. ProcessInput and HitTest stop at the first
 * handler that returns true; the other bool dispatchers call every handler and report whether any
 * returned true. HitTest falls back to a box around the scene object when no hit-test handler
 * exists.
 */
using System.Collections.Generic;

using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;

using Microsoft.Xna.Framework;

using SwordFish.GameUtil;

namespace SwordFish.GUI
{
    [TorqueXmlSchemaType]
    public class GUIComponent : TorqueComponent
    {
        /// <summary>
        /// Read only in _OnRegister, so changing it after registration does not move focus.
        /// </summary>
        private bool _isDefaultFocus = false;
        /// <summary>
        /// Among the mouse paths here, only HitTest checks this flag; the other mouse methods are
        /// gated by Mousable alone.
        /// </summary>
        private bool _enabled = true;
        private bool _alwaysActive = false;
        private bool _mousable = true;
        private bool _focusable = true;

        /// <summary>
        /// Key passed to SFGUI.GetGUI in _OnRegister, so it must be set before the owner registers.
        /// </summary>
        private string _guiName;
        /// <summary>
        /// Assigned in _OnRegister and set back to null in _OnUnregister, so GUI is null outside
        /// registration.
        /// </summary>
        private SFGUI _gui;

        /// <summary>
        /// Read by OnMouseEnter: when true, entering the element asks the GUI to focus it.
        /// </summary>
        private bool _gainFocusOnMouseEnter = true;
        /// <summary>
        /// Read by OnMouseLeave: when true, leaving the element asks the GUI to drop its focus.
        /// </summary>
        private bool _loseFocusOnMouseLeave = false;
        
        /// <summary>
        /// The owner, cached at registration; HitTest's fallback box is built from its Position and
        /// Size.
        /// </summary>
        protected T2DSceneObject _sceneObject;

        /// <summary>
        /// Each member's ToString() is the interface name GetRegisteredInterfaces looks up on the
        /// owner, so renaming a member changes which components are found.
        /// </summary>
        public enum EnumCoreInterface
        {
            Input,
            Focus,
            Enabled,
            GUIActivation,
            Clickable,
            Dragable,
            Draggable,
            Popup,
            Resizeable,
            Textbox,
            Theme,
            Tooltip,
            Updater,
        }
        /// <summary>
        /// As with EnumCoreInterface, the member names themselves are the lookup keys for the mouse
        /// handler lists.
        /// </summary>
        public enum EnumMouseInterface
        {
            HitTest,
            EnterLeave,
            Move,
            Button,
            ScrollWheel,
        }
        public enum EnumExtraInterface
        {
            PrimaryAction,
            SecondaryAction,
            Enable,
        }

        /// <summary>
        /// Each list stays null until GetRegisteredInterfaces finds at least one interface of its
        /// kind on the owner.
        /// </summary>
        private List<TorqueInterfaceWrap<IInputHandler>> _inputHandlers      = null;
        private List<TorqueInterfaceWrap<IFocusHandler>> _focusHandlers      = null;
        private List<TorqueInterfaceWrap<IEnabledHandler>> _enabledHandlers    = null;
        private List<TorqueInterfaceWrap<IGUIActivation>> _guiActivationHandlers   = null;

        private List<TorqueInterfaceWrap<IMouseHitTestHandler>> _mouseHitTestHandlers = null;
        private List<TorqueInterfaceWrap<IMouseOnEnterLeaveHandler>> _mouseOnEnterLeaveHandlers = null;
        private List<TorqueInterfaceWrap<IMouseOnMoveHandler>> _mouseOnMoveHandlers    = null;
        private List<TorqueInterfaceWrap<IMouseButtonHandler>> _mouseButtonHandlers    = null;
        private List<TorqueInterfaceWrap<IMouseOnScrollWheelHandler>> _mouseOnScrollWheelHandlers = null;

        private List<TorqueInterfaceWrap<IClickable>> _clickableHandlers = null;


        /// <summary>
        /// Casts Owner on every read and yields null for any other owner type; _sceneObject holds
        /// the same cast, cached at registration.
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return (Owner as T2DSceneObject); }
        }

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public bool IsDefaultFocus
        {
            get { return _isDefaultFocus; }
            set { _isDefaultFocus = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "1")]
        public bool Enabled
        {
            get { return _enabled; }
            // Every assignment notifies the enabled handlers, even when the value is unchanged;
            // before registration the handler list is still null, so nobody is told.
            set
            {
                _enabled = value;
                OnEnabled(_enabled);
            }
        }

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public bool AlwaysActive
        {
            get { return _alwaysActive; }
            set { _alwaysActive = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "1")]
        public bool Focusable
        {
            get { return _focusable; }
            set { _focusable = value; }
        }

        public string GUIName
        {
            get { return _guiName; }
            set { _guiName = value; }
        }

        /// <summary>
        /// Null until _OnRegister resolves GUIName, and null again after _OnUnregister.
        /// </summary>
        public SFGUI GUI
        {
            get { return _gui; }
        }

        [TorqueXmlSchemaType(DefaultValue = "1")]
        public bool Mousable
        {
            get { return _mousable; }
            set { _mousable = value; }
        }

        /// <summary>
        /// Backs _gainFocusOnMouseEnter; the property name says "MouseOver" but the flag is used on
        /// mouse enter.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "1")]
        public bool GainFocusOnMouseOver
        {
            get { return _gainFocusOnMouseEnter; }
            set { _gainFocusOnMouseEnter = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public bool LoseFocusOnMouseOff
        {
            get { return _loseFocusOnMouseLeave; }
            set { _loseFocusOnMouseLeave = value; }
        }

        /// <summary>
        /// Gives the input to each input handler in list order and stops at the first that returns
        /// true. For example, with two handlers returning false then true, the result is true and
        /// the click fallback never runs.
        /// </summary>
        public virtual bool ProcessInput(Input input)
        {
            if(_inputHandlers != null && _inputHandlers.Count > 0)
            {
                for(int i=0;i<_inputHandlers.Count;++i)
                {
                    if(_inputHandlers[i].Wrap.ProcessInput(input) == true)
                    {
                        return true;
                    }
                } 
            }
            // Short-circuit: OnClicked runs only when the StartButton logical button was pressed
            // this frame, and the result is true only if a clickable handler accepted the click.
            if(input.WasPressed((int)SFGUI.EnumLogicalButton.StartButton) == true && OnClicked())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calls every focus handler in order; there is no result, so no handler can stop the
        /// others.
        /// </summary>
        public virtual void OnFocusGained()
        {
            if(_focusHandlers == null || _focusHandlers.Count == 0)
            {
                return;
            }
            for(int i=0;i<_focusHandlers.Count;++i)
            {
                _focusHandlers[i].Wrap.OnFocusGained();
            }
        }
        public virtual void OnFocusLost()
        {
            if (_focusHandlers == null || _focusHandlers.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _focusHandlers.Count; ++i)
            {
                _focusHandlers[i].Wrap.OnFocusLost();
            }
        }

        /// <summary>
        /// Receives the new value from the Enabled setter and passes it unchanged to every enabled
        /// handler.
        /// </summary>
        public virtual void OnEnabled(bool enabled)
        {
            if (_enabledHandlers == null || _enabledHandlers.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _enabledHandlers.Count; ++i)
            {
                _enabledHandlers[i].Wrap.OnEnabled(enabled);
            }
        }

        /// <summary>
        /// Calls OnGUIActivated on every GUI-activation handler; the same list also serves
        /// deactivation.
        /// </summary>
        public virtual void OnGUIActivated()
        {
            if (_guiActivationHandlers == null || _guiActivationHandlers.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _guiActivationHandlers.Count; ++i)
            {
                _guiActivationHandlers[i].Wrap.OnGUIActivated();
            }
        }

        /// <summary>
        /// Uses the method name as spelled here and calls OnGUIDeactivated on each activation
        /// handler.
        /// </summary>
        public virtual void OnGUIDectivated()
        {
            if (_guiActivationHandlers == null || _guiActivationHandlers.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _guiActivationHandlers.Count; ++i)
            {
                _guiActivationHandlers[i].Wrap.OnGUIDeactivated();
            }
        }

        /// <summary>
        /// Calls every clickable handler, even after one returns true, and returns true if any did;
        /// with no handlers the result is false.
        /// </summary>
        protected virtual bool OnClicked()
        {
            if(_clickableHandlers == null || _clickableHandlers.Count == 0)
            {
                return false;
            }
            bool retVal = false;
            for(int i=0;i<_clickableHandlers.Count;++i)
            {
                if(_clickableHandlers[i].Wrap.OnClicked() == true)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Order matters: the owner type is checked before it is cached, and the handler lists are
        /// filled before the component is added to the GUI and before default focus is set. A false
        /// from the base or a non-T2DSceneObject owner ends registration before the GUI is touched.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (base._OnRegister(owner) == false)
                return false;

            if (!(owner is RenveBex.Torque.T2D.T2DSceneObject))
                return false;

            _sceneObject = owner as RenveBex.Torque.T2D.T2DSceneObject;

            GetRegisteredInterfaces();
            
            // Resolves the GUI by the configured name; the result is used directly, with no null
            // check, in the next line.
            _gui = SFGUI.GetGUI(_guiName);
            _gui.AddGUIComponent(this);

            // Goes through the GUI property, which now returns the instance fetched just above.
            if(_isDefaultFocus == true)
            {
                GUI.SetDefaultFocus(this);
            }
            
            return true;
        }

        /// <summary>
        /// For each handler kind, a single-item GetInterface probe decides whether to fill the
        /// list. The list is created only once, and it is cleared before GetInterfaceList appends
        /// to it, so a repeated call replaces the entries instead of duplicating them. Each lookup
        /// uses the enum member's text, such as "Input", with an empty second name argument.
        /// </summary>
        protected virtual void GetRegisteredInterfaces()
        {
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IInputHandler>>(EnumCoreInterface.Input.ToString(), string.Empty) != null)
            {
                if (_inputHandlers == null)
                {
                    _inputHandlers = new List<TorqueInterfaceWrap<IInputHandler>>();
                }
                _inputHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IInputHandler>>(EnumCoreInterface.Input.ToString(), string.Empty, _inputHandlers);
            }
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IFocusHandler>>(EnumCoreInterface.Focus.ToString(), string.Empty) != null)
            {
                if (_focusHandlers == null)
                {
                    _focusHandlers = new List<TorqueInterfaceWrap<IFocusHandler>>();
                }
                _focusHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IFocusHandler>>(EnumCoreInterface.Focus.ToString(), string.Empty, _focusHandlers);
            }
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IEnabledHandler>>(EnumCoreInterface.Enabled.ToString(), string.Empty) != null)
            {
                if (_enabledHandlers == null)
                {
                    _enabledHandlers = new List<TorqueInterfaceWrap<IEnabledHandler>>();
                }
                _enabledHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IEnabledHandler>>(EnumCoreInterface.Enabled.ToString(), string.Empty, _enabledHandlers);
            }
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IGUIActivation>>(EnumCoreInterface.GUIActivation.ToString(), string.Empty) != null)
            {
                if (_guiActivationHandlers == null)
                {
                    _guiActivationHandlers = new List<TorqueInterfaceWrap<IGUIActivation>>();
                }
                _guiActivationHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IGUIActivation>>(EnumCoreInterface.GUIActivation.ToString(), string.Empty, _guiActivationHandlers);
            }
            if(Owner.Components.GetInterface<TorqueInterfaceWrap<IClickable>>(EnumCoreInterface.Clickable.ToString(), string.Empty) != null)
            {
                if(_clickableHandlers == null)
                {
                    _clickableHandlers = new List<TorqueInterfaceWrap<IClickable>>();
                }
                _clickableHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IClickable>>(EnumCoreInterface.Clickable.ToString(), string.Empty, _clickableHandlers);
            }
            

            // The mouse handler lists use the same probe, create, clear and fill pattern, keyed by
            // EnumMouseInterface names.
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IMouseHitTestHandler>>(EnumMouseInterface.HitTest.ToString(), string.Empty) != null)
            {
                if (_mouseHitTestHandlers == null)
                {
                    _mouseHitTestHandlers = new List<TorqueInterfaceWrap<IMouseHitTestHandler>>();
                }
                _mouseHitTestHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IMouseHitTestHandler>>(EnumMouseInterface.HitTest.ToString(), string.Empty, _mouseHitTestHandlers);
            }
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IMouseOnEnterLeaveHandler>>(EnumMouseInterface.EnterLeave.ToString(), string.Empty) != null)
            {
                if (_mouseOnEnterLeaveHandlers == null)
                {
                    _mouseOnEnterLeaveHandlers = new List<TorqueInterfaceWrap<IMouseOnEnterLeaveHandler>>();
                }
                _mouseOnEnterLeaveHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IMouseOnEnterLeaveHandler>>(EnumMouseInterface.EnterLeave.ToString(), string.Empty, _mouseOnEnterLeaveHandlers);
            }
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IMouseOnMoveHandler>>(EnumMouseInterface.Move.ToString(), string.Empty) != null)
            {
                if (_mouseOnMoveHandlers == null)
                {
                    _mouseOnMoveHandlers = new List<TorqueInterfaceWrap<IMouseOnMoveHandler>>();
                }
                _mouseOnMoveHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IMouseOnMoveHandler>>(EnumMouseInterface.Move.ToString(), string.Empty, _mouseOnMoveHandlers);
            }
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IMouseButtonHandler>>(EnumMouseInterface.Button.ToString(), string.Empty) != null)
            {
                if (_mouseButtonHandlers == null)
                {
                    _mouseButtonHandlers = new List<TorqueInterfaceWrap<IMouseButtonHandler>>();
                }
                _mouseButtonHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IMouseButtonHandler>>(EnumMouseInterface.Button.ToString(), string.Empty, _mouseButtonHandlers);
            }
            if (Owner.Components.GetInterface<TorqueInterfaceWrap<IMouseOnScrollWheelHandler>>(EnumMouseInterface.ScrollWheel.ToString(), string.Empty) != null)
            {
                if (_mouseOnScrollWheelHandlers == null)
                {
                    _mouseOnScrollWheelHandlers = new List<TorqueInterfaceWrap<IMouseOnScrollWheelHandler>>();
                }
                _mouseOnScrollWheelHandlers.Clear();
                Owner.Components.GetInterfaceList<TorqueInterfaceWrap<IMouseOnScrollWheelHandler>>(EnumMouseInterface.ScrollWheel.ToString(), string.Empty, _mouseOnScrollWheelHandlers);
            }
        }

        /// <summary>
        /// Leaves the GUI before base unregistration and clears _gui, so GUI reads null afterwards.
        /// </summary>
        protected override void _OnUnregister()
        {
            _gui.RemoveGUIComponent(this);
            _gui = null;
            base._OnUnregister();
        }







        /// <summary>
        /// Both Mousable and Enabled must be true. With no hit-test handlers, the point must lie
        /// strictly inside a box centred on Position with the object's full Size. For example,
        /// Position (10,20) and Size (4,2) accept x in (8,12) and y in (19,21), and (12,20) on the
        /// edge is a miss. Otherwise the first handler that reports a hit decides, and the box is
        /// not checked.
        /// </summary>
        public virtual bool HitTest(Vector2 pos)
        {
            if(_mousable == false)
            {
                return false;
            }
            if(_enabled == false)
            {
                return false;
            }
            if (_mouseHitTestHandlers == null || _mouseHitTestHandlers.Count == 0)
            {
                float width = 0.5f * _sceneObject.Size.X;
                float height = 0.5f * _sceneObject.Size.Y;
                if (pos.X > _sceneObject.Position.X - width && pos.X < _sceneObject.Position.X + width && pos.Y > _sceneObject.Position.Y - height && pos.Y < _sceneObject.Position.Y + height)
                {
                    return true;
                }
                return false;
            }
            for (int i = 0; i < _mouseHitTestHandlers.Count; ++i)
            {
                if (_mouseHitTestHandlers[i].Wrap.HitTest(pos) == true)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Focus is requested before the enter handlers run, and only when GainFocusOnMouseOver is
        /// set; a non-mousable element gets neither.
        /// </summary>
        public virtual void OnMouseEnter()
        {
            if(_mousable == false)
            {
                return;
            }
            if(_gainFocusOnMouseEnter == true)
            {
                GUI.SetFocus(this);
            }
            if (_mouseOnEnterLeaveHandlers == null || _mouseOnEnterLeaveHandlers.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _mouseOnEnterLeaveHandlers.Count; ++i)
            {
                _mouseOnEnterLeaveHandlers[i].Wrap.OnMouseEnter();
            }
        }
        /// <summary>
        /// Mirrors OnMouseEnter: focus is dropped through the GUI first, if LoseFocusOnMouseOff is
        /// set, and then the leave handlers run.
        /// </summary>
        public virtual void OnMouseLeave()
        {
            if (_mousable == false)
            {
                return;
            }
            if (_loseFocusOnMouseLeave == true)
            {
                GUI.UnsetFocus(this);
            }
            if (_mouseOnEnterLeaveHandlers == null || _mouseOnEnterLeaveHandlers.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _mouseOnEnterLeaveHandlers.Count; ++i)
            {
                _mouseOnEnterLeaveHandlers[i].Wrap.OnMouseLeave();
            }
        }

        /// <summary>
        /// Passes the position to every move handler and returns true if any of them handled it;
        /// with no handlers the result is false.
        /// </summary>
        public virtual bool OnMouseMove(Vector2 pos)
        {
            if (_mousable == false)
            {
                return false;
            }
            if (_mouseOnMoveHandlers == null || _mouseOnMoveHandlers.Count == 0)
            {
                return false;
            }
            bool retVal = false;
            for (int i = 0; i < _mouseOnMoveHandlers.Count; ++i)
            {
                if(_mouseOnMoveHandlers[i].Wrap.OnMouseMove(pos) == true)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Calls every button handler with the button and returns true if any handled the press.
        /// </summary>
        public virtual bool OnMouseButtonPressed(Mouse.EnumMouseButton button)
        {
            if (_mousable == false)
            {
                return false;
            }
            if (_mouseButtonHandlers == null || _mouseButtonHandlers.Count == 0)
            {
                return false;
            }
            bool retVal = false;
            for (int i = 0; i < _mouseButtonHandlers.Count; ++i)
            {
                if(_mouseButtonHandlers[i].Wrap.OnMouseButtonPressed(button) == true)
                {
                    retVal = true;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Same pattern as the press: every handler is called, and the results are OR-ed together.
        /// </summary>
        public virtual bool OnMouseButtonReleased(Mouse.EnumMouseButton button)
        {
            if (_mousable == false)
            {
                return false;
            }
            if (_mouseButtonHandlers == null || _mouseButtonHandlers.Count == 0)
            {
                return false;
            }
            bool retVal = false;
            for (int i = 0; i < _mouseButtonHandlers.Count; ++i)
            {
                if (_mouseButtonHandlers[i].Wrap.OnMouseButtonReleased(button) == true)
                {
                    retVal = true;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Button handlers get the first chance. If none returns true, including when there are
        /// none, the result comes from OnClicked instead. A mouse click can therefore reach the
        /// same clickable handlers as the StartButton path in ProcessInput.
        /// </summary>
        public virtual bool OnMouseButtonClicked(Mouse.EnumMouseButton button)
        {
            if (_mousable == false)
            {
                return false;
            }
            bool retVal = false;
            if (_mouseButtonHandlers != null && _mouseButtonHandlers.Count > 0)
            {
                for (int i = 0; i < _mouseButtonHandlers.Count; ++i)
                {
                    if (_mouseButtonHandlers[i].Wrap.OnMouseButtonClicked(button) == true)
                    {
                        retVal = true;
                    }
                }
            }
            if (retVal == false)
                return OnClicked() || retVal;
            return retVal;
        }

        /// <summary>
        /// Calls every scroll handler with the distance and returns true if any consumed it.
        /// </summary>
        public virtual bool OnMouseScrollWheel(int scrollDistance)
        {
            if (_mousable == false)
            {
                return false;
            }
            if (_mouseOnScrollWheelHandlers == null || _mouseOnScrollWheelHandlers.Count == 0)
            {
                return false;
            }
            bool retVal = false;
            for (int i = 0; i < _mouseOnScrollWheelHandlers.Count; ++i)
            {
                if (_mouseOnScrollWheelHandlers[i].Wrap.OnMouseScrollWheel(scrollDistance) == true)
                {
                    retVal = true;
                }
            }
            return retVal;
        }
        
    }
}
