/*
 * Base for a game screen that owns scene views, scene data, components, services and a table of
 * named transitions. OneTimeInit fills the transition table, and Load stores the params and leaves
 * the state paused. Synchronous and async scene loads both end in DoPostSceneLoadProcessing, which
 * binds each scene's objects to a view's camera graph and picks the root view. Lifecycle calls
 * such as Initialize, OnStarted, OnStopped, Pause, the transition ticks and Tick are forwarded to
 * every component in list order. Unload disposes the components and marks the root view for
 * delete.
 */
using System;
using System.Collections.Generic;

using System.Reflection;

using Microsoft.Xna.Framework;

using RenveBex.Torque.Core;
using RenveBex.Torque.Root;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.Util;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Core.Xml;

using RenveBex.Torque.T2D;
using RenveBex.Torque.GameUtil;

using SwordFish.GameUtil;

namespace SwordFish.GameState
{
    public abstract class Gamestate
    {
        /// <summary>
        /// Keys under which SetupTransitionInfo registers the default instant on/off and
        /// zero-length background transitions; GetSupportedTransition looks them up.
        /// </summary>
        public const string DEFAULT_TRANSITION_ON = "DefaultOn";
        public const string DEFAULT_TRANSITION_OFF = "DefaultOff";
        public const string DEFAULT_TRANSITION_FROM_BACKGROUND = "DefaultFromBg";
        public const string DEFAULT_TRANSITION_TO_BACKGROUND = "DefaultToBg";


        /// <summary>
        /// The first view that receives a loaded scene becomes the root; later views are placed in
        /// its folder, and only the root is added to or removed from the canvas.
        /// </summary>
        protected GUISceneview _rootSceneView = null;
        /// <summary>
        /// Maps a scene filename to the view it was loaded into; several scenes can share one view,
        /// which is why the getters below deduplicate and UnloadScene checks for other users before
        /// deleting a view.
        /// </summary>
        protected Dictionary<string, GUISceneview> _sceneviewMap = new Dictionary<string, GUISceneview>();
        /// <summary>
        /// Scene data per filename; the Add in DoPostSceneLoadProcessing throws if the same name is
        /// loaded twice without an UnloadScene in between.
        /// </summary>
        protected Dictionary<string, TorqueSceneData> _scenedataMap = new Dictionary<string, TorqueSceneData>();

        /// <summary>
        /// Null until SetupTransitionInfo runs, so RegisterSupportedTransition before OneTimeInit
        /// throws a NullReferenceException.
        /// </summary>
        protected Dictionary<string, TransitionData> _supportedTransitions;


        /// <summary>
        /// Set by OnMovedToBackground, ticked by Tick even while paused, and torn down by
        /// RemoveBackgroundTransition.
        /// </summary>
        protected BackgroundTransition _activeBackgroundTransition;

        /// <summary>
        /// Starts true, so a new or freshly loaded state skips component ticks until OnStarted or
        /// Pause(false).
        /// </summary>
        protected bool _paused = true;

        protected List<GamestateComponent> _components = new List<GamestateComponent>();
        /// <summary>
        /// Holds at most one service object per Type; RegisterService replaces an existing entry.
        /// </summary>
        protected Dictionary<Type, object> _services = new Dictionary<Type, object>();

        protected GamestateParams _param;
        


        /// <summary>
        /// Carries the request context through the async loader as its AsyncState, so
        /// OnAsyncSceneLoaded can finish the load and fill the caller's own result.
        /// </summary>
        protected class SceneLoaderInfo
        {
            public string Name;
            public GUISceneview SceneViewToLoadInto;
            public AsyncSceneLoaderResult SceneLoaderResult;
            public AsyncCallback Callback;
        }


        public virtual GUISceneview RootSceneView
        {
            get { return _rootSceneView; }
        }

        public virtual bool IsPaused
        {
            get { return _paused; }
        }

        public virtual BackgroundTransition ActiveBackgroundTransition
        {
            get
            {
                return _activeBackgroundTransition;
            }
        }

        public virtual void OneTimeInit()
        {
            this.SetupTransitionInfo();
        }

        public virtual void SetupTransitionInfo()
        {
            // Rebuilding the dictionary drops anything registered earlier; an override that calls
            // the base first keeps the defaults and can then add its own entries.
            _supportedTransitions = new Dictionary<string, TransitionData>();
            RegisterSupportedTransition(DEFAULT_TRANSITION_ON, new TransOn_Instant_Data());
            RegisterSupportedTransition(DEFAULT_TRANSITION_OFF, new TransOff_Instant_Data());
            RegisterSupportedTransition(DEFAULT_TRANSITION_FROM_BACKGROUND, new TransitionFromBackgroundData(0f));
            RegisterSupportedTransition(DEFAULT_TRANSITION_TO_BACKGROUND, new BGTNoneData(0f));
        }

        public virtual void RegisterSupportedTransition(string name, TransitionData data)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name, so replacing a default
            // needs UnregisterSupportedTransition first.
            _supportedTransitions.Add(name, data);
        }

        public virtual void UnregisterSupportedTransition(string name)
        {
            _supportedTransitions.Remove(name);
        }

        public virtual TransitionData GetSupportedTransition(string name)
        {
            // The null check avoids the ArgumentNullException TryGetValue throws on a null key; an
            // unknown name also returns null instead of throwing.
            if (name == null)
            {
                return null;
            }

            TransitionData data;

            if (!_supportedTransitions.TryGetValue(name, out data))
            {
                return null;
            }

            return data;
        }

        public virtual void Load(GamestateParams param)
        {
            _param = param;
            // Each load re-pauses the state, so its components stay idle until OnStarted.
            _paused = true;
        }

        public virtual void Initialize()
        {
            for(int i = 0; i < _components.Count; i++)
            {
                _components[i].Initialize();
            }
        }

        public virtual void Unload()
        {
            // Components are disposed front to back in the order they were added, and each one is
            // removed right after its Dispose.
            while (_components.Count > 0)
            {
                _components[0].Dispose();
                _components.RemoveAt(0);
            }

            _services.Clear();

            // Only the root view is taken off the canvas and marked for delete; views placed under
            // it are only dropped from the map.
            if (_rootSceneView != null)
            {
                RemoveFromCanvas();

                _rootSceneView.MarkForDelete = true;
                _rootSceneView = null;
            }

            // Only the map entries are cleared here; UnloadScene is the path that also calls the
            // scene loader's Unload.
            _sceneviewMap.Clear();
            _scenedataMap.Clear();
        }

        public virtual void OnStarted()
        {
            // OnStarted, OnStopped and Pause all set the flag before notifying components, so a
            // component reading IsPaused in its callback sees the new value.
            _paused = false;

            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].OnGamestateStarted();
            }
        }

        public virtual void OnStopped()
        {
            _paused = true;

            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].OnGamestateStopped();
            }
        }

        public virtual void Pause(bool pause)
        {
            _paused = pause;

            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].OnGamestatePaused(pause);
            }
        }

        public virtual void TransitioningOn(float dt, float progression)
        {
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].OnGamestateTransitioningOn(dt, progression);
            }
        }

        public virtual void TransitioningOff(float dt, float progression)
        {
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].OnGamestateTransitioningOff(dt, progression);
            }
        }

        /// <summary>
        /// Called once per frame.
        /// </summary>
        /// <param name="dt">Elapsed seconds since last tick</param>
        public virtual void Tick(float dt)
        {
            // The background transition runs regardless of pause, so a paused state sitting in the
            // background still animates.
            if (_activeBackgroundTransition != null)
            {
                _activeBackgroundTransition.Tick(dt);
            }

            if (!this.IsPaused)
            {
                this.ProcessTick(dt);
            }
        }

        protected virtual void ProcessTick(float dt)
        {
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].Tick(dt);
            }
        }

        protected virtual GUISceneview GetSceneviewForScene(string filename)
        {
            GUISceneview sceneview;
            _sceneviewMap.TryGetValue(filename, out sceneview);
            return sceneview;
        }

        protected virtual void LoadScene(string filename, GUISceneview sceneViewToLoadInto)
        {
            // The database folder is reset to its root before each load; DoPostSceneLoadProcessing
            // then points it at the target view's scene graph folder.
            TorqueObjectDatabase.Instance.CurrentFolder = TorqueObjectDatabase.Instance.RootFolder;
            TorqueSceneData sceneData = SwordFishGame.Instance.SceneLoader.Load(filename);

            DoPostSceneLoadProcessing(filename, sceneViewToLoadInto, sceneData);
        }

        protected virtual void LoadScene(string filename)
        {
            // With no root yet, a new transparent view named after this state is created; it
            // becomes the root inside DoPostSceneLoadProcessing because _rootSceneView is still
            // null then.
            if (_rootSceneView == null)
            {
                GUISceneview sceneView = new GUISceneview();
                sceneView.Name = "RootSceneView_" + SwordFishGame.GamestateManager.GetNameOf(this);
                sceneView.Style = new GUIStyle();
                sceneView.Style.IsOpaque = false;
                sceneView.Folder = TorqueObjectDatabase.Instance.RootFolder;

                LoadScene(filename, sceneView);
            }
            else
            {
                LoadScene(filename, _rootSceneView);
            }
        }

        protected virtual void DoPostSceneLoadProcessing(string name, GUISceneview sceneViewToLoadInto, TorqueSceneData sceneData)
        {
            T2DSceneGraph sceneGraph = (T2DSceneGraph)ListUtils.Find(sceneData.SceneData, obj => obj is T2DSceneGraph);
            // The name joins the state and file names, e.g. state Menu and file title.txscene give
            // SceneGraph_Menu_title.txscene.
            sceneGraph.Name = "SceneGraph_" + SwordFishGame.GamestateManager.GetNameOf(this) + "_" + name;
            _scenedataMap.Add(name, sceneData);

            // A null view falls back to the root; if there is no root either, only the scene data
            // is recorded and no camera, object binding or view mapping happens.
            if (sceneViewToLoadInto == null)
            {
                sceneViewToLoadInto = _rootSceneView;
            }

            if (sceneViewToLoadInto != null)
            {
                // Only the first scene loaded into a view supplies its camera, and that camera is
                // bound to this scene's graph.
                if (sceneViewToLoadInto.Camera == null)
                {
                    // use the scene's camera if the view has none yet
                    T2DSceneCamera camera = (T2DSceneCamera)ListUtils.Find(sceneData.SceneData, obj => obj is T2DSceneCamera);
                    camera.SceneGraph = sceneGraph;
                    camera.Name = "Camera_" + SwordFishGame.GamestateManager.GetNameOf(this);
                    sceneViewToLoadInto.Camera = camera;
                }

                // Every scene object moves to the graph behind the view's camera, so a second
                // scene loaded into the same view puts its objects into the first scene's graph,
                // not its own.
                List<object> objects = sceneData.Objects;
                for (int count = objects.Count, i = 0; i < count; i++)
                {
                    T2DSceneObject sceneObj = objects[i] as T2DSceneObject;

                    if (sceneObj != null)
                    {
                        sceneObj.SceneGraph = sceneViewToLoadInto.Camera.SceneGraph;
                    }
                }

                // After each load the database points at the view's graph and that graph's folder.
                TorqueObjectDatabase.Instance.CurrentSceneGraph = sceneViewToLoadInto.Camera.SceneGraph;
                TorqueObjectDatabase.Instance.CurrentFolder = sceneViewToLoadInto.Camera.SceneGraph.Folder;

                _sceneviewMap.Add(name, sceneViewToLoadInto);

                if (_rootSceneView == null)
                {
                    _rootSceneView = sceneViewToLoadInto;
                }

                // For example, a scene loaded into a separate view after the root exists gets the
                // root view as that view's Folder.
                if (_rootSceneView != sceneViewToLoadInto)
                {
                    sceneViewToLoadInto.Folder = _rootSceneView;
                }
            }
        }

        public virtual AsyncSceneLoaderResult AsyncLoadScene(string filename, GUISceneview sceneViewToLoadInto, List<Assembly> extraAssemblies, AsyncCallback callback, object asyncObject)
        {
            AsyncSceneLoaderResult result = new AsyncSceneLoaderResult(asyncObject);

            // A view is created only when there is neither a target nor a root; a null target with
            // an existing root is resolved to the root later in DoPostSceneLoadProcessing.
            if (sceneViewToLoadInto == null && _rootSceneView == null)
            {
                sceneViewToLoadInto = new GUISceneview();
                sceneViewToLoadInto.Name = "RootSceneView_" + SwordFishGame.GamestateManager.GetNameOf(this);
                sceneViewToLoadInto.Style = new GUIStyle();
                sceneViewToLoadInto.Style.IsOpaque = false;
                sceneViewToLoadInto.Folder = TorqueObjectDatabase.Instance.RootFolder;
            }

            SceneLoaderInfo info = new SceneLoaderInfo()
            {
                Name = filename,
                SceneViewToLoadInto = sceneViewToLoadInto,
                SceneLoaderResult = result,
                Callback = callback
            };

            TorqueObjectDatabase.Instance.CurrentFolder = TorqueObjectDatabase.Instance.RootFolder;
            // The loader calls OnAsyncSceneLoaded with the info as its state; this method returns
            // its own result at once, before the scene has loaded.
            SwordFishGame.AsyncSceneLoader.LoadScene(filename, extraAssemblies, new AsyncCallback(OnAsyncSceneLoaded), info);

            return result;
        }

        protected void OnAsyncSceneLoaded(IAsyncResult result)
        {
            SceneLoaderInfo info = result.AsyncState as SceneLoaderInfo;

            // The loader's result must be an AsyncSceneLoaderResult whose AsyncState is the
            // SceneLoaderInfo built in AsyncLoadScene.
            DoPostSceneLoadProcessing(info.Name, info.SceneViewToLoadInto, (result as AsyncSceneLoaderResult).SceneData);

            // The caller's result is completed and given the scene data before the caller's
            // callback runs, and that same result object is what the callback receives.
            info.SceneLoaderResult.MarkAsCompleted();
            info.SceneLoaderResult.SetSceneData((result as AsyncSceneLoaderResult).SceneData);

            if (info.Callback != null)
            {
                info.Callback(info.SceneLoaderResult);
            }
        }

        public virtual bool AddObjectToRootScenegraph(T2DSceneObject obj)
        {
            // Requires a root view with its camera set; returns false when there is no root view
            // or no object.
            if (this.RootSceneView == null || obj == null)
            {
                return false;
            }

            obj.SceneGraph = this.RootSceneView.Camera.SceneGraph;
            // The object's folder follows the folder of its new graph.
            obj.Folder = obj.SceneGraph.Folder;

            return true;
        }

        public virtual bool AddAndRegisterObject(T2DSceneObject obj)
        {
            // The add's result is ignored, so the object is registered even with no root view; the
            // return value reflects only the registration.
            this.AddObjectToRootScenegraph(obj);
            return TorqueObjectDatabase.Instance.Register(obj);
        }

        public virtual void AddToCanvas()
        {
            if (this.RootSceneView != null)
            {
                // Places the root view in front of all other layered views.
                SwordFish.GameUtil.SceneViewLayering.InsertInfrontOf(RootSceneView, SwordFish.GameUtil.SceneViewLayering.EnumAbsolutePosition.Front);
            }   
        }

        public virtual void RemoveFromCanvas()
        {
            if (this.RootSceneView != null)
            {
                SwordFish.GameUtil.SceneViewLayering.Remove(RootSceneView);
            }
        }

        protected virtual void UnloadScene(string filename)
        {
            // The scene loader unloads the file even if this state never mapped it.
            SwordFishGame.Instance.SceneLoader.Unload(filename);

            _scenedataMap.Remove(filename);
            GUISceneview view;
            _sceneviewMap.TryGetValue(filename, out view);
            if (view != null)
            {
                _sceneviewMap.Remove(filename);
                // A view is marked for delete only when it is not the root and no other scene
                // still maps to it; e.g. with scenes A and B both in view V, unloading A keeps V
                // and unloading B then deletes it.
                if (_rootSceneView != view && !_sceneviewMap.ContainsValue(view))
                {
                    view.MarkForDelete = true;
                }
            }
        }

        public virtual void AddComponent(GamestateComponent component)
        {
            _components.Add(component);
        }

        public virtual bool RemoveComponent(GamestateComponent component)
        {
            return RemoveComponent(component, true);
        }

        /// <summary>
        /// Disposes only when the component was actually in the list and dispose is true; the
        /// one-argument overload passes true.
        /// </summary>
        public virtual bool RemoveComponent(GamestateComponent component, bool dispose)
        {
            bool result = _components.Remove(component);

            if (result)
            {
                if (dispose)
                {
                    component.Dispose();
                }
            }

            return result;
        }

        public virtual void RegisterService(Type type, object obj)
        {
            // The Remove followed by Add replaces any existing service for the same type.
            if (_services.ContainsKey(type))
            {
                _services.Remove(type);
            }

            _services.Add(type, obj);
        }

        public virtual bool UnregisterService(Type type)
        {
            return _services.Remove(type);
        }

        public virtual object GetService(Type type)
        {
            object service;
            if (!_services.TryGetValue(type, out service))
            {
                return null;
            }

            return service;
        }


        public virtual List<T2DSceneObject> GetVisibleObjects()
        {
            List<T2DSceneObject> results = new List<T2DSceneObject>();

            // Returns an empty list when there is no root view.
            if (_rootSceneView != null)
            {
                SwordFish.GameUtil.Util.GetVisibleObjectsInSceneview(_rootSceneView, results, true);
            }

            return results;
        }

        public virtual List<T2DSceneCamera> GetSceneCameras()
        {
            List<T2DSceneCamera> results = new List<T2DSceneCamera>();

            // A camera shared by several scene entries is listed once; views whose camera is not a
            // T2DSceneCamera are skipped.
            foreach (KeyValuePair<string, GUISceneview> pair in _sceneviewMap)
            {
                T2DSceneCamera camera = pair.Value.Camera as T2DSceneCamera;

                if (camera != null && !results.Contains(camera))
                {
                    results.Add(camera);
                }
            }

            return results;
        }

        public virtual List<GUISceneview> GetSceneviews()
        {
            List<GUISceneview> results = new List<GUISceneview>();

            // A view that holds several scenes appears once in the result.
            foreach (GUISceneview view in _sceneviewMap.Values)
            {
                if (!results.Contains(view))
                {
                    results.Add(view);
                }
            }

            return results;
        }

        public virtual void OnMovedToBackground(BackgroundTransition bgTransition)
        {
            _activeBackgroundTransition = bgTransition;
        }

        public virtual void OnMovedToForeground()
        {
            // Moving to the foreground and either cancellation all tear down and clear the
            // background transition.
            RemoveBackgroundTransition();
        }

        /// <summary>
        /// These two background hooks do nothing here and are left for subclasses to fill in.
        /// </summary>
        public virtual void TransitioningToBackground(float dt, float progression)
        {

        }

        public virtual void TransitioningFromBackground(float dt, float progression)
        {

        }

        public virtual void OnTransitionToBackgroundCancelled()
        {
            RemoveBackgroundTransition();
        }

        public virtual void OnTransitionFromBackgroundCancelled()
        {
            RemoveBackgroundTransition();
        }

        protected virtual void RemoveBackgroundTransition()
        {
            if (_activeBackgroundTransition != null)
            {
                _activeBackgroundTransition.TearDown();
                _activeBackgroundTransition = null;
            }
        }
    }
}
