// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object (destroyed objects compare equal to null).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        static int nextInstanceId;
        int instanceId = --nextInstanceId;
        string objectName = "";
        internal bool destroyed;

        public string name {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) {
            if (other is null) return IsNull(this);
            return other is Object o && this == o;
        }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // Destruction: at the end of the frame (or after t seconds of game time).
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored and any object is destroyed at once, whereas Unity
        /// refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object marks the root of its hierarchy, whereas Unity only honours
            // DontDestroyOnLoad for root GameObjects or components on them and warns otherwise.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        // Cloning.
        public static Object Instantiate(Object original) {
            return Engine.Instantiate(original, null, false, null, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Engine.Instantiate(original, null, false, position, rotation);
        }
        public static Object Instantiate(Object original, Transform parent) {
            return Instantiate(original, parent, false);
        }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) {
            return Engine.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }
        public static T Instantiate<T>(T original) where T : Object {
            return (T)Instantiate((Object)original);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return (T)Instantiate((Object)original, parent, false);
        }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        /// <summary>A shallow copy for assets (textures, materials, ...): a fresh instance with the same field values.</summary>
        internal Object CloneAsset() {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = --nextInstanceId;
            copy.destroyed = false;
            copy.objectName = objectName + "(Clone)";
            return copy;
        }

        // Searches over the active objects of the scene.
        public static Object FindObjectOfType(Type type) {
            return FindObjectsOfType(type).FirstOrDefault();
        }
        public static T FindObjectOfType<T>() where T : Object {
            return (T)FindObjectOfType(typeof(T));
        }
        public static Object[] FindObjectsOfType(Type type) {
            var found = new List<Object>();
            foreach (GameObject go in Engine.LiveSceneObjects()) {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            return found.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }
    }
}
