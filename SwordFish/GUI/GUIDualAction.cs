/*
 * Lets a T2DSceneObject map two logical buttons to two action delegates. It registers itself as
 * the owner's Input interface, and on each ProcessInput call it checks button one and then button
 * two and runs the matching action. Each action is given the owner's GUIComponent, found on first
 * use and then cached, along with its own parameter string. Registration fails when the owner is
 * not a T2DSceneObject.
 */
using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SwordFish.GUI
{
    [TorqueXmlSchemaType]
    public class GUIDualAction : TorqueComponent, IInputHandler
    {
        /// <summary>
        /// Set in _OnRegister. The GUIComponent lookup reads this object's components, so actions
        /// can only run after registration has succeeded.
        /// </summary>
        protected T2DSceneObject _sceneObject;

        /// <summary>
        /// Stays null until the GUIComponent property is first read.
        /// </summary>
        protected GUIComponent _guiComponent;

        protected GUIActionDelegate _action1;
        public GUIActionDelegate Action1 { get { return _action1; } set { _action1 = value; } }

        protected GUIActionDelegate _action2;
        public GUIActionDelegate Action2 { get { return _action2; } set { _action2 = value; } }

        protected SFGUI.EnumLogicalButton _button1;
        public SFGUI.EnumLogicalButton Button1 { get { return _button1; } set { _button1 = value; } }

        protected SFGUI.EnumLogicalButton _button2;
        public SFGUI.EnumLogicalButton Button2 { get { return _button2; } set { _button2 = value; } }

        protected string _actionParam1;
        public string Param1 { get { return _actionParam1; } set { _actionParam1 = value; } }

        protected string _actionParam2;
        public string Param2 { get { return _actionParam2; } set { _actionParam2 = value; } }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            if (!(owner is T2DSceneObject))
                return false;

            _sceneObject = owner as T2DSceneObject;

            return true;
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);

            //also register the input interface so that we can be notified about input
            Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.Input.ToString(), String.Empty, this, new TorqueInterfaceWrap<IInputHandler>());
        }

        /// <summary>
        /// Virtual, so a subclass can change what button one does. With no delegate set it does
        /// nothing and returns false.
        /// </summary>
        protected virtual bool DoAction1()
        {
            if (_action1 != null)
                return _action1(GUIComponent, _actionParam1);
            else
                return false;
        }

        protected virtual bool DoAction2()
        {
            if (_action2 != null)
                return _action2(GUIComponent, _actionParam2);
            else
                return false;
        }

        /// <summary>
        /// Searches the owner's components on the first read only and returns the cached value
        /// after that.
        /// </summary>
        protected GUIComponent GUIComponent
        {
            get 
            {
                if (_guiComponent == null)
                    _guiComponent = _sceneObject.Components.FindComponent<GUIComponent>();
                return _guiComponent; 
            }
        }

        public bool ProcessInput(Input input)
        {
            // Button one is tested first, so when both report a press in the same call only action
            // one runs. The method returns true whenever either button reported, whatever the
            // action returned.
            if (input.IsPressedWithDelayRepeat((int)_button1, true))
            {
                DoAction1();
                return true;
            }
            else if (input.IsPressedWithDelayRepeat((int)_button2, true))
            {
                DoAction2();
                return true;
            }

            return false;
        }
    }
}
