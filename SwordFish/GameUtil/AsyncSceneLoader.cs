using System;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Xna.Framework;

using RenveBex.Torque.Core;
using RenveBex.Torque.XNA;

namespace SwordFish.GameUtil
{
    /// <summary>
    /// Loads scenes requested through LoadScene on the game thread, in the next unpaused Update,
    /// and reports each through its callback.
    /// </summary>
    public class AsyncSceneLoader : SwordFishXNAComponent
    {
        /// <summary>
        /// One requested load, waiting for the next Update.
        /// </summary>
        private class SceneRequest
        {
            public string Filename;
            public AsyncCallback Callback;
            public object AsyncState;
        }

        private List<SceneRequest> _requests = new List<SceneRequest>();

        public AsyncSceneLoader(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Registers the extra assemblies with the scene loader at once, so their types can be
        /// used in the scene file, and queues the load. The callback gets an AsyncSceneLoaderResult
        /// whose AsyncState is asyncState and whose SceneData is the loaded scene.
        /// </summary>
        public void LoadScene(string filename, List<Assembly> extraAssemblies, AsyncCallback callback, object asyncState)
        {
            if (extraAssemblies != null)
            {
                foreach (Assembly assembly in extraAssemblies)
                {
                    TorqueEngineComponent.Instance.RegisterAssembly(assembly);
                }
            }

            _requests.Add(new SceneRequest() { Filename = filename, Callback = callback, AsyncState = asyncState });
        }

        protected override void ProcessUpdate(GameTime gameTime)
        {
            // Only the loads requested so far run now; a callback that requests another load gets
            // it in the next Update.
            List<SceneRequest> requests = _requests;
            _requests = new List<SceneRequest>();

            foreach (SceneRequest request in requests)
            {
                TorqueSceneData sceneData = SwordFishGame.Instance.SceneLoader.Load(request.Filename);

                AsyncSceneLoaderResult result = new AsyncSceneLoaderResult(request.AsyncState);
                result.SetSceneData(sceneData);
                result.MarkAsCompleted();

                if (request.Callback != null)
                    request.Callback(result);
            }

            base.ProcessUpdate(gameTime);
        }
    }
}
