// Stand-in for the Unity engine's object model (Object, Component, Behaviour, MonoBehaviour):
// Unity cannot run here, so Engine drives these in a plain loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
            set
            {
                if (this is Component c && (object)c.go != null)
                {
                    c.go.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        /// <summary>
        /// Unlike Unity, which also sets the clone's rotation, this stub ignores the rotation
        /// argument and only sets the position.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, (Component)pair.Value, map);
                }
            }
            Engine.AwakeTree(clone);
            return (Object)map[original];
        }

        // Destruction takes effect at the end of the frame; a GameObject goes with its children.
        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject gameObject in Engine.SceneObjects)
            {
                if (gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (type.IsInstanceOfType(component))
                        {
                            return component;
                        }
                    }
                }
            }
            return null;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            return (other == null || (object)otherObject != null) && this == otherObject;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            RectTransform from = source.rectTransform;
            RectTransform to = copy.rectTransform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            if (parent != null)
            {
                to.parentTransform = parent;
                parent.children.Add(to);
            }
            for (int i = 1; i < source.components.Count; i++)
            {
                Component component = source.components[i];
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, to, map);
            }
            return copy;
        }

        private static readonly Dictionary<Type, List<FieldInfo>> copiedFields = new Dictionary<Type, List<FieldInfo>>();

        // Scripts keep their public fields (what Unity serializes); the engine's own components keep all their state.
        private static List<FieldInfo> CopiedFields(Type type)
        {
            List<FieldInfo> fields;
            if (copiedFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type fieldType = field.FieldType;
                    bool serialized = field.IsPublic && !field.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(fieldType)
                        && (!fieldType.IsGenericType || fieldType.GetGenericTypeDefinition() == typeof(List<>));
                    if (engineType || serialized)
                    {
                        fields.Add(field);
                    }
                }
            }
            copiedFields[type] = fields;
            return fields;
        }

        private static void CopyFields(Component source, Component target, Dictionary<object, object> map)
        {
            if (source is Behaviour behaviour)
            {
                ((Behaviour)target).enabled = behaviour.enabled;
            }
            foreach (FieldInfo field in CopiedFields(source.GetType()))
            {
                field.SetValue(target, Remap(field.GetValue(source), map));
            }
        }

        // References into the cloned hierarchy point at the clone's own objects.
        private static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value == null)
            {
                return null;
            }
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            // Here the flag is only stored, unlike Unity, which calls OnEnable or OnDisable when a
            // script on an active object changes state.
            set { isEnabled = value; }
        }

        internal bool IsActiveAndEnabled
        {
            get { return isEnabled && !destroyed && (object)go != null && go.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastFrame;
        internal decimal resumeAt;
        internal Coroutine waitingFor;
    }
}
