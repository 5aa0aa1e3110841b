/*
 * Runs a delegate when one chosen logical button is pressed on a GUI scene object. Registration
 * fails unless the owner is a T2DSceneObject. Once registered, the component adds itself as the
 * owner's input handler and primary action. ProcessInput checks the button for a press and calls
 * DoAction, which passes the owner's GUIComponent and the string parameter to the delegate. The
 * properties and the IPrimaryAction methods read and write the same two fields, so either route
 * can swap the action or its parameter.
 */
using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.T2D;
using static SwordFish.GUI.SFGUI;
using SwordFish.GameUtil;

namespace SwordFish.GUI
{
  [TorqueXmlSchemaType]
  public class GUISingleButtonAction : TorqueComponent, IInputHandler, IPrimaryAction
  {
    protected T2DSceneObject _sceneObject;
    protected GUIComponent _guiComponent;

    protected GUIActionDelegate _action;
    protected SFGUI.EnumLogicalButton _button;
    protected String _actionParam;

    public GUIActionDelegate Action { get { return _action; } set { _action = value; } }
    public EnumLogicalButton Button { get { return _button; } set { _button = value; } }
    public String Param { get { return _actionParam; } set { _actionParam = value; } }

    protected override bool _OnRegister(TorqueObject owner)
    {
      if (!base._OnRegister(owner))
        return false;

      // Returning false here fails registration, so _sceneObject is set whenever the component is
      // registered.
      if (!(owner is T2DSceneObject))
        return false;

      _sceneObject = owner as T2DSceneObject;

      return true;
    }

    protected override void _RegisterInterfaces(TorqueObject owner)
    {
      base._RegisterInterfaces(owner);

      // Caching the wraps under these interface names lets the owner find this component as its
      // input handler and primary action.
      Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.Input.ToString(), String.Empty, 
                                    this, new TorqueInterfaceWrap<IInputHandler>());
      Owner.RegisterCachedInterface(GUIComponent.EnumExtraInterface.PrimaryAction.ToString(), String.Empty,
                                    this, new TorqueInterfaceWrap<IPrimaryAction>());
    }

    protected virtual bool DoAction()
    {
      // With no delegate assigned, the action reports false, the same as an unhandled press.
      return (_action != null) ? _action(GUIComponent, _actionParam) : false;
    }

    protected GUIComponent GUIComponent
    {
      get
      {
        if (_guiComponent == null)
        {
          // The lookup is deferred to first use; if no GUIComponent is found the field stays null
          // and the search repeats on the next access.
          _guiComponent = _sceneObject.Components.FindComponent<GUIComponent>();
        }

        return _guiComponent;
      }
    }

    public bool ProcessInput(Input input)
    {
      // The enum value is used as the button index, and the delegate's result becomes the input's
      // handled flag.
      return input.WasPressed((int)_button) ? DoAction() : false;
    }

    /* IPrimaryAction interface methods */
    public GUIActionDelegate GetActionDelegate()
    {
      return _action;
    }
    
    public void SetActionDelegate(GUIActionDelegate action)
    {
      _action = action;
    }

    public string GetActionParam()
    {
      return _actionParam;
    }

    public void SetActionParam(string param)
    {
      _actionParam = param;
    }
  }
}
