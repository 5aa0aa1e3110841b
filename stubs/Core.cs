// Stand-in for the engine's core (RenveBex.Torque.Core): objects, folders, components and their
// interfaces, the object database, events and resources, only as far as SwordFish calls them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;

namespace RenveBex.Torque.Core
{
    /// <summary>
    /// Marks the types and properties the scene loader may use; DefaultValue is the text a property
    /// gets when a scene file leaves it out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Delegate)]
    public class TorqueXmlSchemaTypeAttribute : Attribute
    {
        public string DefaultValue { get; set; }
    }

    public class TorqueObject
    {
        private TorqueFolder _folder;
        private TorqueComponentContainer _components;
        private bool _markForDelete;

        public string Name { get; set; }

        internal bool IsRegistered { get; set; }

        /// <summary>
        /// Setting moves the object out of its old folder and appends it to the new one.
        /// </summary>
        public TorqueFolder Folder
        {
            get { return _folder; }
            set
            {
                if (_folder == value)
                    return;
                if (_folder != null)
                    _folder.Objects.Remove(this);
                _folder = value;
                if (_folder != null)
                    _folder.Objects.Add(this);
            }
        }

        /// <summary>
        /// Setting it deletes the object at once: its components are unregistered, its ticks
        /// dropped, and it leaves its folder (a folder deletes its contents first).
        /// </summary>
        public bool MarkForDelete
        {
            get { return _markForDelete; }
            set
            {
                _markForDelete = value;
                if (value)
                    TorqueObjectDatabase.Instance.Delete(this);
            }
        }

        public TorqueComponentContainer Components
        {
            get
            {
                if (_components == null)
                    _components = new TorqueComponentContainer();
                return _components;
            }
        }

        public void RegisterCachedInterface(string typeName, string name, object obj, TorqueInterfaceWrapBase iface)
        {
            iface.SetObject(obj);
            Components.Interfaces.Add(new CachedInterface { TypeName = typeName, Name = name, Owner = obj, Wrap = iface });
        }
    }

    /// <summary>
    /// An ordered folder of objects: index 0 is the first, the last is the newest.
    /// </summary>
    public class TorqueFolder : TorqueObject
    {
        internal readonly List<TorqueObject> Objects = new List<TorqueObject>();

        public int GetNumObjects()
        {
            return Objects.Count;
        }

        public TorqueObject GetObject(int index)
        {
            return Objects[index];
        }

        /// <summary>
        /// Moves obj to stand directly after target, so that target is directly behind it.
        /// </summary>
        public void ReOrder(TorqueObject target, TorqueObject obj)
        {
            if (target == obj || !Objects.Contains(target) || !Objects.Remove(obj))
                return;
            Objects.Insert(Objects.IndexOf(target) + 1, obj);
        }

        public IEnumerable<T> Itr<T>(bool recursive) where T : class
        {
            foreach (TorqueObject obj in Objects.ToArray())
            {
                if (obj is T)
                    yield return obj as T;
                if (recursive && obj is TorqueFolder)
                {
                    foreach (T child in (obj as TorqueFolder).Itr<T>(true))
                        yield return child;
                }
            }
        }
    }

    public class TorqueComponent
    {
        private TorqueObject _owner;

        public TorqueObject Owner
        {
            get { return _owner; }
        }

        protected virtual bool _OnRegister(TorqueObject owner)
        {
            return true;
        }

        protected virtual void _OnUnregister()
        {
        }

        protected virtual void _RegisterInterfaces(TorqueObject owner)
        {
        }

        protected virtual void _PostRegister()
        {
        }

        public virtual void CopyTo(TorqueComponent obj)
        {
        }

        internal void SetOwner(TorqueObject owner)
        {
            _owner = owner;
        }

        internal void RegisterInterfaces()
        {
            _RegisterInterfaces(_owner);
        }

        internal bool OnRegister()
        {
            return _OnRegister(_owner);
        }

        internal void PostRegister()
        {
            _PostRegister();
        }

        internal void OnUnregister()
        {
            _OnUnregister();
        }
    }

    internal class CachedInterface
    {
        public string TypeName;
        public string Name;
        public object Owner;
        public TorqueInterfaceWrapBase Wrap;
    }

    public class TorqueComponentContainer
    {
        internal readonly List<TorqueComponent> Components = new List<TorqueComponent>();
        internal readonly List<CachedInterface> Interfaces = new List<CachedInterface>();

        public void AddComponent(TorqueComponent component)
        {
            Components.Add(component);
        }

        public T FindComponent<T>() where T : class
        {
            foreach (TorqueComponent component in Components)
            {
                if (component is T)
                    return component as T;
            }
            return null;
        }

        public T GetInterface<T>(string typeName, string name) where T : class
        {
            foreach (CachedInterface entry in Interfaces)
            {
                if (entry.TypeName == typeName && entry.Name == name && entry.Wrap is T)
                    return entry.Wrap as T;
            }
            return null;
        }

        public void GetInterfaceList<T>(string typeName, string name, List<T> list) where T : class
        {
            foreach (CachedInterface entry in Interfaces)
            {
                if (entry.TypeName == typeName && entry.Name == name && entry.Wrap is T)
                    list.Add(entry.Wrap as T);
            }
        }
    }

    public abstract class TorqueInterfaceWrapBase
    {
        internal abstract void SetObject(object obj);
    }

    public class TorqueInterfaceWrap<T> : TorqueInterfaceWrapBase where T : class
    {
        private T _wrap;

        public T Wrap
        {
            get { return _wrap; }
        }

        internal override void SetObject(object obj)
        {
            _wrap = (T)obj;
        }
    }

    public class TorqueObjectDatabase
    {
        private readonly List<TorqueObject> _objects = new List<TorqueObject>();
        private readonly TorqueFolder _rootFolder = new TorqueFolder();

        public static TorqueObjectDatabase Instance { get; internal set; }

        internal TorqueObjectDatabase()
        {
            _rootFolder.Name = "RootFolder";
            CurrentFolder = _rootFolder;
        }

        /// <summary>
        /// Never drawn: objects here stay registered but are off screen.
        /// </summary>
        public TorqueFolder RootFolder
        {
            get { return _rootFolder; }
        }

        public TorqueFolder CurrentFolder { get; set; }

        public T2DSceneGraph CurrentSceneGraph { get; set; }

        /// <summary>
        /// Puts the object in the current folder unless it has one, then registers its components:
        /// owner set, all interfaces, all _OnRegister (a component that refuses is dropped), then
        /// all _PostRegister.
        /// </summary>
        public bool Register(TorqueObject obj)
        {
            if (obj.IsRegistered)
                return false;
            if (obj.Folder == null)
                obj.Folder = CurrentFolder;

            List<TorqueComponent> components = obj.Components.Components;
            foreach (TorqueComponent component in components)
                component.SetOwner(obj);
            foreach (TorqueComponent component in components.ToArray())
                component.RegisterInterfaces();
            foreach (TorqueComponent component in components.ToArray())
            {
                if (!component.OnRegister())
                {
                    components.Remove(component);
                    obj.Components.Interfaces.RemoveAll(entry => entry.Owner == component);
                }
            }
            foreach (TorqueComponent component in components.ToArray())
                component.PostRegister();

            obj.IsRegistered = true;
            _objects.Add(obj);
            return true;
        }

        internal void Delete(TorqueObject obj)
        {
            if (obj is TorqueFolder)
            {
                foreach (TorqueObject child in (obj as TorqueFolder).Objects.ToArray())
                    child.MarkForDelete = true;
            }
            if (obj.IsRegistered)
            {
                obj.IsRegistered = false;
                _objects.Remove(obj);
                foreach (TorqueComponent component in obj.Components.Components.ToArray())
                    component.OnUnregister();
                ProcessList.Instance.Remove(obj);
            }
            obj.Folder = null;
        }

        public T FindObject<T>() where T : class
        {
            foreach (TorqueObject obj in _objects)
            {
                if (obj is T)
                    return obj as T;
            }
            return null;
        }

        public T FindObject<T>(string name) where T : class
        {
            foreach (TorqueObject obj in _objects)
            {
                if (obj is T && obj.Name == name)
                    return obj as T;
            }
            return null;
        }
    }

    /// <summary>
    /// An engine event that handlers listen to by name.
    /// </summary>
    public class TorqueEvent<T>
    {
        internal readonly string Name;
        internal Action<string, T> Handlers;

        internal TorqueEvent(string name)
        {
            Name = name;
        }

        internal void Raise(T value)
        {
            if (Handlers != null)
                Handlers(Name, value);
        }
    }

    public static class TorqueEventManager
    {
        public static void ListenEvents<T>(TorqueEvent<T> ev, Action<string, T> handler)
        {
            ev.Handlers += handler;
        }

        public static void SilenceEvents<T>(TorqueEvent<T> ev, Action<string, T> handler)
        {
            ev.Handlers -= handler;
        }
    }

    public struct Resource<T> where T : class
    {
        private readonly T _instance;

        internal Resource(T instance)
        {
            _instance = instance;
        }

        public bool IsNull
        {
            get { return _instance == null; }
        }

        public T Instance
        {
            get { return _instance; }
        }
    }

    public class ResourceManager
    {
        private readonly Dictionary<string, SpriteFont> _fonts = new Dictionary<string, SpriteFont>();

        public static ResourceManager Instance { get; internal set; }

        /// <summary>
        /// Loads the font through the game's content manager once, then hands out the same one.
        /// </summary>
        public Resource<SpriteFont> LoadFont(string path)
        {
            SpriteFont font;
            if (!_fonts.TryGetValue(path, out font))
            {
                font = TorqueEngineComponent.Instance.Game.Content.Load<SpriteFont>(path);
                _fonts.Add(path, font);
            }
            return new Resource<SpriteFont>(font);
        }
    }

    public class TorqueSceneData
    {
        private readonly List<object> _sceneData = new List<object>();
        private readonly List<object> _objects = new List<object>();

        /// <summary>
        /// The scene graphs and cameras of the scene.
        /// </summary>
        public List<object> SceneData
        {
            get { return _sceneData; }
        }

        /// <summary>
        /// Every top-level object of the scene.
        /// </summary>
        public List<object> Objects
        {
            get { return _objects; }
        }
    }
}
