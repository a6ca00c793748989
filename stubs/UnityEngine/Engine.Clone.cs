// Stand-in for the Unity engine (UnityEngine): Instantiate, cloning a hierarchy with its components and serialised fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static partial class Engine {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            suppressLifecycle++;
            try {
                clone = CloneTree(source, null, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyComponent(from, (Component)pair.Value, map);

                Transform st = source.transform, ct = clone.transform;
                // When a parent is given, the position and rotation arguments are not used: the
                // clone keeps its local values, or the source's world ones. Unity's Instantiate
                // with position, rotation and parent instead places the clone at them in world
                // space.
                if (parent != null) {
                    ct.SetParent(parent, false);
                    if (worldPositionStays) {
                        ct.position = st.position;
                        ct.rotation = st.rotation;
                    }
                } else {
                    ct.position = position ?? st.position;
                    ct.rotation = rotation ?? st.rotation;
                }
            } finally {
                suppressLifecycle--;
            }
            ActivateTree(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.active = source.active;
            go.layer = source.layer;
            go.tag = source.tag;
            go.placeholder = source.placeholder;
            go.listed = source.listed;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocalFrom(source.transform);
            if (source.transform is RectTransform sr) ((RectTransform)go.transform).CopyRectFrom(sr);
            if (parent != null) {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            foreach (Component c in source.components) {
                if (c.destroyed || c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                if (!child.destroyed) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Engine components: every instance field; game scripts: the serialised fields.</summary>
        static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map) {
            if (from is Behaviour fb) ((Behaviour)to).isEnabled = fb.isEnabled;
            // Plain objects reached twice within one component stay shared in its clone, and
            // cycles are kept. Unity's serialisation instead writes each reference to a plain
            // class as a separate copy.
            var plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!engine) continue;
                    CopyField(f, from, to, map, plain, true);
                }
                if (!engine)
                    foreach (FieldInfo f in SerialisedFieldsDeclared(t)) CopyField(f, from, to, map, plain, false);
            }
        }

        static IEnumerable<FieldInfo> SerialisedFieldsDeclared(Type t) {
            foreach (FieldInfo f in SerialisedFields(t))
                if (f.DeclaringType == t) yield return f;
        }

        static void CopyField(FieldInfo f, object from, object to, Dictionary<Object, Object> map, Dictionary<object, object> plain, bool all) {
            if (IsDelegateType(f.FieldType)) return;
            f.SetValue(to, CopyValue(f.GetValue(from), map, plain, all));
        }

        static bool IsDelegateType(Type t) {
            if (typeof(Delegate).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsDelegateType(t.GetElementType());
            return t.IsGenericType && t.GetGenericArguments().Length == 1 && typeof(IEnumerable).IsAssignableFrom(t) && IsDelegateType(t.GetGenericArguments()[0]);
        }

        /// <summary>References into the cloned hierarchy go to the clones; arrays and lists are copied; plain serialisable objects deep-copied.</summary>
        static object CopyValue(object value, Dictionary<Object, Object> map, Dictionary<object, object> plain, bool all) {
            // A null plain-class field stays null in the clone, whereas Unity's serialisation
            // gives a serialised field of a [Serializable] class a new instance instead of null.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || value is Delegate) return value;
            if (plain.TryGetValue(value, out object done)) return done;
            if (value is Array array) {
                Array copy = (Array)array.Clone();
                plain[value] = copy;
                if (!t.GetElementType().IsPrimitive)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, plain, all), i);
                return copy;
            }
            if (IsList(t)) {
                var list = (IList)Activator.CreateInstance(t);
                plain[value] = list;
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, plain, all));
                return list;
            }
            if (t.IsValueType) return value;
            if (IsSystemType(t)) {
                // An engine component's own collections: a copy, so the clone does not share them.
                ConstructorInfo copyCtor = null;
                foreach (ConstructorInfo c in t.GetConstructors()) {
                    ParameterInfo[] ps = c.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType != typeof(int) && ps[0].ParameterType.IsAssignableFrom(t)) { copyCtor = c; break; }
                }
                return copyCtor != null ? copyCtor.Invoke(new[] { value }) : value;
            }
            object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            plain[value] = clone;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType) {
                bool everything = all || IsEngineType(bt);
                IEnumerable<FieldInfo> fields = everything
                    ? bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    : SerialisedFieldsDeclared(bt);
                foreach (FieldInfo f in fields) CopyField(f, value, clone, map, plain, everything);
            }
            return clone;
        }
    }
}
