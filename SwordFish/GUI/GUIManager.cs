using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RenveBex.Torque.T2D;
using SwordFish.GameUtil;

namespace SwordFish.GUI
{
    /// <summary>
    /// This cannot be GUI object because of the GUILayerSceneView which can only accept GUI objects.
    /// </summary>
    public class GUIManager : SwordFishXNAComponent
    {
        /// <summary>
        /// Each stack entry is one layer of GUIs. Only the top layer is ticked and looked up, so
        /// pushing a layer takes focus from those below it.
        /// </summary>
        private Stack<List<SFGUI>> _guis = new Stack<List<SFGUI>>();

        public GUIManager(Game game) :
            base(game)
        {
        }

        public virtual void PreUpdate(GameTime gameTime)
        {
            List<SFGUI> guis = _guis.Peek();
        }

        protected override void ProcessUpdate(GameTime gameTime)
        {
            // Throws if nothing has been pushed, so a layer must exist before the first update.
            List<SFGUI> guis = _guis.Peek();

            int i = 0;
            while (i < guis.Count)
            {
                guis[i].Tick((float)gameTime.ElapsedGameTime.TotalSeconds);
                i++;
            }

            base.ProcessUpdate(gameTime);
        }

        /// <summary>
        /// Deactivates the current top layer first. The new layer is not activated here; that is
        /// left to ActivateGUIs.
        /// </summary>
        public void PushGUIs(string[] guiNames)
        {
            DeactivateGUIs();

            // With no names, a single unnamed default GUI is made, so lookups by an empty name
            // still find index 0.
            if (guiNames == null || guiNames.Length == 0)
            {
                List<SFGUI> newList = new List<SFGUI>(1);
                _guis.Push(newList);
                SFGUI gui = new SFGUI(null); // Create default GUI.

                // Set default input button mappings.
                gui.SetupDefaultButtonMappings();
                newList.Add(gui);
            }
            else
            {
                List<SFGUI> newList = new List<SFGUI>(guiNames.Length);
                _guis.Push(newList);

                for (int i = 0; i < guiNames.Length; ++i)
                {
                    SFGUI gui = new SFGUI(guiNames[i]);

                    // Set default input button mappings.
                    gui.SetupDefaultButtonMappings();
                    newList.Add(gui);
                }
            }
        }

        /// <summary>
        /// Throws on an empty stack. The layer below is not reactivated here.
        /// </summary>
        public void PopGUIs()
        {
            // Deactivate all gui's.
            DeactivateGUIs();

            // Remove them.
            _guis.Pop();
        }

        /// <summary>
        /// Activates all GUIs currently available.
        /// </summary>
        public void ActivateGUIs()
        {
            List<SFGUI> guis = _guis.Peek();
            if (guis != null)
            {
                int i = 0;
                while (i < guis.Count)
                {
                    guis[i].Activate();
                    i++;
                }
            }
        }

        /// <summary>
        /// Deactivates all GUIs currently available.
        /// </summary>
        public void DeactivateGUIs()
        {
            // This guard lets the first PushGUIs run on an empty stack.
            if (_guis.Count == 0) return;
            
            List<SFGUI> guis = _guis.Peek();
            if (guis != null)
            {
                int i = 0;
                while (i < guis.Count)
                {
                    guis[i].Deactivate();
                    i++;
                }
            }
        }

        /// <summary>
        /// Sets the DelayTimeOut of a GUI from the stack which has a given name.  
        /// </summary>
        /// <param name="delayTimeOut"></param>
        /// <param name="guiName"></param>
        public void SetGUIDelayTimeOut(float delayTimeOut, string guiName)
        {
            SFGUI gui = GetGUI(guiName);
            gui.DelayTimeOut = delayTimeOut;
        }

        /// <summary>
        /// Sets the RepeatTimeOut of a GUI from the stack which has a given name.  
        /// </summary>
        /// <param name="repeatTimeOut"></param>
        /// <param name="guiName"></param>
        public void SetGUIRepeatTimeOut(float repeatTimeOut, string guiName)
        {
            SFGUI gui = GetGUI(guiName);
            gui.RepeatTimeOut = repeatTimeOut;
        }

        public void SetGamepadToUse(PlayerIndex gamepadIndex, string guiName)
        {
            SFGUI gui = GetGUI(guiName);
            gui.SetGamepadToUse(gamepadIndex);
        }

        /// <summary>
        /// Adds a GUI component to the latest GUI.  
        /// </summary>
        public void AddGUIComponent(GUIComponent guiComponent)
        {
            SFGUI gui = GetGUI(guiComponent.GUIName);
            gui.AddGUIComponent(guiComponent);
        }

        /// <summary>
        /// Tries to remove a GUI component from any of the GUIs.  
        /// </summary>
        /// <param name="guiComponent"></param>
        /// <returns></returns>
        public bool RemoveGUIComponent(GUIComponent guiComponent)
        {
            List<SFGUI> guis = _guis.Peek();

            // A component with no GUI name belongs to the first GUI of the top layer.
            if (guiComponent.GUIName == null || guiComponent.GUIName == String.Empty) 
                return guis[0].RemoveGUIComponent(guiComponent);

            for (int i = 0; i < guis.Count; ++i)
            {
                if (guis[i].Name == guiComponent.GUIName)
                    return guis[i].RemoveGUIComponent(guiComponent);

            }

            return false;
        }

        public void SetFocus(GUIComponent guiComponent)
        {
            GetGUI(guiComponent == null ? null : guiComponent.GUIName).SetFocus(guiComponent);
        }

        public void UnsetFocus(GUIComponent guiComponent)
        {
            GetGUI(guiComponent.GUIName).UnsetFocus(guiComponent);
        }

        public void SetFocus(T2DSceneObject sceneObject)
        {
            if (sceneObject == null)
            {
                // A null object clears focus of the first GUI by passing a null component on.
                SetFocus((GUIComponent)null);
                return;
            }

            GUIComponent guiComp = sceneObject.Components.FindComponent<GUIComponent>();
            if (guiComp == null) return;

            SetFocus(guiComp);
        }

        public void UnsetFocus(T2DSceneObject sceneObject)
        {
            // Unlike SetFocus, a null scene object throws here.
            GUIComponent guiComp = sceneObject.Components.FindComponent<GUIComponent>();
            if (guiComp == null) return;

            UnsetFocus(guiComp);
        }

        /// <summary>
        /// Searches only the top layer. A null or empty name returns the first GUI, and an unknown
        /// name returns null, which callers here dereference without a check.
        /// </summary>
        public virtual SFGUI GetGUI(string guiName)
        {
            List<SFGUI> guis = _guis.Peek();

            if (guiName == null || guiName == String.Empty)
                return guis[0];

            for (int i = 0; i < guis.Count; ++i)
            {
                if (guis[i].Name == guiName)
                    return guis[i];
            }

            return null;
        }
    }
}
