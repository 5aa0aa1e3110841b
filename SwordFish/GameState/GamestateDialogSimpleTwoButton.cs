/*
 * Shows a dialog scene that has two buttons, each of which ends the dialog with its own result
 * string. Show stores the scene file, the names of the two button objects and the two results,
 * then starts the dialog. Load later reads the scene file and Initialize reads the button names,
 * so Show must supply them first. Unload unloads the same scene file that Load loaded.
 */
using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using SwordFish.GUI;

namespace SwordFish.GameState
{
    public class GamestateDialogSimpleTwoButton : GamestateDialog
    {
        protected string _sceneFile;
        protected string _button1Name;
        protected string _button2Name;
        protected string _button1Result;
        protected string _button2Result;

        /// <summary>
        /// Only stores the values and hands the callback and state object to the base Show.
        /// </summary>
        public virtual AsyncDialogResult Show(string scenefile, string button1Name, string button2Name, string button1Result, string button2Result, AsyncCallback callback, object asyncObject)
        {
            _sceneFile = scenefile;
            _button1Name = button1Name;
            _button2Name = button2Name;
            _button1Result = button1Result;
            _button2Result = button2Result;
            return Show(callback, asyncObject);
        }

        public override void Load(GamestateParams param)
        {
            // The SFGUI component is added before the scene loads.
            base.Load(param);

            // add sfgui component
            AddComponent(new SFGUI(null));

            // Load the scene from the file.
            LoadScene(_sceneFile);
        }

        /// <summary>
        /// Finds each button object by name in the object database and sets its PrimaryAction
        /// delegate. This has to happen after Load has put the scene objects in place and before
        /// base.Initialize runs.
        /// </summary>
        public override void Initialize()
        {
            TorqueComponentContainer comp = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(_button1Name).Components;
            TorqueInterfaceWrap<IPrimaryAction> intf = comp.GetInterface<TorqueInterfaceWrap<IPrimaryAction>>(GUIComponent.EnumExtraInterface.PrimaryAction.ToString(), String.Empty);
            intf.Wrap.SetActionDelegate(OnButton1);

            comp = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(_button2Name).Components;
            intf = comp.GetInterface<TorqueInterfaceWrap<IPrimaryAction>>(GUIComponent.EnumExtraInterface.PrimaryAction.ToString(), String.Empty);
            intf.Wrap.SetActionDelegate(OnButton2);

            base.Initialize();
        }

        /// <summary>
        /// The component and parameter string are not used. The result is set before EndDialog so
        /// that it is in place when the dialog finishes.
        /// </summary>
        protected virtual bool OnButton1(GUIComponent guiComponent, string paramString)
        {
            _result.SetResult(_button1Result);
            EndDialog();
            return true;
        }

        protected virtual bool OnButton2(GUIComponent guiComponent, string paramString)
        {
            _result.SetResult(_button2Result);
            EndDialog();
            return true;
        }

        /// <summary>
        /// The scene is unloaded before the base state unloads.
        /// </summary>
        public override void Unload()
        {
            UnloadScene(_sceneFile);

            base.Unload();
        }
    }
}
