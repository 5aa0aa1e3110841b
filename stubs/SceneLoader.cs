// Stand-in for the engine's scene loader (RenveBex.Torque.Core). It reads its own plain XML:
//
//   <Scene>
//     <T2DSceneGraph name="Graph" />
//     <T2DSceneCamera name="Camera"><Extent>800 600</Extent></T2DSceneCamera>
//     <T2DStaticSprite name="Ok">
//       <Position>0 100</Position>                      a property, given as text
//       <Material><SimpleMaterial>...</SimpleMaterial></Material>   a property holding a new object
//       <Components><GUIComponent>...</GUIComponent></Components>
//     </T2DStaticSprite>
//   </Scene>
//
// Each child of the root is an object whose element name is a type of the engine or of a
// registered assembly; its name attribute names it (and sets its Name). Its child elements set its
// public properties: bool as 0/1/true/false, numbers, vectors as space-separated numbers, enum
// members by name, strings as they are, and any other type by the name of an object of the same
// file. A property marked [TorqueXmlSchemaType(DefaultValue=...)] that the file leaves out gets
// that default. The objects go into a new folder named after the file, inside the current folder,
// and are registered in file order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;

namespace RenveBex.Torque.Core
{
    public class SceneLoader
    {
        private readonly Dictionary<string, List<TorqueObject>> _loaded = new Dictionary<string, List<TorqueObject>>();

        public TorqueSceneData Load(string filename)
        {
            XElement root = XDocument.Load(filename).Root;
            Dictionary<string, object> named = new Dictionary<string, object>();
            List<KeyValuePair<XElement, object>> created = new List<KeyValuePair<XElement, object>>();
            foreach (XElement element in root.Elements())
            {
                object obj = Activator.CreateInstance(FindType(element.Name.LocalName));
                XAttribute name = element.Attribute("name");
                if (name != null)
                    named.Add(name.Value, obj);
                created.Add(new KeyValuePair<XElement, object>(element, obj));
            }

            TorqueFolder folder = new TorqueFolder();
            folder.Name = filename;
            folder.Folder = TorqueObjectDatabase.Instance.CurrentFolder;
            List<TorqueObject> objects = new List<TorqueObject>();
            objects.Add(folder);
            TorqueSceneData sceneData = new TorqueSceneData();
            foreach (KeyValuePair<XElement, object> pair in created)
            {
                SetProperties(pair.Value, pair.Key, named);
                sceneData.Objects.Add(pair.Value);
                if (pair.Value is T2DSceneGraph || pair.Value is T2DSceneCamera)
                    sceneData.SceneData.Add(pair.Value);
                TorqueObject obj = pair.Value as TorqueObject;
                if (obj != null)
                {
                    obj.Folder = folder;
                    objects.Add(obj);
                }
            }
            foreach (TorqueObject obj in objects.GetRange(1, objects.Count - 1))
                TorqueObjectDatabase.Instance.Register(obj);

            _loaded[filename] = objects;
            return sceneData;
        }

        /// <summary>
        /// Deletes every object the last load of the file made, wherever it has moved since.
        /// </summary>
        public void Unload(string filename)
        {
            List<TorqueObject> objects;
            if (!_loaded.TryGetValue(filename, out objects))
                return;
            _loaded.Remove(filename);
            for (int i = objects.Count - 1; i >= 0; i--)
                objects[i].MarkForDelete = true;
        }

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in TorqueEngineComponent.Instance.Assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.Name == name && !type.IsAbstract)
                        return type;
                }
            }
            throw new ArgumentException("No registered type is named " + name);
        }

        private static void SetProperties(object obj, XElement element, Dictionary<string, object> named)
        {
            XAttribute name = element.Attribute("name");
            PropertyInfo nameProperty = obj.GetType().GetProperty("Name");
            if (name != null && nameProperty != null && nameProperty.CanWrite)
                nameProperty.SetValue(obj, name.Value);

            foreach (PropertyInfo property in obj.GetType().GetProperties())
            {
                TorqueXmlSchemaTypeAttribute schema = property.GetCustomAttribute<TorqueXmlSchemaTypeAttribute>();
                if (schema != null && schema.DefaultValue != null && element.Element(property.Name) == null)
                    property.SetValue(obj, Convert(schema.DefaultValue, property.PropertyType, named));
            }

            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "Components")
                {
                    foreach (XElement componentElement in child.Elements())
                    {
                        TorqueComponent component = (TorqueComponent)Activator.CreateInstance(FindType(componentElement.Name.LocalName));
                        SetProperties(component, componentElement, named);
                        ((TorqueObject)obj).Components.AddComponent(component);
                    }
                    continue;
                }
                PropertyInfo property = obj.GetType().GetProperty(child.Name.LocalName);
                if (property == null || !property.CanWrite)
                    throw new ArgumentException(obj.GetType().Name + " has no settable property " + child.Name.LocalName);
                object value;
                if (child.HasElements)
                {
                    XElement inner = child.Elements().First();
                    value = Activator.CreateInstance(FindType(inner.Name.LocalName));
                    SetProperties(value, inner, named);
                }
                else
                {
                    value = Convert(child.Value, property.PropertyType, named);
                }
                property.SetValue(obj, value);
            }
        }

        private static object Convert(string text, Type type, Dictionary<string, object> named)
        {
            text = text.Trim();
            if (type == typeof(string))
                return text;
            if (type == typeof(bool))
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type.IsPrimitive)
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4))
            {
                string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                float[] v = new float[4];
                for (int i = 0; i < parts.Length && i < 4; i++)
                    v[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
                if (type == typeof(Vector2))
                    return new Vector2(v[0], v[1]);
                if (type == typeof(Vector3))
                    return new Vector3(v[0], v[1], v[2]);
                return new Vector4(v[0], v[1], v[2], v[3]);
            }
            object obj;
            if (!named.TryGetValue(text, out obj))
                throw new ArgumentException("No object is named " + text);
            return obj;
        }
    }
}
