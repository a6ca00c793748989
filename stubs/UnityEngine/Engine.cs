// Stand-in for the Unity engine (UnityEngine): the engine's inside: object registry, life-cycle messages, coroutines, Invoke, destruction and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine {
    internal static partial class Engine {
        const float Epsilon = 1e-4f;

        // Every live GameObject (scene and prefab assets), in creation order.
        static readonly List<GameObject> objects = new List<GameObject>();
        // Components awoken but not yet started, and those started (they get Update/LateUpdate), in order.
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Component> running = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static int suppressLifecycle;
        static bool inFrame;   // inside Step; code run by the host between frames counts as the end of the last frame

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static bool InScene(GameObject go) { return !go.destroyed && !go.transform.root.gameObject.prefabAsset; }

        /// <summary>The live objects of the scene (prefab assets excluded), in creation order; a snapshot.</summary>
        internal static List<GameObject> SceneObjects() { return LiveSceneObjects().ToList(); }

        /// <summary>The same, read as it goes: only for searches that change nothing.</summary>
        internal static IEnumerable<GameObject> LiveSceneObjects() {
            for (int i = 0; i < objects.Count; i++) {
                GameObject go = objects[i];
                if (!go.destroyed && !go.transform.root.gameObject.prefabAsset) yield return go;
            }
        }

        /// <summary>Drops destroyed entries from the engine's lists (once a frame, so that mass destruction stays cheap).</summary>
        static void Prune() {
            objects.RemoveAll(g => g.destroyed);
            pendingStart.RemoveAll(c => c.destroyed);
            running.RemoveAll(c => c.destroyed);
        }

        // ---- messages by name ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most-derived method of that name (any access); with args -1 the one with fewest parameters (0 or 1).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int args = -1) {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                        && (args < 0 || m.GetParameters().Length == args))
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a life-cycle message (no parameters) if the component has it; an exception is logged and the frame goes on.</summary>
        internal static object Call(Component c, string name) {
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            if (m == null) return null;
            return Invoke(c, m, null);
        }

        static object Invoke(Component c, MethodInfo m, object arg) {
            try {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { ConvertArg(arg, m.GetParameters()[0].ParameterType) });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            } catch (ArgumentException e) {
                Debug.LogException(e);
            }
            return null;
        }

        static object ConvertArg(object arg, Type type) {
            if (arg == null && type.IsValueType) return Activator.CreateInstance(type);
            return arg;
        }

        /// <summary>
        /// This method logs nothing when no component has the method; it only returns false. By
        /// default, Unity's SendMessage logs an error when there is no receiver.
        /// </summary>
        internal static bool SendMessage(GameObject go, string name, object value) {
            bool received = false;
            foreach (Component c in go.components.ToArray()) {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = FindMethod(c.GetType(), name);
                if (m == null) continue;
                received = true;
                Invoke(c, m, value);
            }
            return received;
        }

        // ---- life cycle ----

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle) {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (go.destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform)) ReplaceTransform(go);
                return go.transform;
            }
            foreach (Type required in RequiredComponents(type))
                if (go.FindComponent(required) == null) AddComponent(go, ConcreteFor(required) ?? required, lifecycle);

            var made = new List<GameObject>();
            suppressLifecycle++;
            Component c;
            try {
                c = (Component)Activator.CreateInstance(type, true);
                c.gameObject = go;
                go.components.Add(c);
                if (go.placeholder) Fill(c, c.GetType(), go, made);
            } finally {
                suppressLifecycle--;
            }
            if (lifecycle && suppressLifecycle == 0 && InScene(go) && go.activeInHierarchy) {
                foreach (GameObject child in made) ActivateTree(child);
                Activate(c);
            }
            return c;
        }

        static IEnumerable<Type> RequiredComponents(Type type) {
            foreach (Attribute a in type.GetCustomAttributes(true).OfType<Attribute>()) {
                if (a.GetType().Name != "RequireComponent" && a.GetType().Name != "RequireComponentAttribute") continue;
                foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.FieldType == typeof(Type) && f.GetValue(a) is Type t) yield return t;
                foreach (PropertyInfo p in a.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (p.PropertyType == typeof(Type) && p.GetIndexParameters().Length == 0 && p.GetValue(a) is Type t) yield return t;
            }
        }

        /// <summary>AddComponent&lt;RectTransform&gt;: the plain Transform is replaced, keeping parent, children and values.</summary>
        static void ReplaceTransform(GameObject go) {
            Transform old = go.transform;
            var rt = new RectTransform();
            rt.gameObject = go;
            rt.CopyLocalFrom(old);
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null) {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.children) {
                child.parentTransform = rt;
                rt.children.Add(child);
            }
            old.children.Clear();
            go.components[0] = rt;
            old.destroyed = true;
        }

        /// <summary>Awake (once) and OnEnable (if enabled) of a component whose object is active in the scene.</summary>
        static void Activate(Component c) {
            if (c.destroyed) return;
            if (!c.awoken) {
                c.awoken = true;
                if (c is Behaviour) pendingStart.Add(c);
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.isEnabled && !c.enableCalled && !c.destroyed && c.gameObject.activeInHierarchy) {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        /// <summary>Awake/OnEnable for every component under an object that is active in the scene.</summary>
        internal static void ActivateTree(GameObject go) {
            if (suppressLifecycle > 0 || !InScene(go) || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                ActivateTree(child.gameObject);
        }

        /// <summary>OnDisable for every enabled component under an object that leaves the active scene; its coroutines stop.</summary>
        static void DeactivateTree(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                if (c.enableCalled) {
                    c.enableCalled = false;
                    Call(c, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.active) DeactivateTree(child.gameObject);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive) {
            if (suppressLifecycle > 0 || !InScene(go)) return;
            if (nowActive) ActivateTree(go); else DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b) {
            if (suppressLifecycle > 0 || b.gameObject == null || !b.awoken || !InScene(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (b.isEnabled && !b.enableCalled) {
                b.enableCalled = true;
                Call(b, "OnEnable");
            } else if (!b.isEnabled && b.enableCalled) {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay) {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void ProcessDestroys() {
            for (int guard = 0; guard < 100; guard++) {
                var due = pendingDestroy.Where(p => p.Value <= Time.time + Epsilon).ToList();
                if (due.Count == 0) return;
                pendingDestroy.RemoveAll(p => p.Value <= Time.time + Epsilon);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) Debug.LogError("Destroying the transform component of '" + t.name + "' is not allowed; destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static readonly HashSet<object> dying = new HashSet<object>(ReferenceEqualityComparer.Instance);

        static void DestroyGameObject(GameObject go) {
            if (!dying.Add(go)) return;   // already being destroyed (a Destroy from its own OnDisable/OnDestroy)
            try { DestroyTree(go); }
            finally { dying.Remove(go); }
        }

        static void DestroyTree(GameObject go) {
            bool scene = InScene(go);
            if (scene && go.activeInHierarchy) DeactivateTree(go);
            var all = new List<GameObject>();
            Collect(go, all);
            if (scene)
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.RemoveAll(t => ReferenceEquals(t, go.transform));
            foreach (GameObject g in all) {
                foreach (Component c in g.components) Forget(c);
                g.destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> all) {
            if (go.destroyed) return;
            all.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        static void DestroyComponent(Component c) {
            if (c.destroyed || dying.Contains(c)) return;
            dying.Add(c);
            try { DestroyComponentNow(c); }
            finally { dying.Remove(c); }
        }

        static void DestroyComponentNow(Component c) {
            if (c.gameObject != null && InScene(c.gameObject)) {
                if (c.enableCalled) {
                    c.enableCalled = false;
                    Call(c, "OnDisable");
                }
                if (c.awoken) Call(c, "OnDestroy");
            }
            c.gameObject?.components.RemoveAll(x => ReferenceEquals(x, c));
            Forget(c);
        }

        static void Forget(Component c) {
            c.destroyed = true;
            if (c is MonoBehaviour mb) {
                StopCoroutines(mb, co => true);
                CancelInvoke(mb, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour owner, string methodName, object value) {
            MethodInfo m = FindMethod(owner.GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
            return Invoke(owner, m, value) as IEnumerator;
        }

        /// <summary>Runs the coroutine up to its next yield; a yielded enumerator runs nested, to its end, first.</summary>
        static void Advance(Coroutine co) {
            while (!co.done) {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    co.done = true;
                    break;
                }
                if (co.done) break;
                if (!moved) {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                co.yieldFrame = inFrame ? Time.frameCount : Time.frameCount - 1;
                co.waitFor = null;
                if (y is IEnumerator nested) {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w) {
                    co.wait = Coroutine.Wait.Seconds;
                    co.resumeTime = Time.time + w.seconds;
                } else if (y is WaitForEndOfFrame) {
                    co.wait = Coroutine.Wait.EndOfFrame;
                } else if (y is Coroutine inner) {
                    co.wait = Coroutine.Wait.Routine;
                    co.waitFor = inner;
                } else {
                    // Any other yielded value resumes on the next frame here, WaitForFixedUpdate
                    // included. Unity resumes after the next FixedUpdate, and no FixedUpdate step
                    // runs in this frame loop.
                    co.wait = Coroutine.Wait.Frame;
                }
                return;
            }
        }

        static void RunCoroutines() {
            coroutines.RemoveAll(co => co.done);
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done || co.yieldFrame >= Time.frameCount) continue;
                if (co.wait == Coroutine.Wait.Frame || (co.wait == Coroutine.Wait.Seconds && Time.time + Epsilon >= co.resumeTime))
                    Advance(co);
            }
            // Those waiting on another coroutine go on as soon as it has finished.
            for (int pass = 0, progress = 1; progress > 0 && pass < 100; pass++) {
                progress = 0;
                foreach (Coroutine co in coroutines.ToArray()) {
                    if (co.done || co.wait != Coroutine.Wait.Routine || (co.waitFor != null && !co.waitFor.done)) continue;
                    Advance(co);
                    progress++;
                }
            }
        }

        static void RunEndOfFrame() {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.wait == Coroutine.Wait.EndOfFrame) Advance(co);
        }

        /// <summary>Marks them done; finished coroutines leave the list at the next coroutine pass.</summary>
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match) {
            for (int i = 0; i < coroutines.Count; i++) {
                Coroutine co = coroutines[i];
                if (ReferenceEquals(co.owner, owner) && !co.done && match(co)) co.done = true;
            }
        }

        // ---- Invoke ----

        sealed class InvokeEntry {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
            public bool cancelled;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) {
            foreach (InvokeEntry e in invokes)
                if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method) {
            return invokes.Any(e => !e.cancelled && e.owner == (object)owner && (method == null || e.method == method));
        }

        static void RunInvokes() {
            foreach (InvokeEntry e in invokes.ToArray()) {
                if (e.cancelled || e.owner.destroyed || Time.time + Epsilon < e.due) continue;
                if (e.repeat > 0f) e.due += e.repeat; else e.cancelled = true;
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    e.cancelled = true;
                    continue;
                }
                Invoke(e.owner, m, null);
            }
            invokes.RemoveAll(e => e.cancelled || e.owner.destroyed);
        }

        // ---- input ----

        internal enum InputKind { Press, Move, Release, Key }

        internal sealed class InputEntry {
            public readonly InputKind kind;
            public readonly Vector2 position;
            public readonly GameObject only;
            public KeyCode key;
            public InputEntry(InputKind kind, Vector2 position, GameObject only) {
                this.kind = kind;
                this.position = position;
                this.only = only;
            }
        }

        internal static readonly Queue<InputEntry> inputQueue = new Queue<InputEntry>();
        static GameObject hitOnly;          // while a press that named an object lasts, only it answers hit tests
        static bool releaseApplied;
        static Vector2 pressPosition;

        internal static bool HitAllowed(Component c) {
            if (ReferenceEquals(hitOnly, null)) return true;
            return hitOnly != null && c.transform.IsChildOf(hitOnly.transform);
        }

        static void ApplyInput() {
            Input.BeginFrame();
            if (inputQueue.Count == 0) return;
            InputEntry e = inputQueue.Dequeue();
            switch (e.kind) {
                case InputKind.Press:
                    hitOnly = e.only;
                    pressPosition = e.position;
                    Input.ApplyPress(e.position);
                    break;
                case InputKind.Move:
                    Input.ApplyMove(e.position);
                    break;
                case InputKind.Release:
                    Input.ApplyRelease(e.position);
                    releaseApplied = true;
                    if (hitOnly != null && hitOnly.activeInHierarchy) Click(hitOnly, e.position);
                    break;
                case InputKind.Key:
                    Input.ApplyKey(e.key);
                    break;
            }
        }

        /// <summary>
        /// The click goes straight to the handlers on the pressed object itself, with no raycast at
        /// the release point and no search of its parents. Unity's event system sends a click to
        /// the nearest handler up the hierarchy, and only when press and release land on the same
        /// object.
        /// </summary>
        static void Click(GameObject target, Vector2 position) {
            var data = new PointerEventData { position = position, pressPosition = pressPosition, pointerPress = target };
            foreach (Component c in target.components.ToArray()) {
                if (c.destroyed || !(c is IPointerClickHandler handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                try { handler.OnPointerClick(data); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        // ---- the frame ----

        internal static void Step() {
            inFrame = true;
            try { Frame(); }
            finally { inFrame = false; }
            if (releaseApplied) {
                hitOnly = null;
                releaseApplied = false;
            }
        }

        static void Frame() {
            ApplyInput();

            // Start, before the first Update (components made during Start start in the same frame).
            for (int pass = 0; pass < 10; pass++) {
                var ready = pendingStart.Where(c => !c.destroyed && ((Behaviour)c).isEnabled && c.gameObject.activeInHierarchy).ToList();
                if (ready.Count == 0) break;
                foreach (Component c in ready) {
                    if (c.started || c.destroyed || !((Behaviour)c).isEnabled || !c.gameObject.activeInHierarchy) continue;
                    c.started = true;
                    running.Add(c);
                    if (Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed)
                        StartCoroutine(mb, routine, "Start");
                }
                pendingStart.RemoveAll(c => c.started || c.destroyed);
            }

            // Only Update and LateUpdate are sent each frame. FixedUpdate, OnGUI and the rendering
            // messages that Unity also sends are never called here.
            Tick("Update");
            RunCoroutines();
            RunInvokes();
            Tick("LateUpdate");
            RunEndOfFrame();
            ProcessDestroys();
            Prune();

            if (Application.pendingLevel != null) {
                string level = Application.pendingLevel;
                Application.pendingLevel = null;
                LoadLevel(level);
            }
            Time.Advance();
        }

        static void Tick(string message) {
            foreach (Component c in running.ToArray()) {
                if (c.destroyed || !((Behaviour)c).isEnabled || !c.gameObject.activeInHierarchy) continue;
                Call(c, message);
            }
        }

        static void LoadLevel(string level) {
            foreach (GameObject root in SceneObjects().Where(g => g.transform.parentTransform == null && !g.keepOnLoad))
                DestroyNow(root);
            pendingDestroy.RemoveAll(p => p.Key == null);
            Application.levelName = level;
            Time.levelLoadTime = Time.time;
            try { Host.Scenes[level](); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset() {
            // OnDestroy may make new objects: a few rounds, then whatever is left is dropped unannounced.
            for (int round = 0; round < 3 && objects.Count > 0; round++) {
                foreach (GameObject go in objects.Where(g => g.transform.parentTransform == null).ToList()) DestroyNow(go);
                Prune();
            }
            foreach (GameObject go in objects) {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            objects.Clear();
            pendingStart.Clear();
            running.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            inputQueue.Clear();
            hitOnly = null;
            releaseApplied = false;
            Input.Reset();
            Time.Reset();
            Application.pendingLevel = null;
            Application.levelName = "";
            Host.QuitRequested = false;
            PlayerPrefs.Load();
        }
    }
}
