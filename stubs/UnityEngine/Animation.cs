// Stand-in for the Unity engine (UnityEngine): Animator (Mecanim) and the legacy Animation, with their states and clips.
// No curves are evaluated: a component remembers what was played and when, and answers from game time.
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
        }

        readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        // Every name hashed or used, so that calls by hash find the name.
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        public float speed { get; set; } = 1f;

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
            Layer l = GetLayer(layerIndex);
            float length = AnimationClip.DefaultLength;
            return new AnimatorStateInfo
            {
                stateName = l.state,
                stateLength = length,
                stateTime = Math.Max(0f, (Time.time - l.startTime) * speed)
            };
        }

        /// <summary>A cross-fade lasts its duration (in seconds) of game time.</summary>
        public bool IsInTransition(int layerIndex)
        {
            return Time.time < GetLayer(layerIndex).transitionEnd;
        }

        public void SetTrigger(string name) { Remember(name); bools[name] = true; }
        public void ResetTrigger(string name) { Remember(name); bools[name] = false; }

        public void SetBool(string name, bool value) { Remember(name); bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

        public void SetFloat(string name, float value) { Remember(name); floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { Remember(name); ints[name] = value; }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }

        void Enter(string stateName, int layer, float normalizedTime, float transitionDuration)
        {
            Remember(stateName);
            int index = layer < 0 ? 0 : layer;
            Layer l = GetLayer(index);
            l.state = stateName;
            float offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * AnimationClip.DefaultLength;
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
                layers[index] = l;
            }
            return l;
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
