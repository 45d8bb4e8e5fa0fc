// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject): the scene's objects, their components and the
// lifecycle messages Unity sends them. Not Unity's code; written from what the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool m_Destroyed;

        public string name { get; set; }

        internal bool IsAlive => !m_Destroyed;

        public static implicit operator bool(Object obj) => !IsNull(obj);

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.m_Destroyed;

        // Unity's rule: a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y))
            {
                return IsNull(x) && IsNull(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// Components and GameObjects are cloned with their whole hierarchy and get Awake, when
        /// active, but no OnEnable; any other object is copied field by field with MemberwiseClone,
        /// so its lists and arrays stay shared, unlike Unity, which copies the serialized data.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is Component component)
            {
                var clone = CloneHierarchy(component.gameObject, parent);
                return (T)(Object)clone.m_Components[component.gameObject.m_Components.IndexOf(component)];
            }
            if (original is GameObject gameObject)
            {
                return (T)(Object)CloneHierarchy(gameObject, parent);
            }
            var copy = (T)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Takes effect at once, whereas Unity defers destruction until after the current frame's
        /// Update loop; scripts get OnDestroy if awoken but never OnDisable.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.Children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                foreach (var component in gameObject.m_Components.ToArray())
                {
                    component.OnDestroyed();
                    component.m_Destroyed = true;
                }
                gameObject.transform.SetParent(null, false);
                GameObject.s_Scene.Remove(gameObject);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                component.OnDestroyed();
                component.gameObject.m_Components.Remove(component);
            }
            obj.m_Destroyed = true;
        }

        private static GameObject CloneHierarchy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneStructure(original, parent, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = original.name + "(Clone)";
            if (clone.activeInHierarchy)
            {
                clone.AwakeHierarchy();
            }
            return clone;
        }

        private static GameObject CloneStructure(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name) { layer = original.layer };
            clone.SetActiveWithoutMessages(original.activeSelf);
            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (var component in original.m_Components)
            {
                if (!(component is Transform))
                {
                    map[component] = clone.AddComponentWithoutMessages(component.GetType());
                }
            }
            foreach (var child in original.transform.Children)
            {
                CloneStructure(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        // Copies what Unity serializes (public and [SerializeField] fields), pointing references
        // into the cloned hierarchy at their clones.
        private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.DeclaringType.Assembly == typeof(Object).Assembly)
                        && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly;
                    if (serialized)
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object obj:
                    return map.TryGetValue(obj, out var clone) ? clone : obj;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                // Unity does not serialize dictionaries, so its clones get the field's freshly
                // constructed value; here the clone gets a new dictionary holding the same
                // entries.
                case IDictionary dictionary:
                    return Activator.CreateInstance(value.GetType(), dictionary);
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            var type = value.GetType();
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopySerializedFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Scene = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)AddComponentWithoutMessages(typeof(Transform));
            s_Scene.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        // Awake waits until the GameObject is first active in the hierarchy, as in Unity.
        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent on either change, unlike Unity.
            m_ActiveSelf = value;
            if (activeInHierarchy)
            {
                AwakeHierarchy();
            }
        }

        internal void SetActiveWithoutMessages(bool value) => m_ActiveSelf = value;

        internal void AwakeHierarchy()
        {
            foreach (var component in m_Components.ToArray())
            {
                (component as MonoBehaviour)?.TryAwake();
            }
            foreach (var child in transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.AwakeHierarchy();
                }
            }
        }

        internal Component AddComponentWithoutMessages(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            // The component keeps its own copy of the name, so a later rename of the GameObject,
            // including the (Clone) suffix set after cloning, is not seen by it, whereas in Unity
            // a component's name is its GameObject's name.
            component.name = name;
            m_Components.Add(component);
            Component.s_All.Add(component);
            return component;
        }

        public Component AddComponent(Type type)
        {
            var component = AddComponentWithoutMessages(type);
            if (activeInHierarchy)
            {
                (component as MonoBehaviour)?.TryAwake();
            }
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.Find(type.IsInstanceOfType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal void SendMessageToScripts(string methodName, object argument)
        {
            foreach (var component in m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.IsAlive)
                {
                    behaviour.Invoke(methodName, argument);
                }
            }
        }
    }

    public class Component : Object
    {
        internal static readonly List<Component> s_All = new List<Component>();

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual void OnDestroyed()
        {
            s_All.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here: toggling it sends no OnEnable or OnDisable as Unity does.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && IsAlive && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;

        internal void TryAwake()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Invoke("Awake", null);
            }
        }

        internal override void OnDestroyed()
        {
            if (m_Awoken)
            {
                Invoke("OnDestroy", null);
            }
            base.OnDestroyed();
        }

        // Unity's messages are usually private, so they are found by name on the most derived type
        // that declares them.
        internal void Invoke(string methodName, object argument)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && method.GetParameters().Length == (argument == null ? 0 : 1))
                    {
                        method.Invoke(this, argument == null ? null : new[] { argument });
                        return;
                    }
                }
            }
        }
    }
}
