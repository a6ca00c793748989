// Stand-in for the Unity engine (UnityEngine): GameObject, its active flags, tag, layer and components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool placeholder;     // blank content of a scene or prefab (see Engine.Placeholders)
        internal bool listed;          // a placeholder whose scripts the host named: it has no others
        internal bool prefabAsset;     // a prefab asset root: not in the scene
        internal bool keepOnLoad;      // DontDestroyOnLoad
        string objectTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rectTransform) {
            this.name = name;
            components.Add(rectTransform ? new RectTransform() : new Transform());
            components[0].gameObject = this;
            Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        /// <summary>
        /// Any int is stored here, while Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here. Unity reports an error for tags not defined in the project,
        /// and CompareTag here likewise just compares strings.
        /// </summary>
        public string tag {
            get { return objectTag; }
            set { objectTag = value ?? "Untagged"; }
        }
        public bool CompareTag(string tag) { return objectTag == tag; }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get {
                if (destroyed || !active) return false;
                Transform p = transform.parent;
                return p == null ? !prefabAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value) {
            // A destroyed object is skipped silently here, where Unity throws
            // MissingReferenceException.
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.HierarchyActiveChanged(this, now);
        }

        // Components.
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType, true); }

        internal Component FindComponent(Type type) {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(Type type) {
            // Unity's GetComponent never adds a component, but here a placeholder object that
            // lacks one gets it made by Engine.AutoAdd.
            return FindComponent(type) ?? (placeholder ? Engine.AutoAdd(this, type) : null);
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) {
            Type t = Engine.FindType(type);
            return t == null ? null : GetComponent(t);
        }

        public Component[] GetComponents(Type type) {
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) {
            Component found = FindInChildren(transform, type, includeInactive);
            // As in GetComponent, a placeholder gets a missing component from Engine.AutoAdd,
            // which Unity never does.
            if (found == null && placeholder) found = Engine.AutoAdd(this, type);
            return found;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        static Component FindInChildren(Transform t, Type type, bool includeInactive) {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return null;
            Component c = t.gameObject.FindComponent(type);
            if (c != null) return c;
            foreach (Transform child in t.children.ToArray()) {
                c = FindInChildren(child, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
            var list = new List<Component>();
            CollectInChildren(transform, type, includeInactive, list);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
            results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> list) {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
                if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in t.children.ToArray()) CollectInChildren(child, type, includeInactive, list);
        }

        public Component GetComponentInParent(Type type) {
            for (Transform t = transform; t != null; t = t.parent) {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent) {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        // Unity 4 shortcut properties.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

        // Messages.
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            if (!activeInHierarchy) return;
            bool received = Engine.SendMessage(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
            if (!activeInHierarchy) return;
            bool received = Broadcast(transform, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        static bool Broadcast(Transform t, string methodName, object value) {
            if (!t.gameObject.activeInHierarchy) return false;
            bool received = Engine.SendMessage(t.gameObject, methodName, value);
            foreach (Transform child in t.children.ToArray()) received |= Broadcast(child, methodName, value);
            return received;
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) received |= Engine.SendMessage(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        // Scene searches: active objects only, prefab assets excluded.
        public static GameObject Find(string name) {
            if (name == null) return null;
            if (name.Contains('/')) {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in Engine.LiveSceneObjects()) {
                    if (root.transform.parent != null || root.name != rootName || !root.activeInHierarchy) continue;
                    if (slash < 0) return root;
                    Transform t = root.transform.FindExisting(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveSceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// An undefined tag gives null here, and an empty array in FindGameObjectsWithTag, while
        /// Unity throws for tags not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            return Engine.LiveSceneObjects().FirstOrDefault(go => go.objectTag == tag && go.activeInHierarchy);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return Engine.LiveSceneObjects().Where(go => go.objectTag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
