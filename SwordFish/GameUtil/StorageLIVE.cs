using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Xml.Serialization;
using SwordFish;

namespace SwordFish.GameUtil {
    /// <summary>
    /// A subclass of <see cref="StorageComponent"/> that handles Xbox Live Arcade <see cref="StorageDevice"/>
    /// operations. SwordFish parlance: storage, storage device, storage container, global and player data all
    /// refer specifically to LIVE Arcade storage.
    /// </summary>
    public class StorageLIVE : StorageComponent {

        /// <summary>
        /// When true, a sign-in by a gamer who can access storage immediately queues the device
        /// selector.
        /// </summary>
        private bool _selectStorageDeviceOnGamerSignIn = true;
        /// <summary>
        /// Whether the primary gamer's storage device should be selected automatically when a gamer is signed in.
        /// The default is True.
        /// </summary>
        public bool SelectStorageDeviceOnGamerSignIn {
            get {
                return _selectStorageDeviceOnGamerSignIn;
            }
            set {
                _selectStorageDeviceOnGamerSignIn = value;
            }
        }

        private bool _selectStorageDeviceOnDeviceRemoved = true;
        /// <summary>
        /// Whether to prompt the primary gamer to select a new storage device if the device is somehow removed.
        /// (This property is included here as custom code may be sensitive to <see cref="Guide.IsVisible"/>).
        /// The default is true.
        /// </summary>
        public bool SelectStorageDeviceOnDeviceRemoved {
            get {
                return _selectStorageDeviceOnDeviceRemoved;
            }
            set {
                _selectStorageDeviceOnDeviceRemoved = value;
            }
        }

        /// <summary>
        /// Force is the default, so leaving this unset means declining a device leads to a prompt
        /// that offers only selecting storage or quitting.
        /// </summary>
        private EnumDeviceNotSelectedAction _deviceNotSelectedAction = EnumDeviceNotSelectedAction.Force;
        /// <summary>
        /// A static enum <see cref="EnumDeviceNotSelectedAction"/> that defines an action that should be taken
        /// when a storage device is not selected. The default is
        /// <see cref="StorageLIVE.EnumDeviceNotSelectedAction.Force"/>.
        /// </summary>
        public EnumDeviceNotSelectedAction DeviceNotSelectedAction {
            get {
                return _deviceNotSelectedAction;
            }
            set {
                _deviceNotSelectedAction = value;
            }
        }

        public enum EnumDeviceNotSelectedAction {
            None,   // Do nothing
            Warn,   // Show a warning message
            Prompt, // Prompt if the user wants to select a device
            Force   // Force the user to select a storage device.
        };

        public delegate void DeviceNotSelectedHandler();
        /// <summary>
        /// These are public fields the owner can replace. A null handler makes that outcome do
        /// nothing, and OnActionNone starts as null; None goes on without a device either way.
        /// </summary>
        public DeviceNotSelectedHandler OnActionNone, OnActionWarn, OnActionPrompt, OnActionForce;

        #region Private/Protected Fields

        private StartButtonPressedDelegate _onStartButtonPressed;

        private PlayerIndex _gamepadIndex;
        /// <summary>
        /// The storage device that will be used for all storage read/write operations.
        /// </summary>
        private StorageDevice _storageDevice;
        /// <summary>
        /// Determines where to store global LIVE Arcade data.
        /// </summary>
        private string _globalContainerName;
        #endregion

        /// <summary>
        /// Whether the game is currently selecting a storage device.
        /// </summary>
        private bool _isSelectingDevice;

        public string GlobalDataPath {
            get {
                return _globalContainerName;
            }
            set {
                _globalContainerName = value;
            }
        }

        /// <summary>
        /// The device must exist and still be connected; a device that has been unplugged but not
        /// yet cleared counts as invalid.
        /// </summary>
        public override bool IsValid {
            get {
                return (_storageDevice != null && _storageDevice.IsConnected);
            }
        }

        public string MsgTitle_Warning = "No Storage Device Selected";
        public string MsgContent_Warning = "Game settings/data will not be saved!";

        public string MsgTitle_Prompt = "No Storage Device Selected";
        public string MsgContent_Prompt = "Continuing without selecting a storage device will mean that game " +
                                          "settings/data will not be saved.";

        public string MsgTitle_Force = "No Storage Device Selected";
        public string MsgContent_Force = "You are required to select a storage device to play this game.";

        /// <summary>
        /// Creates a new instance of this class. This can only be instantiated when the game (gamestate manager)
        /// is started.
        /// </summary>
        /// <param name="game">The parent game instance to belong to. Cannot be null.</param>
        public StorageLIVE(Game game) : base(game) {
            OnActionNone = null;
            OnActionWarn = DoActionWarn;
            OnActionPrompt = DoActionPrompt;
            OnActionForce = DoActionForce;

            // Subscribes to a static event with no matching unsubscribe here, so the static event
            // keeps this instance alive.
            StorageDevice.DeviceChanged += OnStorageDeviceChanged;
        }

        /// <summary>
        /// Called when a gamer is signed in. This implementation selects the gamer's storage device if the
        /// gamer can access storage and if the <see cref="SelectStorageDeviceOnGamerSignIn"/> property is true.
        /// </summary>
        /// <param name="gamepadIndex">The gamepad index of the primary (leader) gamer.<see cref="PlayerIndex"/></param>
        /// <param name="onStartButtonPressed">
        /// A <see cref="StartButtonPressedDelegate"/> to be invoked when the primary gamer's <see cref="Buttons.Start"/>
        /// buttondown is invoked.
        /// </param>
        public override void OnGamerSignedIn(PlayerIndex gamepadIndex, StartButtonPressedDelegate onStartButtonPressed) {
            _gamepadIndex = gamepadIndex;
            _onStartButtonPressed = onStartButtonPressed;
            // Any previously chosen device is dropped on each sign-in, so a new gamer never
            // inherits the last gamer's storage.
            _storageDevice = null;

            if (SwordFishGame.PrimaryGamer != null && SwordFishGame.PrimaryGamer.CanAccessStorage &&
                _selectStorageDeviceOnGamerSignIn) {
                SelectStorageDevice();
            }
            else {
                // When no selection will happen, the start callback fires right away and is
                // cleared so it runs at most once.
                if (_onStartButtonPressed != null) {
                    _onStartButtonPressed(_gamepadIndex);
                    _onStartButtonPressed = null;
                }
            }
        }

        /// <summary>
        /// Prompts the gamer with the device selector to select the storage device that would hold
        /// global and player data.
        /// </summary>
        public override void SelectStorageDevice() {
            // Selection runs as an async task because the Guide UI cannot be shown and waited on
            // within a single frame.
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_SelectStorageDevice(), null, null, true);
        }

        /// <summary>
        /// Loads data by reading from a stream. Caller is responsible for disposing of the stream.
        /// Returns null on error/exception.
        /// </summary>
        /// <param name="objectType">The type of object to be loaded. Usually the class type.</param>
        /// <param name="stream">A stream that has already been opened and will be read from</param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return
        /// null. Defaults to false.
        /// </param>
        /// <returns>The data loaded. This can be cast to the actual object. Null on error/exception.</returns>
        /// <exception cref="Exception">Could potentially throw an exception if an error loading occurred.</exception>
        public virtual object LoadData(Type objectType, Stream stream, bool rethrowExceptions) {
            if (!IsValid) {
                return null;
            }

            object returnValue = null;
            try {
                returnValue = Deserialize(stream, objectType);
            }
            catch (Exception e) {
                if (rethrowExceptions) {
                    // "throw e" resets the stack trace to this line, so a rethrown error points
                    // here rather than at the serializer.
                    throw e;
                }
                else {
                    return null;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The two-argument form always goes to the global container; the "fullpath" from the base
        /// contract is used only as a file name.
        /// </summary>
        public override object LoadData(System.Type objectType, string filename, bool rethrowExceptions) {
            return LoadGlobalData(objectType, filename, rethrowExceptions);
        }

        public virtual object LoadData(Type objectType, string storageContainer, string filename, bool rethrowExceptions) {
            if (!IsValid) {
                return null;
            }

            StorageContainer container = null;
            Stream stream = null;
            object returnValue = null;
            try {
                IAsyncResult result = _storageDevice.BeginOpenContainer(storageContainer, null, null);
                // Blocks the calling thread until the container opens, so this load is synchronous
                // and stalls the frame it runs in.
                result.AsyncWaitHandle.WaitOne();
                container = _storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();

                // FileMode.Open throws if the file does not exist; without rethrow, a missing save
                // simply yields null.
                stream = container.OpenFile(filename, FileMode.Open);
                returnValue = LoadData(objectType, stream, rethrowExceptions);
            }
            catch (Exception e) {
                if (rethrowExceptions) {
                    throw e;
                }
                else {
                    return null;
                }
            }
            finally {
                // The container is disposed before the stream is closed.
                if (container != null) {
                    container.Dispose();
                }
                if (stream != null) {
                    stream.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Loads global data.
        /// </summary>
        /// <param name="objectType">The type of object to be loaded. Usually the class type.</param>
        /// <param name="filename">
        /// The name of the file that contains the global that is to be loaded. The <see cref="GlobalDataPath"/> path
        /// would be prepended to this parameter to form the full path of the file resource that would be loaded.
        /// </param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return
        /// null. Defaults to false.
        /// </param>
        /// <returns>The data loaded. This can be cast to the actual object. Null on error/exception.</returns>
        /// <exception cref="Exception">An <see cref="Exception"/> could be thrown if an error loading occurred.</exception>
        public override object LoadGlobalData(Type objectType, string filename, bool rethrowExceptions) {
            return LoadData(objectType, _globalContainerName, filename, rethrowExceptions);
        }

        /// <summary>
        /// Loads the gamer's data.
        /// </summary>
        /// <param name="objectType">The type of object to be loaded. Usually the class type.</param>
        /// <param name="filename">
        /// The name of the file that contains the global that is to be loaded. The <see cref="GlobalDataPath"/> path
        /// would be prepended to this parameter to form the full path of the file resource that would be loaded.
        /// </param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return null.
        /// </param>
        /// <returns>The data loaded. Null on error/exception.</returns>
        /// <exception cref="Exception">An <see cref="Exception"/> could be thrown if an error loading occurred.</exception>
        public override object LoadPlayerData(Type objectType, string filename, bool rethrowExceptions) {
            // The player container name depends on the current primary gamer, so calling with no
            // primary gamer reads from the "_" container.
            return LoadData(objectType, GetPlayerStorageContainer(), filename, rethrowExceptions);
        }

        /// <summary>
        /// Saves game data to a stream. Caller is responsible for disposing of the stream.
        /// </summary>
        /// <param name="dataObject">The data object to save.</param>
        /// <param name="objectType">The data's type.</param>
        /// <param name="stream">The stream to save to.</param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return
        /// null. Defaults to false.
        /// </param>
        /// <returns>Whether or not the save succeeded. True if save succeeded. False otherwise.</returns>
        public virtual bool SaveData(object dataObject, Type objectType, Stream stream, bool rethrowExceptions) {
            if (!IsValid) {
                return false;
            }

            try {
                Serialize(stream, dataObject, objectType);
            }
            catch (Exception e) {
                if (rethrowExceptions) {
                    throw e;
                }
                else {
                    return false;
                }
            }
            return true;
        }

        public override bool SaveData(object dataObject, System.Type objectType, string filename, bool rethrowExceptions) {
            return SaveGlobalData(dataObject, objectType, filename, rethrowExceptions);
        }

        public virtual bool SaveData(object dataObject, Type objectType, string storageContainer, string filename, bool rethrowExceptions) {
            if (!IsValid) {
                return false;
            }

            StorageContainer container = null;
            Stream stream = null;
            try {
                IAsyncResult result = _storageDevice.BeginOpenContainer(storageContainer, null, null);
                result.AsyncWaitHandle.WaitOne();
                container = _storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();

                // FileMode.Create truncates any existing file, so a failed serialize can leave a
                // partly written file in place.
                stream = container.OpenFile(filename, FileMode.Create);

                // The inner save checks IsValid again and applies the same rethrow rule, so its
                // false result is returned directly.
                return SaveData(dataObject, objectType, stream, rethrowExceptions);
            }
            catch (Exception e) {
                if (rethrowExceptions) {
                    throw e;
                }
                else {
                    return false;
                }
            }
            finally {
                // The written stream is closed before the container is disposed and so committed.
                if (stream != null) {
                    stream.Close();
                }
                if (container != null) {
                    container.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves all global data.
        /// </summary>
        /// <param name="dataObject">The data object to save.</param>
        /// <param name="objectType">The data's type.</param>
        /// <param name="filename">
        /// The name of the file where game data should be saved to. This name will be prepended with the path
        /// specified in the <see cref="GlobalDataPath"/> property.
        /// </param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return
        /// null. Defaults to false.
        /// </param>
        /// <returns>Whether or not the save succeeded. True if save succeeded. False otherwise.</returns>
        public override bool SaveGlobalData(object dataObject, Type objectType, string filename, bool rethrowExceptions) {
            return SaveData(dataObject, objectType, _globalContainerName, filename, rethrowExceptions);
        }

        /// <summary>
        /// Saves per-gamer data.
        /// </summary>
        /// <param name="dataObject">The data object to save.</param>
        /// <param name="objectType">The data's type.</param>
        /// <param name="filename">
        /// The name of the file where game data should be saved to. This name will be prepended with the path
        /// specified in the <see cref="GlobalDataPath"/> property.
        /// </param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return
        /// null. Defaults to false.
        /// </param>
        /// <returns>Whether or not the save succeeded. True if save succeeded. False otherwise.</returns>
        public override bool SavePlayerData(object dataObject, Type objectType, string filename, bool rethrowExceptions) {
            return SaveData(dataObject, objectType, GetPlayerStorageContainer(), filename, rethrowExceptions);
        }

        private void OnStorageDeviceChanged(object sender, EventArgs e) {
            // Only a change that disconnects the device in use is acted on; changes affecting
            // other devices are ignored.
            if (_storageDevice != null && !_storageDevice.IsConnected) {
                _storageDevice = null;
                // The device is cleared before the game is notified, so any save attempted inside
                // the notification fails instead of writing to a missing device.
                SwordFishGame.Instance.OnStorageDeviceRemoved();
                if (_selectStorageDeviceOnDeviceRemoved) {
                    SelectStorageDevice();
                }
            }
        }

        #region Internal AsyncTask Subroutines

        private IEnumerator<AsyncTaskStatus> AsyncTask_SelectStorageDevice() {

            // The game pauses before the selector is waited on; the guard inside keeps repeated
            // selections from pausing twice.
            StartedDeviceSelection();

            // The Guide can show only one dialog at a time, so this waits until no other Guide UI
            // is visible.
            while (Guide.IsVisible) {
                yield return null;
            }

            IAsyncResult result = StorageDevice.BeginShowSelector(null, null);

            // Yields one frame per check so the game keeps ticking while the selector is open.
            while (!result.IsCompleted) {
                yield return null;
            }

            // This will either select a device or restore the program to the last state (isSelectingDevice).
            _storageDevice = StorageDevice.EndShowSelector(result);

            // A null result means the gamer dismissed the selector; the configured not-selected
            // action then decides what happens.
            if (_storageDevice != null) {
                FinishedDeviceSelection();
                SwordFishGame.Instance.OnStorageDeviceSelected();
            }
            else {
                OnDeviceNotSelected();
            }
        }


        #region Storage Device Selection

        protected virtual void StartedDeviceSelection() {
            // The flag makes start and finish pair up, so the game is paused and unpaused exactly
            // once even when selection is retried.
            if (!_isSelectingDevice) {
                _isSelectingDevice = true;
                SwordFishGame.Instance.PauseWhileStorageDeviceSelected();
            }
        }

        protected virtual void FinishedDeviceSelection() {
            if (_isSelectingDevice) {
                _isSelectingDevice = false;
                SwordFishGame.Instance.UnpauseAfterStorageDeviceSelected();

                // The pending start callback runs once, after unpausing, and is then cleared.
                if (_onStartButtonPressed != null) {
                    _onStartButtonPressed(_gamepadIndex);
                    _onStartButtonPressed = null;
                }
            }
        }

        protected virtual void OnDeviceNotSelected() {
            switch (_deviceNotSelectedAction) {
                case EnumDeviceNotSelectedAction.None:
                    if (OnActionNone != null) {
                        OnActionNone();
                    }
                    // Nothing is shown: the game goes on without a device.
                    FinishedDeviceSelection();
                    break;
                case EnumDeviceNotSelectedAction.Warn:
                    if (OnActionWarn != null) {
                        OnActionWarn();
                    }
                    break;
                case EnumDeviceNotSelectedAction.Prompt:
                    if (OnActionPrompt != null) {
                        OnActionPrompt();
                    }
                    break;
                case EnumDeviceNotSelectedAction.Force:
                    if (OnActionForce != null) {
                        OnActionForce();
                    }
                    break;
                // An unrecognised enum value is treated like Force.
                default:
                    if (OnActionForce != null) {
                        OnActionForce();
                    }
                    break;
            }
        }

        protected void DoActionWarn() {
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_DoActionWarn(MsgTitle_Warning, MsgContent_Warning), null, null,
                                             true);
        }

        protected void DoActionPrompt() {
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_DoActionPrompt(MsgTitle_Prompt, MsgContent_Prompt), null, null,
                                             true);
        }

        protected void DoActionForce() {
            SwordFishGame.AsyncTasks.AddTask(AsyncTask_DoActionForce(MsgTitle_Force, MsgContent_Force), null, null, true);
        }

        protected IEnumerator<AsyncTaskStatus> AsyncTask_DoActionWarn(string title, string message) {
            while (Guide.IsVisible) {
                yield return null;
            }
            IAsyncResult result = Guide.BeginShowMessageBox(title, message, new string[] {"Continue"}, 0,
                                                            MessageBoxIcon.Warning, null, null);

            while (!result.IsCompleted) {
                yield return null;
            }

            Guide.EndShowMessageBox(result);
            // After the warning the game continues with no device; finishing unpauses the game and
            // runs the start callback.
            FinishedDeviceSelection();
        }

        protected IEnumerator<AsyncTaskStatus> AsyncTask_DoActionPrompt(string title, string message) {
            while (Guide.IsVisible) {
                yield return null;
            }
            IAsyncResult result = Guide.BeginShowMessageBox(title, message, new string[] {
                "Select Storage", "Continue"
            }, 0, MessageBoxIcon.Warning, null, null);

            while (!result.IsCompleted) {
                yield return null;
            }

            int? button = Guide.EndShowMessageBox(result);

            // A chosen action.
            if (button != null && (int) button == 0) {
                // Reopens the selector while the selecting flag is still set, so the game stays
                // paused and is not paused a second time.
                SelectStorageDevice();
            }
            else {
                FinishedDeviceSelection();
            }
        }

        protected IEnumerator<AsyncTaskStatus> AsyncTask_DoActionForce(string title, string message) {
            while (Guide.IsVisible) {
                yield return null;
            }
            IAsyncResult result = Guide.BeginShowMessageBox(title, message, new string[] {
                "Select Storage", "Quit to Dashboard"
            }, 0, MessageBoxIcon.Warning, null, null);

            while (!result.IsCompleted) {
                yield return null;
            }

            int? button = Guide.EndShowMessageBox(result);

            // A chosen action.
            if (button != null && (int) button == 0) {
                SelectStorageDevice();
            }
            else {
                FinishedDeviceSelection();
                SwordFishGame.Instance.Exit();
            }
        }

        #endregion

        #endregion

        #region Storage Helper Methods

        protected virtual string GetPlayerStorageContainer() {
            // For example, a global container "Game" and gamer tag "Ann" give "Game-Ann". With no
            // primary gamer the fixed name "_" is used, so everyone without a gamer shares it.
            return (SwordFishGame.PrimaryGamer != null)
                       ? _globalContainerName + "-" + SwordFishGame.PrimaryGamer.GamerTag
                       : "_";
        }

        protected virtual void Serialize(Stream stream, object dataObject, Type objectType) {
            // A new XmlSerializer is built on every call; the type must be XML-serializable,
            // meaning public with a parameterless constructor.
            XmlSerializer serializer = new XmlSerializer(objectType);
            serializer.Serialize(stream, dataObject);
        }

        protected virtual object Deserialize(Stream stream, Type objectType) {
            XmlSerializer serializer = new XmlSerializer(objectType);
            return serializer.Deserialize(stream);
        }

        #endregion
    }
}
