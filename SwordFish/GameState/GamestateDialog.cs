/*
 * Shows a dialog gamestate as an overlay and reports how it was closed through an IAsyncResult.
 * Show makes a fresh AsyncDialogResult, stores the callback and loads this gamestate as an
 * overlay. Cancel or Okay then writes a result string, and EndDialog marks the result completed
 * and invokes the callback. Initialize adds a hidden helper object that routes the logical Cancel
 * button to Cancel, so every subclass dialog can be dismissed that way. Once completed, SetResult
 * freezes the string and EndDialog returns early, so a dialog is closed at most once per Show.
 */
namespace SwordFish.GameState
{
    using System;
    using Microsoft.Xna.Framework;
    using GUI;
    using SwordFish.GameUtil;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.GUI;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.Materials;
    using RenveBex.Torque.Platform;

    /// <summary>
    /// Summary description for GamestateDialog.
    /// </summary>
    public abstract class GamestateDialog : Gamestate
    {
        public const string RESULT_CANCELLED = "cancelled";
        public const string RESULT_OKAY = "okay";

        protected AsyncCallback _callback;
        protected AsyncDialogResult _result;

        public override void Initialize()
        {
			// Binds the logical Cancel button to OnCancel, so a subclass gets cancel handling
			// without adding its own button action.
			GUISingleButtonAction cancelAction = new GUISingleButtonAction();
			cancelAction.Button = SFGUI.EnumLogicalButton.Cancel;
			cancelAction.Action = OnCancel;
			
			// The carrier component takes neither focus nor mouse input, so it holds the cancel
			// binding without joining the dialog's focusable controls.
			GUIComponent gc = new GUIComponent();
			gc.Mousable = false;
			gc.Focusable = false;
			gc.GainFocusOnMouseOver = false;
			gc.AlwaysActive = true;
			
			// The host object is kept invisible; it exists only to carry these two components.
			T2DSceneObject obj = new T2DSceneObject();
            obj.Visible = false;
			obj.Components.AddComponent(gc);
			obj.Components.AddComponent(cancelAction);
			
			AddAndRegisterObject(obj);

            base.Initialize();
        }

        /// <summary>
        /// Both handlers ignore their arguments and call the virtual Cancel or Okay, so a subclass
        /// override of those also runs on button presses.
        /// </summary>
        protected bool OnCancel(GUIComponent guiComponent, string paramString) {
            Cancel();
            return true;
        }

        protected bool OnOkay(GUIComponent guiComponent, string paramString) {
            Okay();
            return true;
        }

        /// <summary>
        /// A subclass must call this to show the dialog!
        /// Set "callback" to NULL to avoid the async behaviour
        /// </summary>
        public virtual AsyncDialogResult Show(AsyncCallback callback, object asyncObject)
        {
            // Each Show gets its own result object and completion state; asyncObject comes back to
            // the caller as AsyncState.
            _result = new AsyncDialogResult(asyncObject);

            _callback = callback;
			
			// Loads this same gamestate, looked up by its name in the manager, as an overlay over
			// the current state.
			SwordFishGame.GamestateManager.LoadAsOverlay(SwordFishGame.GamestateManager.GetNameOf(this), null);

            return _result;
        }

        /// <summary>
        /// The result string is set before EndDialog; once the dialog has completed, a second Cancel
        /// or Okay neither changes Result nor fires the callback again.
        /// </summary>
        public virtual void Cancel() {
            _result.SetResult(RESULT_CANCELLED);
            EndDialog();
        }

        public virtual void Okay() {
            _result.SetResult(RESULT_OKAY);
            EndDialog();
        }

        protected virtual void EndDialog()
        {
            // Guards against a second close, which keeps the callback to at most one call per
            // Show.
            if(_result.IsCompleted)
                return;
            
            _result.MarkAsCompleted();
            
            // If async operation, fire the callback
            if (_callback != null)
            {
                // The callback receives the result object itself, whose Result then holds
                // cancelled or okay.
                _callback(_result);
            }
        }
    }
    
    /// <summary>
    /// Minimal IAsyncResult: only MarkAsCompleted sets completion, it has no wait handle and never
    /// reports synchronous completion, so callers learn of completion from the callback or by
    /// polling IsCompleted.
    /// </summary>
    public class AsyncDialogResult : IAsyncResult
    {
        protected bool _isCompleted;
        protected object _asyncObject;
        protected string _result;

        public virtual object AsyncState
        {
            get
            {
                return _asyncObject;
            }
        }

        public virtual System.Threading.WaitHandle AsyncWaitHandle
        {
            get
            {
                return null;
            }
        }

        public virtual bool CompletedSynchronously
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsCompleted
        {
            get
            {
                return _isCompleted;
            }
        }

        public virtual string Result {
            get
            {
                return _result;
            }
        }

        public AsyncDialogResult(object asyncObject)
        {
            _asyncObject = asyncObject;
        }

        public void MarkAsCompleted()
        {
            _isCompleted = true;
        }

        public void SetResult(string result) {
            // Before completion each call overwrites the string, so the last one before
            // MarkAsCompleted is kept.
            if (!_isCompleted)
                _result = result;
        }
    }
}
