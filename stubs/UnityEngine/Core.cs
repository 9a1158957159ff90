// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform) so the game's scripts run outside Unity. Only the members the game
// calls, with Unity's names; the semantics are kept plain (see Engine.cs for the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Destroyed objects compare equal to null, Destroy only queues an object for Engine to remove
    /// at the end of the frame, and any change to active state, parent or enabled flag goes through
    /// Engine so that Awake, OnEnable and OnDisable follow the new state. Transform stores only
    /// local position, rotation and scale, and works out world values on each read by walking up
    /// its parents. A GameObject's first component is its Transform.
    /// </summary>
    public enum HideFlags { None = 0, DontSave = 52 }
    public enum Space { World = 0, Self = 1 }

    public class Object
    {
        static int s_NextId;
        [NonSerialized] readonly int m_InstanceID = ++s_NextId;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyPending;
        [SerializeField] string m_Name = "";
        public HideFlags hideFlags;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return m_InstanceID; }
        /// <summary>
        /// The type is shown by its short name here, while Unity's ToString writes the full name
        /// with its namespace, such as UnityEngine.GameObject.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool isNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (isNull(a) || isNull(b)) return isNull(a) && isNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !isNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && isNull(this); }
        public override int GetHashCode() { return m_InstanceID; }

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (isNull(obj) || obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            Engine.s_PendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A child object here takes its whole hierarchy, from its root, into the
            // DontDestroyOnLoad scene, while Unity accepts only root objects or components on root
            // objects.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Transform root = go.transform.root;
            Engine.moveRootToScene(root.gameObject, Engine.dontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.allLiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is T t && !(c is Behaviour b && !b.enabled)) return t;
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.clone(original, null, false, null);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.clone(original, parent, false, null);
        }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Engine.clone(original, parent, instantiateInWorldSpace, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T obj = (T)Engine.clone(original, parent, false, position);
            Transform t = obj as Transform ?? (obj as GameObject)?.transform ?? (obj as Component)?.transform;
            // The rotation is set after clone may already have woken the copy (when it is live and
            // active), so Awake and OnEnable see the original's rotation here, while Unity applies
            // position and rotation before those messages.
            t.rotation = rotation;
            return obj;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_Components = new List<Component>();
        [SerializeField] bool m_IsActive = true;
        [NonSerialized] internal Engine.SceneData m_Scene;
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asRoot)
        {
            this.name = name;
            m_Components.Add(new Transform { m_GameObject = this });
            if (asRoot) Engine.addRoot(this, Engine.sceneForNewObjects());
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_IsActive; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.m_Parent;
                return m_IsActive && (p == null || p.gameObject.activeInHierarchy);
            }
        }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(transform.root.gameObject.m_Scene); } }
        internal bool isLive { get { return transform.root.gameObject.m_Scene != null && !m_Destroyed; } }

        public void SetActive(bool value)
        {
            if (m_IsActive == value) return;
            Engine.changeActive(this, () => m_IsActive = value);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) Engine.replaceTransform(this, new RectTransform());
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            }
            Engine.onComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        /// <summary>This object is always searched; below it, inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (Component c in go.m_Components) if (c is T t) list.Add(t);
            foreach (Transform child in go.transform.m_Children)
            {
                if (includeInactive || child.gameObject.m_IsActive) collect(child.gameObject, includeInactive, list);
            }
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) { return m_GameObject.tag == t; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        /// <summary>Engine components hook their own life here (AudioSource.playOnAwake...).</summary>
        internal virtual void onEnableInternal() { }
        internal virtual void onDisableInternal() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool m_Awoken;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Awoken && gameObject.activeInHierarchy && gameObject.isLive)
                {
                    if (value) Engine.enableBehaviour(this); else Engine.disableBehaviour(this);
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.startCoroutine(this, routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }
        float worldAngle { get { return m_LocalRotation.eulerAngles.z + (m_Parent == null ? 0f : m_Parent.worldAngle); } }
        /// <summary>
        /// Rotations here are added as Euler angles, and positions turn only about z, so only z
        /// rotations give Unity's results; Unity composes full quaternions down the hierarchy.
        /// </summary>
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : Quaternion.Euler(m_Parent.eulerAngles + m_LocalRotation.eulerAngles); }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Euler(value.eulerAngles - m_Parent.eulerAngles); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>World position: scale, then the z rotation, then the parent's position (2D game).</summary>
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = Vector3.Scale(lossyScale, p);
            return position + rotateZ(s, worldAngle);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = rotateZ(p - position, -worldAngle);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        static Vector3 rotateZ(Vector3 v, float degrees)
        {
            if (degrees == 0f) return v;
            double r = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self) localEulerAngles = localEulerAngles + eulers;
            else eulerAngles = eulerAngles + eulers;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            Engine.changeActive(gameObject, () =>
            {
                if (m_Parent != null) m_Parent.m_Children.Remove(this);
                else Engine.removeRoot(gameObject);
                m_Parent = p;
                if (p != null) p.m_Children.Add(this);
                else Engine.addRoot(gameObject, Engine.sceneForNewObjects());
            });
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
        }

        internal void copyPlacementTo(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalScale = m_LocalScale;
            other.m_LocalRotation = m_LocalRotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        /// <summary>Kept as the local position (the anchors' reference point is the parent's pivot here).</summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform p) size += Vector2.Scale(p.rect.size, m_AnchorMax - m_AnchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
    /// <summary>
    /// AddComponent does not check this attribute, so a second copy can be added here, while Unity
    /// refuses to add one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
}

namespace UnityEngine.Serialization
{
    /// <summary>Only so the namespace the game names in a using exists.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Only so the namespace the game names in a using exists; no Game Center here.</summary>
    public class GameCenterPlatform { }
}
