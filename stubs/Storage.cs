// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks: a storage device is a
// folder on disk, holding only what SwordFish calls. The folder is named by the environment
// variable SWORDFISH_STORAGE (unset or empty: <local application data>/SwordFish/Storage); a
// container is a sub-folder of it, and its files are real files.

using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private readonly string _root;
        private bool _wasConnected = true;

        private StorageDevice(string root)
        {
            _root = root;
        }

        /// <summary>
        /// Raised, on the thread that noticed it, when a device's folder is found to be gone.
        /// </summary>
        public static event EventHandler<EventArgs> DeviceChanged;

        /// <summary>
        /// Whether the folder still exists. A read that finds it newly gone raises DeviceChanged,
        /// once; handlers that read it again see false without a second event.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool connected = Directory.Exists(_root);
                bool lost = _wasConnected && !connected;
                _wasConnected = connected;
                EventHandler<EventArgs> handler = DeviceChanged;
                if (lost && handler != null)
                    handler(this, EventArgs.Empty);
                return connected;
            }
        }

        /// <summary>
        /// Completes at once with a device on the configured folder, created if need be; with
        /// null when that folder cannot be made (the selector was, in effect, cancelled).
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string root = Environment.GetEnvironmentVariable("SWORDFISH_STORAGE");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SwordFish", "Storage");

            StorageDevice device = null;
            try
            {
                Directory.CreateDirectory(root);
                device = new StorageDevice(root);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }

            StandInAsyncResult result = new StandInAsyncResult(callback, state);
            result.Complete(device, true);
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StandInAsyncResult)result).WaitForResult();
        }

        /// <summary>
        /// Opens (creating) the sub-folder displayName, and completes at once. A device whose
        /// folder is gone opens nothing, rather than bringing the folder back.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            if (!IsConnected)
                throw new InvalidOperationException("The storage device is not connected.");
            string path = Path.Combine(_root, displayName);
            Directory.CreateDirectory(path);

            StandInAsyncResult result = new StandInAsyncResult(callback, state);
            result.Complete(new StorageContainer(path), true);
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StandInAsyncResult)result).WaitForResult();
        }
    }

    public class StorageContainer : IDisposable
    {
        private readonly string _path;

        internal StorageContainer(string path)
        {
            _path = path;
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return new FileStream(Path.Combine(_path, file), mode);
        }

        /// <summary>
        /// A folder holds nothing open; the streams from OpenFile are closed by their callers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
