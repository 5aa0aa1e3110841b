using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;

namespace SwordFish.GameUtil
{
    /// <summary>
    /// A special component used to indicate a path node.  Typically paired with a
    /// T2DSceneObject with ObjectName coinciding
    /// with the name of the node.
    /// </summary>
    [TorqueXmlSchemaType]
    public class Marker : TorqueComponent
    {
        private T2DSceneObject _sceneObject;
        public T2DSceneObject SceneObject {
            get {
                return _sceneObject;
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // A non-scene-object owner still registers. It simply is not hidden.
            _sceneObject = owner as T2DSceneObject;
            if(_sceneObject != null)
            {
                _sceneObject.Visible = false;
            }
            return true;
        }
    }

    /// <summary>
    /// Deletes an object after the first call to InitializeObjects for the assigned scene
    /// </summary>
    [TorqueXmlSchemaType]
    public class DeleteAfterSceneInit : TorqueComponent
    {
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            T2DSceneObject tso;
            tso = owner as T2DSceneObject;
            // Only a scene object owner is hidden and deleted.
            if(tso != null)
            {
                tso.Visible = false;
                _objectsToDelete.Add(tso);
            }

            return true;
        }

        /// <summary>
        /// Shared across all scenes. It marks for deletion everything registered so far, then
        /// empties the list.
        /// </summary>
        public static void DeleteAllTempObjects()
        {
            int count = _objectsToDelete.Count;
            for(int i = 0; i < count; i++)
            {
                _objectsToDelete[i].MarkForDelete = true;
            }
            _objectsToDelete.Clear();
        }

        private static List<T2DSceneObject> _objectsToDelete = new List<T2DSceneObject>();
    }

    //Wrapper classes below, really just needed due to some small bugs in TorqueXmlSchemaType
    //where things are either embedded within attributes or use old schema names
    public class XMLSceneObject
    {
        private T2DSceneObject _obj;
        public T2DSceneObject Obj
        {
            get { return _obj; }
            set { _obj = value; }
        }
    }

    public class XMLStaticSprite
    {
        private T2DStaticSprite _sprite;
        public T2DStaticSprite Sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }
    }

    public class XMLRenderMaterial
    {
        private RenveBex.Torque.Materials.RenderMaterial _material;
        public RenveBex.Torque.Materials.RenderMaterial Material
        {
            get { return _material; }
            set { _material = value; }
        }
    }

    public class XMLAnimationData
    {
        private T2DAnimationData _animation;
        public T2DAnimationData AnimationData
        {
            get { return _animation; }
            set { _animation = value; }
        }
    }
}
