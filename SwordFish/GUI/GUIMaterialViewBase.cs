using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Materials;
using RenveBex.Torque.MathUtil;
using Microsoft.Xna.Framework;

namespace SwordFish.GUI
{
    /// <summary>
    /// Base class for all materialview based GUI objects
    /// </summary>
    public abstract class GUIMaterialViewBase : TorqueComponent, IFocusHandler, IEnabledHandler, IGUIActivation
    {
        /// <summary>
        /// Object on which we register
        /// </summary>
        protected T2DStaticSprite _sprite;
        /// <summary>
        /// Looked up lazily through the GUIComponent property, because the GUI component may be
        /// added after this one.
        /// </summary>
        protected GUIComponent _guiComponent;

        protected RenderMaterial _focusedMaterial;
        protected RenderMaterial _unfocusedMaterial;
        protected RenderMaterial _disabledMaterial;

        #region Torque overridden

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) {
                return false;   
            }
            // Abort on invalid owner
            if (!(owner is T2DStaticSprite)) return false;

            // Cache owner
            _sprite = (T2DStaticSprite)owner;
            
            return true;
        }

        protected override void _PostRegister()
        {
            base._PostRegister();

            // Default to unfocused material
            _sprite.Material = _unfocusedMaterial;
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);

            // Register ourselves for the focus interface
            base.Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.Focus.ToString(), string.Empty, this, new TorqueInterfaceWrap<IFocusHandler>());

            // Also register ourselves for the enabled/disabled interface
            base.Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.Enabled.ToString(), string.Empty, this, new TorqueInterfaceWrap<IEnabledHandler>());

            // Also register ourselves for initialization after onRegister to handle disabled states
            // correctly.
            base.Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.GUIActivation.ToString(), string.Empty, this, new TorqueInterfaceWrap<IGUIActivation>());
        }

        #endregion

        protected GUIComponent GUIComponent
        {
            get
            {
                if(_guiComponent == null)
                    _guiComponent = _sprite.Components.FindComponent<GUIComponent>();

                return _guiComponent;
            }
        }

        #region IFocusHandler Support
        /// <summary>
        /// Uses the disabled material whenever the component is disabled, even while focused.
        /// </summary>
        public void OnFocusGained()
        {
            if (this.GUIComponent.Enabled)
            {
                _sprite.Material = _focusedMaterial;
            }
            else
            {    
                // This occurs if we were focused before we got disabled, and now we are in
                // the "clear focus" state since we are disabled, therefore, we need to show the
                // disabled state.
                _sprite.Material = _disabledMaterial;
            }
        }

        public void OnFocusLost()
        {
            if (this.GUIComponent.Enabled)
            {
                _sprite.Material = _unfocusedMaterial;
            }
            else
            {
                _sprite.Material = _disabledMaterial;
            }
        }
        #endregion
        #region IEnabledHandler Support
        public void OnEnabled(bool enabled)
        {
            // Enabled notifications can arrive before registration has set _sprite.
            if (_sprite == null)
                return;

            if (enabled)
            {
                // Re-enabling restores the focused look only if this component still holds the
                // GUI's focus.
                if (this.GUIComponent == this.GUIComponent.GUI.FocusedComponent)
                {
                    _sprite.Material = _focusedMaterial;
                }
                else
                {
                    _sprite.Material = _unfocusedMaterial;
                }
            }
            else
            {
                _sprite.Material = _disabledMaterial;
            }
        }
        #endregion
        #region IGUIActivation Support
        /// <summary>
        /// Reapplies the correct material on activation, since focus changes may have happened
        /// while the GUI was inactive.
        /// </summary>
        public void OnGUIActivated()
        {
            // If we still have the focus though sprite was not ticking,
            // show the focus.  Otherwise, show the unfocused state.
            if (this.GUIComponent == this.GUIComponent.GUI.FocusedComponent)
            {
                OnFocusGained();
            }
            else
            {
                OnFocusLost();
            }
        }
        public void OnGUIDeactivated() {
            
        }
        #endregion
    }
}
