/*
 * Moves GUI focus between controls when Up, Down, Left or Right is pressed, using four neighbour
 * links per control. It registers itself as the owner's input handler through the cached Input
 * interface, so the GUI passes this control's input to ProcessInput. Each GetNext method follows
 * one direction's chain. A neighbour with an enabled GUIComponent is returned. A disabled one
 * hands the question to its own GUI4WayNav in the same direction. A missing link, GUIComponent or
 * nav ends with null. ProcessInput tries north, south, east and west in that order and focuses the
 * first target whose button fires.
 */
using System;

using RenveBex.Torque.T2D;
using RenveBex.Torque.Core;

namespace SwordFish.GUI
{
    /// <summary>
    /// This component allows game code to focus control when a pad-like input occurs (arrows or dpad)... It contains pointers to objects that
    /// should be focused when one of the four directions is pressed.  This is xml accessable and its attached to a GUISceneObject
    /// </summary>
    [TorqueXmlSchemaType]
    public class GUI4WayNav : TorqueComponent, IInputHandler
    {
        /// <summary>
        /// Set only in _OnRegister; the GUIComponent property reads it, so the component must be
        /// registered before input arrives.
        /// </summary>
        protected T2DSceneObject _sceneObject;
        /// <summary>
        /// Filled on first access of the GUIComponent property and then kept.
        /// </summary>
        protected GUIComponent _guiComponent;

        /// <summary>
        /// Neighbour links, which can be null. A neighbour without a GUIComponent stops its chain
        /// instead of being skipped.
        /// </summary>
        protected T2DSceneObject _north;
        protected T2DSceneObject _south;
        protected T2DSceneObject _east;
        protected T2DSceneObject _west;

        public T2DSceneObject North
        {
            get { return _north; }
            set { _north = value; }
        }
        public T2DSceneObject South
        {
            get { return _south; }
            set { _south = value; }
        }
        public T2DSceneObject East
        {
            get { return _east; }
            set { _east = value; }
        }
        public T2DSceneObject West
        {
            get { return _west; }
            set { _west = value; }
        }

        /// <summary>
        /// Gets the next object in each direction... This is usefull as theres the 
        /// "chaining effect" thing going on where basically if THIS sceneobject happens to be diabled, we want to return the nav for the appropriate object
        /// </summary>
        public T2DSceneObject GetNextNorth()
        {
            // Worked chain: A.North is B, whose GUIComponent is disabled, and B.North is C, which
            // is enabled. A.GetNextNorth finds B disabled, asks B's GUI4WayNav, and returns C.
            if (_north == null)
                return null;

            GUIComponent guiComponent = _north.Components.FindComponent<GUIComponent>();
            if (guiComponent == null)
                return null;

            if (guiComponent.Enabled)
                return _north;
            else
            {
                // A disabled neighbour with no GUI4WayNav of its own ends the chain, so nothing
                // further in that direction can be reached through it.
                GUI4WayNav nextnav = _north.Components.FindComponent<GUI4WayNav>();
                if (nextnav == null)
                    return null;
                else
                    return nextnav.GetNextNorth();
            }
        }
        /// <summary>
        /// Same chain rule as GetNextNorth, following South links only.
        /// </summary>
        public T2DSceneObject GetNextSouth()
        {
            if (_south == null)
                return null;

            GUIComponent guiComponent = _south.Components.FindComponent<GUIComponent>();
            if (guiComponent == null)
                return null;

            if (guiComponent.Enabled)
                return _south;
            else
            {
                GUI4WayNav nextnav = _south.Components.FindComponent<GUI4WayNav>();
                if (nextnav == null)
                    return null;
                else
                    return nextnav.GetNextSouth();
            }
        }
        /// <summary>
        /// Same chain rule as GetNextNorth, following East links only.
        /// </summary>
        public T2DSceneObject GetNextEast()
        {
            if (_east == null)
                return null;

            GUIComponent guiComponent = _east.Components.FindComponent<GUIComponent>();
            if (guiComponent == null)
                return null;

            if (guiComponent.Enabled)
                return _east;
            else
            {
                GUI4WayNav nextnav = _east.Components.FindComponent<GUI4WayNav>();
                if (nextnav == null)
                    return null;
                else
                    return nextnav.GetNextEast();
            }
        }
        /// <summary>
        /// Same chain rule as GetNextNorth, following West links only.
        /// </summary>
        public T2DSceneObject GetNextWest()
        {
            if (_west == null)
                return null;

            GUIComponent guiComponent = _west.Components.FindComponent<GUIComponent>();
            if (guiComponent == null)
                return null;

            if (guiComponent.Enabled)
                return _west;
            else
            {
                GUI4WayNav nextnav = _west.Components.FindComponent<GUI4WayNav>();
                if (nextnav == null)
                    return null;
                else
                    return nextnav.GetNextWest();
            }
        }
        #region torquecomponent overrides 
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            if (!(owner is T2DSceneObject))
                return false;

            // Kept so the GUIComponent property can search the owner's components later.
            _sceneObject = (T2DSceneObject)owner;
            return true;

        }
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
            // Registered under the Input interface name with an empty instance name, which is how
            // the GUI looks up this handler on the owner.
            base.Owner.RegisterCachedInterface(GUIComponent.EnumCoreInterface.Input.ToString(), string.Empty, this, new TorqueInterfaceWrap<IInputHandler>());
        }
        #endregion

        protected GUIComponent GUIComponent
        {
            get
            {
                if (_guiComponent == null)
                    _guiComponent = _sceneObject.Components.FindComponent<GUIComponent>();
                return _guiComponent;
            }
        }
        #region Iinputhandler 
        /// <summary>
        /// This handles arrows or dpad for the guicontrol thats attached to this... this way 
        /// controls are expanded to handle direction inputs.
        /// </summary>
        public bool ProcessInput(Input input)
        {
            T2DSceneObject sceneObject = null;

            // N
            sceneObject = GetNextNorth();
            // The target is resolved before the button is tested, and the button counts only when
            // a target exists. A direction that leads nowhere therefore never consumes its press.
            if ( sceneObject != null &&input.IsPressedWithDelayRepeat((int)SFGUI.EnumLogicalButton.Up, true) )
            {
                this.GUIComponent.GUI.SetFocus(sceneObject);
                // Returning true marks the input as handled. Only one move happens per call, and
                // if several directions are pressed together the earliest one checked, north
                // first, wins.
                return true;
            }
            // S
            sceneObject = GetNextSouth();
            if (sceneObject != null && input.IsPressedWithDelayRepeat((int)SFGUI.EnumLogicalButton.Down, true))
            {
                this.GUIComponent.GUI.SetFocus(sceneObject);
                return true;
            }
            // E
            sceneObject = GetNextEast();
            if (sceneObject != null && input.IsPressedWithDelayRepeat((int)SFGUI.EnumLogicalButton.Right, true))
            {
                this.GUIComponent.GUI.SetFocus(sceneObject);
                return true;
            }
            // W
            sceneObject = GetNextWest();
            if (sceneObject != null && input.IsPressedWithDelayRepeat((int)SFGUI.EnumLogicalButton.Left, true))
            {
                this.GUIComponent.GUI.SetFocus(sceneObject);
                return true;
            }
            // False leaves the input for other handlers when no direction moved focus.
            return false;
        }
        #endregion
    }
}
