// Stand-in for the Unity engine's GameObject and Transform hierarchy: Unity cannot run here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rectTransform;
        internal bool active = true;
        internal bool isPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            rectTransform = (RectTransform)Attach(new RectTransform());
            Engine.sceneObjects.Add(this);
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (rectTransform.parentTransform == null || rectTransform.parentTransform.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
            Engine.AwakeTree(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            active = value;
            if (value)
            {
                Engine.AwakeTree(this);
            }
            else
            {
                // Deactivating only stops the coroutines of inactive owners, and activating only
                // calls Awake for scripts not yet awoken; Unity also sends OnDisable and OnEnable
                // to the scripts of the subtree, which never happens here.
                Engine.StopInactiveCoroutines();
            }
        }

        internal Component Attach(Component component)
        {
            component.go = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && !isPrefab)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        // This object and its descendants, parents first.
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in rectTransform.children.ToArray())
            {
                foreach (GameObject gameObject in child.gameObject.Tree())
                {
                    yield return gameObject;
                }
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        private Vector3 scale = new Vector3(1, 1, 1);

        // World position: the parent's position plus this one's offset (no rotation or scale here).
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        // Setting the parent keeps the world position, as in Unity; a prefab's child becomes part of that prefab.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                    if (value.gameObject.isPrefab && !gameObject.isPrefab)
                    {
                        Engine.MakePrefab(gameObject);
                    }
                }
                position = world;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 anchored;
        private Vector2 size;

        public Vector2 anchoredPosition
        {
            get { return anchored; }
            // anchoredPosition is a field of its own, apart from position and localPosition, so
            // setting one leaves the others unchanged; in Unity they move together.
            set { anchored = value; }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        // Pivot in the middle: the rect is centred on the pivot.
        public Rect rect
        {
            get { return new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y); }
        }
    }
}
