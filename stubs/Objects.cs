// Stand-in for the Unity engine: scene objects, components and transforms. Not the engine; it holds
// only what the scripts in src/ and the example host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static Object Instantiate(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject can be cloned in this stub, and passing a component fails the
            // cast; Unity instead clones that component's whole GameObject and returns the copy of
            // the component.
            return ((GameObject)original).Clone(null);
        }
    }

    public class GameObject : Object
    {
        // Objects of the scene, in the order they were made; prefabs are taken out of it.
        internal static readonly List<GameObject> scene = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        public string name;
        public int layer;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal IEnumerable<Component> Components
        {
            get { return components; }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes in this stub, while Unity also calls OnEnable or OnDisable on
            // the object's scripts when the change makes it active or inactive in the hierarchy.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                    return found;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            // Only an exact name is matched in this stub, while Unity also accepts a path with '/'
            // that walks down the hierarchy.
            return scene.Find(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                MethodInfo method = Engine.Method(component.GetType(), methodName);
                if (method != null)
                {
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
                    received = true;
                }
            }
            if (!received)
                Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.layer = layer;
            copy.activeSelf = activeSelf;
            foreach (Component component in components)
            {
                if (component != transform)
                    copy.components.Add(component.CopyTo(copy));
            }
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            copy.transform.Attach(parent);
            foreach (Transform child in transform)
                child.gameObject.Clone(copy.transform);
            return copy;
        }

        internal void LeaveScene()
        {
            scene.Remove(this);
            foreach (Transform child in transform)
                child.gameObject.LeaveScene();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject?.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        // Field values are copied as they are, as Instantiate does.
        internal Component CopyTo(GameObject owner)
        {
            // References held in fields keep pointing at the original objects here, whereas
            // Unity's Instantiate points references to objects inside the cloned hierarchy at
            // their copies.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Keeps the world position, rotation and scale, as the engine does.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                Attach(value);
                position = worldPosition;
                rotation = worldRotation;
                localScale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
            }
        }

        internal void Attach(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        Vector3 TransformPoint(Vector3 point)
        {
            point = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? point : parentTransform.TransformPoint(point);
        }

        Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null)
                point = parentTransform.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
        }

        // A zero scale has no inverse; that axis is taken as 0.
        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position, Vector3.up);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }
}
