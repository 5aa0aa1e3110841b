using RenveBex.Torque.Core;

namespace SwordFish.GameUtil
{
    /// <summary>
    /// The result of an asynchronous scene load: completed once the scene is loaded, and then
    /// holds its scene data.
    /// </summary>
    public class AsyncSceneLoaderResult : AsyncTaskResult
    {
        private TorqueSceneData _sceneData;

        public TorqueSceneData SceneData
        {
            get { return _sceneData; }
        }

        public AsyncSceneLoaderResult(object asyncState)
            : base(asyncState)
        {
        }

        internal void SetSceneData(TorqueSceneData sceneData)
        {
            _sceneData = sceneData;
        }
    }
}
