// Stand-in for UnityEngine's GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad, awaken = !Engine.loadingScene;
        public bool activeSelf { get; internal set; } = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            Engine.roots.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        // The RectTransform takes the Transform's place in the hierarchy.
        internal void MakeRect()
        {
            var rt = new RectTransform { gameObject = this };
            rt.TakePlaceOf(transform);
            components[0] = rt;
            transform = rt;
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy) Engine.ActivationChanged(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type)) { if (!(transform is RectTransform)) MakeRect(); return transform; }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Engine.InitSerialized(c);
            components.Add(c);
            if (awaken) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Descendants(true).Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        /// <summary>
        /// Parents are searched here whether or not they are active, but Unity's
        /// GetComponentInParent skips components on inactive objects unless includeInactive is
        /// passed.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        /// <summary>
        /// Any string is compared as it stands here, but Unity reports an error when the tag is not
        /// defined in the project, and it also refuses to assign an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        // A name, or a path of names ("Canvas/Panel/Button", "/Root/Child" from a root); inactive objects are skipped.
        public static GameObject Find(string path)
        {
            bool fromRoot = path.StartsWith("/");
            var parts = path.TrimStart('/').Split('/');
            var rest = string.Join("/", parts.Skip(1));
            foreach (var g in Engine.AllObjects())
            {
                if (g.name != parts[0] || !g.activeInHierarchy || (fromRoot && g.transform.parent != null)) continue;
                var found = rest.Length == 0 ? g.transform : g.transform.Find(rest);
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public void SendMessage(string methodName) { foreach (var c in gameObject.components.ToList()) Engine.Send(c, methodName); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Vector3 position
        {
            // World position here is just the parent's world position plus localPosition, with no
            // parent rotation or scale applied, but Unity transforms localPosition by the parent's
            // full rotation and scale.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform && !ReferenceEquals(newParent, null)) return;
            bool wasActive = gameObject.activeInHierarchy;
            var world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (!gameObject.destroyed) Engine.roots.Add(gameObject);
            // Only the world position is restored here, and rotation and localScale are left as
            // they were, but Unity also keeps world rotation and scale when worldPositionStays is
            // true.
            if (worldPositionStays) position = world;
            if (wasActive != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !wasActive);
        }

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// This adds to each Euler angle separately, but Unity's Rotate composes a local-space
        /// rotation with the current one, which gives a different result once more than one axis
        /// has turned.
        /// </summary>
        public void Rotate(float x, float y, float z) => rotation = Quaternion.Euler(rotation.eulerAngles.x + x, rotation.eulerAngles.y + y, rotation.eulerAngles.z + z);

        internal IEnumerable<Transform> Children() => children;

        internal void TakePlaceOf(Transform old)
        {
            localPosition = old.localPosition; localScale = old.localScale; rotation = old.rotation;
            parentTransform = old.parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var child in children) child.parentTransform = this;
        }
        internal IEnumerable<Transform> Descendants(bool self)
        {
            if (self) yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.Descendants(true)) yield return d;
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// anchoredPosition here is localPosition's x and y, with no anchors at all, but in Unity
        /// it is measured from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        internal void CopyFrom(RectTransform other) { sizeDelta = other.sizeDelta; pivot = other.pivot; }

        // Whether a screen point lies in this rect, around its world position.
        internal bool Contains(Vector2 point)
        {
            var p = position; var r = rect;
            return point.x >= p.x + r.x && point.x <= p.x + r.x + r.width && point.y >= p.y + r.y && point.y <= p.y + r.y + r.height;
        }
    }
}
