using System;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework.Input;

namespace SwordFish.GUI {
    /// <summary>
    /// A simple clickable <see cref="TorqueComponent"/> that invokes an action on its <see cref="GUIComponent"/>.
    /// </summary>
    [TorqueXmlSchemaType]
    public class GUIClickableAction : TorqueComponent, IClickable, IPrimaryAction {

        protected T2DSceneObject    _sceneObject;
        protected GUIComponent      _guiComponent;

        protected GUIActionDelegate _action;
        protected string            _actionParam;

        /// <summary>
        /// The <see cref="GUIActionDelegate"/> called when this GUI is clicked.
        /// </summary>
        public GUIActionDelegate Action {
            get {
                return _action;
            }
            set {
                _action = value;
            }
        }

        /// <summary>
        /// The string parameter that is passed into the <see cref="Action"/> delegate.
        /// </summary>
        public string Param {
            get {
                return _actionParam;
            }
            set {
                _actionParam = value;
            }
        }

        protected override bool _OnRegister(TorqueObject owner) {
            // Registration fails unless the owner is a T2DSceneObject, because the GUIComponent
            // lookup later searches that scene object's component list.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) {
                return false;
            }

            _sceneObject = owner as T2DSceneObject;
            return true;
        }

        protected override void _RegisterInterfaces(TorqueObject owner) {
            base._RegisterInterfaces(owner);

            // Registering under both the Clickable and PrimaryAction names lets code that looks up
            // either interface reach this same object and share one delegate and parameter.
            base.Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.Clickable.ToString(),
                                               String.Empty,
                                               this,
                                               new TorqueInterfaceWrap<IClickable>());
            base.Owner.RegisterCachedInterface(GUIComponent.EnumExtraInterface.PrimaryAction.ToString(),
                                               String.Empty,
                                               this,
                                               new TorqueInterfaceWrap<IPrimaryAction>());
        }

        /// <summary>
        /// Invoke action when clicked. This can be overriden in subclasses.
        /// </summary>
        /// <returns>
        ///  True if the action should stop being processed.
        ///  False if the action should keep proceeding.
        /// </returns>
        protected virtual bool DoAction() {
            // With no action assigned, a click returns false, which the IClickable contract reads
            // as "play no click sound".
            return (_action != null) ? _action.Invoke(GUIComponent, _actionParam) : false;
        }

        protected GUIComponent GUIComponent {
            get {
                // Looked up lazily on first use and cached; if no GUIComponent exists yet the
                // lookup is repeated next time, and a null is passed to the action.
                if (_guiComponent == null) {
                    _guiComponent = _sceneObject.Components.FindComponent<GUIComponent>();
                }
                return _guiComponent;
            }
        }

        #region IClickable Interface

        /// <summary>
        /// Defines a behavior to be called when a user clicks on a GUIComponent.
        /// </summary>
        /// <returns>Whether a sound should be played for the onClick action.</returns>
        public bool OnClicked() {
            // The return value is whatever the action delegate returns, so the delegate decides
            // both whether processing stops and whether a click sound plays.
            return DoAction();
        }

        public GUIActionDelegate GetActionDelegate() {
            return _action;
        }

        public void SetActionDelegate(GUIActionDelegate action) {
            _action = action;
        }

        #endregion

        #region IPrimaryAction Interface

        public string GetActionParam() {
            return _actionParam;
        }

        public void SetActionParam(string param) {
            _actionParam = param;
        }

        #endregion
    }
}
