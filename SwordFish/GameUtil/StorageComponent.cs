using System;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using SwordFish;

namespace SwordFish.GameUtil {
    /// <summary>
    /// A subclass of <see cref="SwordFishXNAComponent"/> that handles Xbox Live Arcade <see cref="StorageDevice"/>
    /// operations. SwordFish parlance: storage, storage device, storage container, global and player data all
    /// refer specifically to LIVE Arcade storage.
    /// </summary>
    public abstract class StorageComponent : SwordFishXNAComponent {

        /// <summary>
        /// Callers should check this before loading or saving; an invalid device is meant to make
        /// loads and saves fail rather than touch storage.
        /// </summary>
        public abstract bool IsValid {
            get;
        }

        /// <summary>
        /// Called when a gamer is signed in.
        /// </summary>
        /// <param name="gamepadIndex">The gamepad index of the primary (leader) gamer.<see cref="PlayerIndex"/></param>
        /// <param name="onStartButtonPressed">
        /// A <see cref="StartButtonPressedDelegate"/> to be invoked when the primary gamer's <see cref="Buttons.Start"/>
        /// buttondown is invoked.
        /// </param>
        public abstract void OnGamerSignedIn(PlayerIndex gamepadIndex, StartButtonPressedDelegate onStartButtonPressed);

        /// <summary>
        /// Prompts the gamer with the device selector to select the storage device that would hold
        /// global and player data.
        /// </summary>
        public abstract void SelectStorageDevice();

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <param name="objectType">The type of object to be loaded. Usually the class type.</param>
        /// <param name="fullpath">The full path of the resource to be loaded.</param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return null. Defaults to false.
        /// </param>
        /// <returns>The data loaded. Null on error/exception.</returns>
        /// <exception cref="Exception">Could potentially throw a <see cref="Exception"/> if an error loading occurred.</exception>
        public abstract object LoadData(Type objectType, string fullpath, bool rethrowExceptions);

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
        public abstract object LoadGlobalData(Type objectType, string filename, bool rethrowExceptions);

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
        public abstract object LoadPlayerData(Type objectType, string filename, bool rethrowExceptions);

        /// <summary>
        /// Saves data.
        /// </summary>
        /// <param name="dataObject">The data object to save</param>
        /// <param name="objectType">The data's type.</param>
        /// <param name="fullpath">The full path of the resource to be saved.</param>
        /// <param name="rethrowExceptions">
        /// Whether to rethrow exceptions that occurred while loading. If false, an exception/error would return
        /// null. Defaults to false.
        /// </param>
        public abstract bool SaveData(object dataObject, Type objectType, string fullpath, bool rethrowExceptions);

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
        public abstract bool SaveGlobalData(object dataObject, Type objectType, string filename, bool rethrowExceptions);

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
        public abstract bool SavePlayerData(object dataObject, Type objectType, string filename, bool rethrowExceptions);

        /// <summary>
        /// Requires a Game instance, which is passed straight to the base component.
        /// </summary>
        public StorageComponent(Game game) : base(game) { }
    }
}
