using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using SwordFish.GUI;

namespace SwordFish.GameState
{
    /// <summary>
    /// A dialog loaded from a scene file whose one named button calls OnOkay when activated.
    /// </summary>
    public class GamestateDialogSimpleNotification : GamestateDialog
    {
        /// <summary>
        /// Set by the four-argument Show; Load and Unload both depend on it.
        /// </summary>
        protected String _sceneFile;
        protected String _buttonName;

        /// <summary>
        /// Show the dialog with the given arguemnts.
        /// </summary>
        /// <param name="scenefile"></param>
        /// <param name="callback"></param>
        /// <param name="asyncObject"></param>
        /// <returns></returns>
        public virtual AsyncDialogResult Show(String scenefile, String buttonName, AsyncCallback callback, Object asyncObject)
        {
            // These fields must be set before delegating, because Load and Initialize read them.
            _sceneFile = scenefile;
            _buttonName = buttonName;

            // Delegate the call.
            return Show(callback, asyncObject);
        }
        
        /// <summary>
        /// Load - add the components needed.
        /// </summary>
        /// <param name="param"></param>
        public override void Load(GamestateParams param)
        {
            // The GUI component is added before the scene loads.
            base.Load(param);

            // Add a GUI.
            AddComponent(new SFGUI(null));

            // Load the scene id. This has a GUIPrimaryActionComponent on its ok button.
            LoadScene(_sceneFile);
        }

        /// <summary>
        /// Grab the handle to the okay button's GUIPrimaryActionComponent and
        /// set the delegate.
        /// </summary>
        public override void Initialize()
        {
            // The object is found by name, so _buttonName must match an object in the loaded scene
            // and be unique.
            T2DSceneObject buttonObject = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(_buttonName);
            TorqueComponentContainer componentContainer = buttonObject.Components;

            // Setup the extra interface.
            TorqueInterfaceWrap<IPrimaryAction> primaryActionI =
                componentContainer.GetInterface<TorqueInterfaceWrap<IPrimaryAction>>(GUIComponent.EnumExtraInterface.PrimaryAction.ToString(), String.Empty);

            // Reset the mouse release delegate.
            primaryActionI.Wrap.SetActionDelegate(new GUIActionDelegate(OnOkay));

            // Initialize the rest.
            base.Initialize();
        }

        /// <summary>
        /// Unload the scene.
        /// </summary>
        public override void Unload()
        {
            // The same scene file that Load used is unloaded before base cleanup runs.
            UnloadScene(_sceneFile);
            base.Unload();
        }
    }
}
