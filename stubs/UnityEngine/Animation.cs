// Stand-in for the Unity engine (UnityEngine): Animator (Mecanim) and the legacy Animation, with their states and clips.
// No curves are evaluated: a component remembers what was played and when, and answers from game time.
// An Animator with a controller (RuntimeAnimatorController) also follows the controller's state graph.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public class AnimationClip : Object
    {
        public const float DefaultLength = 1f;

        float clipLength = DefaultLength;

        public float length
        {
            get { return clipLength; }
            internal set { clipLength = value; }
        }
    }

    /// <summary>
    /// The state graph of an Animator. Unity's editor makes it as an asset; here the host builds it in
    /// code: states with a clip length on a layer (the first state of a layer is where it starts),
    /// transitions on a trigger, a bool or an int parameter (from a state or from any state), and
    /// transitions taken when a state's clip ends. A transition lasts its duration (the animator is in
    /// transition and still reports the state it leaves); the state entered starts at once. Animation
    /// events of a clip are called (as SendMessage to the Animator's object) when a transition enters its state.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        /// <summary>As the "from" of a transition: from any state of the target's layer.</summary>
        public const string AnyState = "Any State";

        internal enum Condition { Trigger, Bool, Int, ClipEnd }

        internal class State
        {
            public string name;
            public float length;
            public int layer;
        }

        internal class Transition
        {
            public string from;
            public string to;
            public Condition condition;
            public string parameter;
            public bool boolValue;
            public int intValue;
            public float duration;
        }

        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();
        internal readonly List<KeyValuePair<string, string>> events = new List<KeyValuePair<string, string>>();

        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name) { this.name = name; }

        public RuntimeAnimatorController AddState(string state, float length, int layer = 0)
        {
            states.Add(new State { name = state, length = length, layer = layer });
            return this;
        }

        /// <summary>On a trigger.</summary>
        public RuntimeAnimatorController AddTransition(string from, string trigger, string to, float duration = 0f)
        {
            return Add(new Transition { from = from, to = to, condition = Condition.Trigger, parameter = trigger, duration = duration });
        }

        /// <summary>When a bool parameter has that value.</summary>
        public RuntimeAnimatorController AddTransition(string from, string parameter, bool value, string to, float duration = 0f)
        {
            return Add(new Transition { from = from, to = to, condition = Condition.Bool, parameter = parameter, boolValue = value, duration = duration });
        }

        /// <summary>When an int parameter has that value.</summary>
        public RuntimeAnimatorController AddTransition(string from, string parameter, int value, string to, float duration = 0f)
        {
            return Add(new Transition { from = from, to = to, condition = Condition.Int, parameter = parameter, intValue = value, duration = duration });
        }

        /// <summary>When the clip of "from" ends.</summary>
        public RuntimeAnimatorController AddClipEnd(string from, string to, float duration = 0f)
        {
            return Add(new Transition { from = from, to = to, condition = Condition.ClipEnd, duration = duration });
        }

        /// <summary>An animation event of the state's clip: the function is called when a transition enters the state.</summary>
        public RuntimeAnimatorController AddEvent(string state, string function)
        {
            events.Add(new KeyValuePair<string, string>(state, function));
            return this;
        }

        /// <summary>A chain of states on one layer, each going on to the next when its clip ends.</summary>
        public RuntimeAnimatorController AddChain(float length, params string[] chain)
        {
            for (int i = 0; i < chain.Length; i++)
            {
                if (FindState(chain[i], -1) == null)
                    AddState(chain[i], length);
                if (i > 0)
                    AddClipEnd(chain[i - 1], chain[i]);
            }
            return this;
        }

        RuntimeAnimatorController Add(Transition t)
        {
            transitions.Add(t);
            return this;
        }

        /// <summary>A state by its name or "Layer.Name"; on that layer, or on any with -1.</summary>
        internal State FindState(string name, int layer)
        {
            string shortName = Animator.ShortName(name);
            return states.Find(s => (layer < 0 || s.layer == layer) && s.name == shortName);
        }

        internal State DefaultState(int layer)
        {
            return states.Find(s => s.layer == layer);
        }

        internal int LayerCount
        {
            get
            {
                int count = 1;
                foreach (State s in states)
                    count = Math.Max(count, s.layer + 1);
                return count;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float stateLength;
        internal float stateTime;

        public bool IsName(string name)
        {
            return Animator.SameState(stateName, name);
        }

        public int shortNameHash { get { return Animator.Hash(Animator.ShortName(stateName)); } }
        public int fullPathHash { get { return Animator.Hash(stateName); } }
        public int nameHash { get { return fullPathHash; } }
        public float length { get { return stateLength; } }
        public float normalizedTime { get { return stateLength > 0f ? stateTime / stateLength : 1f; } }
    }

    public class Animator : Behaviour
    {
        // A value type, so that a cloned animator gets its own copies.
        struct Layer
        {
            public string state;
            public float startTime;
            public float transitionEnd;
            // With a controller: the state left, reported until the transition ends.
            public string from;
            public float fromStart;
        }

        readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        // Every name hashed or used, so that calls by hash find the name.
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        RuntimeAnimatorController controller;
        bool controllerAsked;
        float enabledAt = float.NaN;
        float lastParameterTime;

        /// <summary>
        /// Set by the host: the controller of an Animator on placeholder content (scene or prefab blanks
        /// carry none), asked once, when the Animator is first used (by then a pooled clone has its parent).
        /// </summary>
        public static Func<Animator, RuntimeAnimatorController> PlaceholderController;

        public float speed { get; set; } = 1f;

        /// <summary>Setting it starts the graph again from each layer's first state.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return Controller; }
            set
            {
                controllerAsked = true;
                controller = value;
                layers.Clear();
                enabledAt = Time.time;
            }
        }

        RuntimeAnimatorController Controller
        {
            get
            {
                if (!controllerAsked && controller == null && gameObject != null && gameObject.placeholder && PlaceholderController != null)
                {
                    controllerAsked = true;
                    controller = PlaceholderController(this);
                }
                return controller;
            }
        }

        // As Unity does, an Animator that is switched on starts its graph again; one with no controller
        // (a clone of an unused prefab, say) asks for one again at its next use.
        void OnEnable()
        {
            enabledAt = Time.time;
            if (controller != null)
                layers.Clear();
            else
                controllerAsked = false;
        }

        // A graph with animation events is brought up to now every frame, so that they are called in time.
        void Update()
        {
            if (controller != null && controller.events.Count > 0)
                AdvanceAll();
        }

        void OnDisable()
        {
            if (controller == null)
                return;
            bools.Clear();
            floats.Clear();
            ints.Clear();
        }

        public static int StringToHash(string name)
        {
            int hash = Hash(name);
            hashNames[hash] = name;
            return hash;
        }

        internal static int Hash(string name)
        {
            // FNV-1a: stable across runs.
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "")
                {
                    h ^= c;
                    h *= 16777619;
                }
                return (int)h;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Enter(stateName, layer, normalizedTime, 0f);
        }

        public void Play(int stateNameHash) { Play(NameOf(stateNameHash), -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(NameOf(stateNameHash), layer, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(NameOf(stateNameHash), layer, normalizedTime); }

        public void CrossFade(string stateName, float transitionDuration) { CrossFade(stateName, transitionDuration, -1, 0f); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { CrossFade(stateName, transitionDuration, layer, 0f); }

        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            Enter(stateName, layer, normalizedTime, transitionDuration);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance(layerIndex);
            Layer l = GetLayer(layerIndex);
            string state = l.state;
            float start = l.startTime;
            if (Controller != null && l.from != null && Time.time < l.transitionEnd)
            {
                state = l.from;
                start = l.fromStart;
            }
            return new AnimatorStateInfo
            {
                stateName = state,
                stateLength = LengthOf(state),
                stateTime = Math.Max(0f, (Time.time - start) * speed)
            };
        }

        /// <summary>A cross-fade, or a controller's transition, lasts its duration (in seconds) of game time.</summary>
        public bool IsInTransition(int layerIndex)
        {
            Advance(layerIndex);
            return Time.time < GetLayer(layerIndex).transitionEnd;
        }

        public void SetTrigger(string name) { SetParameter(name, () => bools[name] = true); }
        public void ResetTrigger(string name) { SetParameter(name, () => bools[name] = false); }

        public void SetBool(string name, bool value) { SetParameter(name, () => bools[name] = value); }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

        public void SetFloat(string name, float value) { Remember(name); floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetParameter(name, () => ints[name] = value); }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }

        /// <summary>With a controller, the graph is brought up to now, then takes what the new value allows.</summary>
        void SetParameter(string name, Action set)
        {
            Remember(name);
            if (Controller == null)
            {
                set();
                return;
            }
            AdvanceAll();
            set();
            lastParameterTime = Time.time;
            AdvanceAll();
        }

        void Enter(string stateName, int layer, float normalizedTime, float transitionDuration)
        {
            Remember(stateName);
            RuntimeAnimatorController c = Controller;
            RuntimeAnimatorController.State known = c == null ? null : c.FindState(stateName, layer);
            int index = layer >= 0 ? layer : known != null ? known.layer : 0;
            if (c != null)
                Advance(index);
            Layer l = GetLayer(index);
            if (c != null)
            {
                l.from = transitionDuration > 0f ? l.state : null;
                l.fromStart = l.startTime;
                if (known != null)
                    stateName = known.name;
            }
            l.state = stateName;
            float offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * LengthOf(stateName);
            l.startTime = Time.time - offset / (speed > 0f ? speed : 1f);
            l.transitionEnd = transitionDuration > 0f ? Time.time + transitionDuration : float.NegativeInfinity;
            layers[index] = l;
        }

        Layer GetLayer(int index)
        {
            Layer l;
            if (!layers.TryGetValue(index, out l))
            {
                l = new Layer { startTime = Time.time, transitionEnd = float.NegativeInfinity };
                RuntimeAnimatorController c = Controller;
                RuntimeAnimatorController.State first = c == null ? null : c.DefaultState(index);
                if (first != null)
                {
                    l.state = first.name;
                    if (!float.IsNaN(enabledAt))
                        l.startTime = Math.Min(enabledAt, Time.time);
                }
                layers[index] = l;
            }
            return l;
        }

        float LengthOf(string state)
        {
            RuntimeAnimatorController c = Controller;
            RuntimeAnimatorController.State s = c == null || state == null ? null : c.FindState(state, -1);
            return s != null ? s.length : AnimationClip.DefaultLength;
        }

        void AdvanceAll()
        {
            int count = Controller.LayerCount;
            for (int i = 0; i < count; i++)
                Advance(i);
        }

        /// <summary>
        /// Takes the controller's transitions that are due up to now: once the transition into the
        /// current state is over, one whose parameter condition holds (a trigger is used up), else the
        /// one at the end of the state's clip.
        /// </summary>
        void Advance(int index)
        {
            RuntimeAnimatorController c = Controller;
            if (c == null)
                return;
            Layer l = GetLayer(index);
            float now = Time.time;
            List<string> entered = null;
            for (int guard = 0; guard < 1000; guard++)
            {
                float settled = Math.Max(l.startTime, l.transitionEnd);
                if (settled > now)
                    break;
                float at;
                RuntimeAnimatorController.Transition t = c.transitions.Find(x => x.condition != RuntimeAnimatorController.Condition.ClipEnd
                    && Leaves(c, x, l.state, index) && Holds(x));
                if (t != null)
                {
                    at = Math.Max(settled, Math.Min(lastParameterTime, now));
                    if (t.condition == RuntimeAnimatorController.Condition.Trigger)
                        bools[t.parameter] = false;
                }
                else
                {
                    t = c.transitions.Find(x => x.condition == RuntimeAnimatorController.Condition.ClipEnd && Leaves(c, x, l.state, index));
                    if (t == null || speed <= 0f)
                        break;
                    at = Math.Max(settled, l.startTime + LengthOf(l.state) / speed);
                    if (at > now)
                        break;
                }
                l.from = t.duration > 0f ? l.state : null;
                l.fromStart = l.startTime;
                l.state = t.to;
                l.startTime = at;
                l.transitionEnd = t.duration > 0f ? at + t.duration : float.NegativeInfinity;
                if (c.events.Count > 0)
                    (entered = entered ?? new List<string>()).Add(t.to);
            }
            layers[index] = l;
            if (entered == null)
                return;
            foreach (string state in entered)
                foreach (KeyValuePair<string, string> e in c.events)
                    if (SameState(state, e.Key) && gameObject != null && !gameObject.destroyed)
                        gameObject.SendMessage(e.Value, SendMessageOptions.DontRequireReceiver);
        }

        static bool Leaves(RuntimeAnimatorController c, RuntimeAnimatorController.Transition t, string state, int index)
        {
            if (t.from == RuntimeAnimatorController.AnyState)
            {
                RuntimeAnimatorController.State to = c.FindState(t.to, index);
                return to != null && !SameState(state, t.to);
            }
            return state != null && SameState(state, t.from) && c.FindState(t.from, index) != null;
        }

        bool Holds(RuntimeAnimatorController.Transition t)
        {
            switch (t.condition)
            {
                case RuntimeAnimatorController.Condition.Trigger:
                    return GetBool(t.parameter);
                case RuntimeAnimatorController.Condition.Bool:
                    return GetBool(t.parameter) == t.boolValue;
                case RuntimeAnimatorController.Condition.Int:
                    return GetInteger(t.parameter) == t.intValue;
            }
            return false;
        }

        void Remember(string name)
        {
            if (name == null)
                return;
            hashNames[Hash(name)] = name;
            string s = ShortName(name);
            if (s != name)
                hashNames[Hash(s)] = name;
        }

        string NameOf(int hash)
        {
            string name;
            return hashNames.TryGetValue(hash, out name) ? name : "#" + hash;
        }

        internal static string ShortName(string name)
        {
            if (name == null)
                return "";
            int dot = name.LastIndexOf('.');
            return dot < 0 ? name : name.Substring(dot + 1);
        }

        /// <summary>"Layer.State" and "State" name the same state.</summary>
        internal static bool SameState(string current, string name)
        {
            if (current == null || name == null)
                return false;
            if (current == name)
                return true;
            if (current.IndexOf('.') < 0 && name.IndexOf('.') < 0)
                return false;
            return (current.IndexOf('.') < 0 || name.IndexOf('.') < 0) && ShortName(current) == ShortName(name);
        }
    }

    public class AnimationState
    {
        internal float startTime;
        internal bool playing;

        internal AnimationState(string name, AnimationClip clip, WrapMode wrapMode)
        {
            this.name = name;
            this.clip = clip;
            this.wrapMode = wrapMode;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        internal bool IsRunning()
        {
            if (!playing)
                return false;
            if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever)
                return true;
            return Time.time - startTime < clip.length;
        }
    }

    public class Animation : Behaviour
    {
        const string DefaultClipName = "Take 001";

        // A list, so that a cloned component gets copies of the states.
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>A state for every name asked for: the placeholder has a blank clip of each.</summary>
        public AnimationState this[string name]
        {
            get { return GetState(name); }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states)
                    if (s.IsRunning())
                        return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = FindState(name);
            return s != null && s.IsRunning();
        }

        /// <summary>Plays the default clip; with none set, a blank one of the default length.</summary>
        public bool Play() { return Play(clip != null ? clip.name : DefaultClipName); }

        public bool Play(string animation)
        {
            Stop();
            AnimationState s = GetState(animation);
            s.playing = true;
            s.startTime = Time.time;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState s in states)
                s.playing = false;
        }


        AnimationState FindState(string name)
        {
            return states.Find(s => s.name == name);
        }

        AnimationState GetState(string name)
        {
            AnimationState s = FindState(name);
            if (s == null)
            {
                AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                s = new AnimationState(name, c, wrapMode);
                states.Add(s);
            }
            return s;
        }
    }
}
