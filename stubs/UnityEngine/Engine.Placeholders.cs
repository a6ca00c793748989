// Stand-in for the Unity engine (UnityEngine): the blank content of scenes and prefabs (placeholders) and Unity's field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    internal static partial class Engine {
        const int MaxFillDepth = 6;
        static readonly List<Type> filling = new List<Type>();

        internal static GameObject MakePlaceholder(string name, Transform parent, bool prefab, Type[] components) {
            GameObject go;
            suppressLifecycle++;
            try {
                go = new GameObject(name, parent is RectTransform);
                go.placeholder = true;
                go.listed = components != null && components.Any(IsGameScript);
                go.prefabAsset = prefab && parent == null;
                if (parent != null) go.transform.SetParent(parent, false);
                foreach (Type t in components ?? Type.EmptyTypes)
                    if (go.FindComponent(t) == null || typeof(Transform).IsAssignableFrom(t)) AddComponent(go, t, false);
            } finally {
                suppressLifecycle--;
            }
            ActivateTree(go);
            return go;
        }

        static GameObject MakeChild(Transform parent, string name, bool rect) {
            var go = new GameObject(name, rect || parent is RectTransform);
            go.placeholder = true;
            go.transform.parentTransform = parent;
            parent.children.Add(go.transform);
            return go;
        }

        /// <summary>Transform.Find on a placeholder: makes the missing blank children along the path.</summary>
        internal static Transform MakePath(Transform from, string path) {
            Transform t = from;
            foreach (string part in path.Split('/')) {
                if (part.Length == 0) continue;
                Transform next = t.FindExisting(part);
                if (next == null) {
                    if (!t.gameObject.placeholder) return null;
                    GameObject child = MakeChild(t, part, false);
                    ActivateTree(child);
                    next = child.transform;
                }
                t = next;
            }
            return t;
        }

        /// <summary>
        /// GetComponent on a placeholder that lacks the component: a blank one is added (null for interfaces and abstract game types).
        /// An object whose scripts the host named (a scene root or prefab of its tables, and their clones) answers for the
        /// game's other scripts only with what it has, as a made prefab would: "is this popup a tutorial one?" must not
        /// turn every popup into one.
        /// </summary>
        internal static Component AutoAdd(GameObject go, Type type) {
            if (go.listed && IsGameScript(type)) return null;
            Type concrete = ConcreteFor(type);
            return concrete == null ? null : AddComponent(go, concrete, true);
        }

        static readonly Dictionary<string, string> concreteEngineTypes = new Dictionary<string, string> {
            { "UnityEngine.Collider2D", "UnityEngine.BoxCollider2D" },
            { "UnityEngine.Collider", "UnityEngine.BoxCollider" },
            { "UnityEngine.Renderer", "UnityEngine.SpriteRenderer" },
            { "UnityEngine.UI.Graphic", "UnityEngine.UI.Image" },
            { "UnityEngine.UI.MaskableGraphic", "UnityEngine.UI.Image" },
            { "UnityEngine.UI.Selectable", "UnityEngine.UI.Button" },
        };

        /// <summary>The component type a blank of that type is made as, or null.</summary>
        internal static Type ConcreteFor(Type type) {
            if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
            if (concreteEngineTypes.TryGetValue(type.FullName ?? "", out string name))
                return typeof(Component).Assembly.GetType(name);
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            return type;
        }

        /// <summary>A script of the game's own code: neither the engine's nor a plug-in's (both live in this assembly).</summary>
        static bool IsGameScript(Type t) {
            return t.Assembly != typeof(Component).Assembly;
        }

        internal static bool IsEngineType(Type t) {
            return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        static bool IsSystemType(Type t) {
            return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal));
        }

        /// <summary>The fields Unity serialises: public, or [SerializeField]; not static, readonly, const or [NonSerialized]; of a serialisable type.</summary>
        internal static IEnumerable<FieldInfo> SerialisedFields(Type type) {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField" || a.GetType().Name == "SerializeFieldAttribute")) continue;
                    if (!IsSerialisable(f.FieldType, true)) continue;
                    yield return f;
                }
        }

        static bool IsSerialisable(Type t, bool allowCollection) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerialisable(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsSerialisable(t.GetGenericArguments()[0], false);
            if (IsEngineType(t)) return t.IsValueType || IsEngineData(t);
            return IsPlainSerialisable(t);
        }

        /// <summary>A [Serializable] class or struct of the game or a plug-in (not a System one, not abstract, not generic).</summary>
        internal static bool IsPlainSerialisable(Type t) {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !IsSystemType(t)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum;
        }

        /// <summary>An engine data class that Unity serialises (UnityEvent and the like): not an Object, not a delegate, made without arguments.</summary>
        static bool IsEngineData(Type t) {
            return IsEngineType(t) && t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static bool IsList(Type t) {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Unity's rule for blank content, applied to a component added to a placeholder (or to a plain class inside it).</summary>
        static void Fill(object target, Type type, GameObject host, List<GameObject> made) {
            if (filling.Count >= MaxFillDepth || filling.Contains(type)) return;
            filling.Add(type);
            try {
                foreach (FieldInfo f in SerialisedFields(type)) {
                    object value = f.GetValue(target);
                    Type ft = f.FieldType;
                    if (value != null && !(value is Object o && o == null)) continue;
                    if (ft == typeof(string)) {
                        f.SetValue(target, "");
                    } else if (ft.IsArray) {
                        f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    } else if (IsList(ft)) {
                        f.SetValue(target, Activator.CreateInstance(ft));
                    } else if (ft == typeof(GameObject)) {
                        GameObject child = IsPrefabField(f) ? MakePlaceholder(f.Name, null, true, null) : MakeChild(host.transform, f.Name, false);
                        made.Add(child);
                        f.SetValue(target, child);
                    } else if (typeof(Component).IsAssignableFrom(ft)) {
                        Type concrete = typeof(Transform).IsAssignableFrom(ft) ? ft : ConcreteFor(ft);
                        if (concrete == null || filling.Contains(concrete) || filling.Count >= MaxFillDepth) continue;
                        if (IsPrefabField(f)) {
                            // A prefab reference is an asset: a blank prefab, outside the scene.
                            GameObject prefab = MakePlaceholder(f.Name, null, true, concrete == typeof(Transform) ? null : new[] { concrete });
                            f.SetValue(target, typeof(Transform).IsAssignableFrom(ft) ? prefab.transform : prefab.GetComponent(concrete));
                            continue;
                        }
                        GameObject child = MakeChild(host.transform, f.Name, concrete == typeof(RectTransform));
                        made.Add(child);
                        f.SetValue(target, typeof(Transform).IsAssignableFrom(ft) ? child.transform : AddComponent(child, concrete, false));
                    } else if (typeof(Object).IsAssignableFrom(ft)) {
                        Object asset = BlankAsset(ft, f.Name);
                        if (asset != null) f.SetValue(target, asset);
                    } else if (IsEngineData(ft)) {
                        f.SetValue(target, Activator.CreateInstance(ft));
                    } else if (!ft.IsValueType && IsPlainSerialisable(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
                        if (filling.Contains(ft)) continue;
                        object inner = Activator.CreateInstance(ft, true);
                        Fill(inner, ft, host, made);
                        f.SetValue(target, inner);
                    }
                }
            } finally {
                filling.RemoveAt(filling.Count - 1);
            }
        }

        /// <summary>A field that names a prefab ("...Prefab", as Unity projects name them) refers to an asset, not to scene content.</summary>
        static bool IsPrefabField(FieldInfo f) {
            return f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A blank asset (sprite, texture, clip, font, material, ...) of that type, or null if it cannot be made.</summary>
        internal static Object BlankAsset(Type type, string name) {
            if (type == null || !typeof(Object).IsAssignableFrom(type)) return null;
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            Object asset = BlankAssets.CreateBlankAsset(type, name);
            if (asset != null || type.IsAbstract) return asset;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

        /// <summary>GetComponent(string): a component type by its simple or full name, from the loaded assemblies.</summary>
        internal static Type FindType(string name) {
            if (name == null) return null;
            if (typesByName.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
                if (found != null) break;
            }
            if (found != null) typesByName[name] = found;
            return found;
        }
    }
}
