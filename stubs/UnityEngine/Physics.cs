// Stand-in for the Unity engine (UnityEngine): colliders answering hit tests from their world bounds, Rigidbody2D (values only), LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct RaycastHit {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Behaviour {
        public bool isTrigger { get; set; }

        /// <summary>The world box; empty when off, and out of reach when the host's tap is meant for another object.</summary>
        public Bounds bounds {
            get {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                if (!Engine.HitAllowed(this)) return new Bounds(new Vector3(1e9f, 1e9f, 1e9f), Vector3.zero);
                return WorldBounds();
            }
        }
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>
        /// The ray is tested against the axis-aligned world box from WorldBounds, so a rotated
        /// BoxCollider answers over its whole enclosing box, a looser hit area than Unity's
        /// oriented box test.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = default(RaycastHit);
            if (!enabled || !gameObject.activeInHierarchy || !Engine.HitAllowed(this)) return false;
            Bounds b = WorldBounds();
            if (!b.IntersectRay(ray, out float distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = this };
            return true;
        }

        internal static Bounds Enclose(Transform t, Vector3 center, Vector3 size) {
            Vector3 h = size * 0.5f;
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (int i = 0; i < 8; i++) {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                Vector3 w = t.TransformPoint(corner);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() { return Enclose(transform, center, size); }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Bounds bounds {
            get {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                return WorldBounds();
            }
        }
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>Whether the world point lies in the collider (only the host's target answers while a tap names one).</summary>
        public bool OverlapPoint(Vector2 point) {
            if (!enabled || !gameObject.activeInHierarchy || !Engine.HitAllowed(this)) return false;
            return Contains(point);
        }
        internal virtual bool Contains(Vector2 point) { return false; }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>Unity 4's name for offset.</summary>
        public Vector2 center { get { return offset; } set { offset = value; } }

        internal override Bounds WorldBounds() { return Collider.Enclose(transform, offset, new Vector3(size.x, size.y, 0f)); }
        internal override bool Contains(Vector2 point) {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x - offset.x) <= size.x * 0.5f && Mathf.Abs(local.y - offset.y) <= size.y * 0.5f;
        }
    }

    public class CircleCollider2D : Collider2D {
        public float radius { get; set; } = 0.5f;
        /// <summary>Unity 4's name for offset.</summary>
        public Vector2 center { get { return offset; } set { offset = value; } }

        float WorldRadius {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }
        internal override Bounds WorldBounds() {
            float r = WorldRadius;
            return new Bounds(transform.TransformPoint(offset), new Vector3(r * 2f, r * 2f, 0f));
        }
        internal override bool Contains(Vector2 point) {
            Vector3 c = transform.TransformPoint(offset);
            return (new Vector2(c.x, c.y) - point).sqrMagnitude <= WorldRadius * WorldRadius;
        }
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// <summary>Keeps its values; there is no physics simulation.</summary>
    public class Rigidbody2D : Component {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode) {
            float m = mass > 0f ? mass : 1f;
            // Velocity changes at once, using Time.fixedDeltaTime for Force mode, whereas Unity
            // applies the force at the next physics step. A mass of zero or less is treated as 1
            // here. For example, an impulse of (2, 0) on mass 4 adds (0.5, 0).
            velocity += mode == ForceMode2D.Impulse ? force / m : force / m * Time.fixedDeltaTime;
        }
    }

    public static class Physics2D {
        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPointAll(point).FirstOrDefault(); }
        public static Collider2D[] OverlapPointAll(Vector2 point) {
            var hits = new List<Collider2D>();
            foreach (GameObject go in Engine.LiveSceneObjects())
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                    if (c.OverlapPoint(point)) hits.Add(c);
            return hits.ToArray();
        }
    }

    public struct LayerMask {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>Unity's built-in layers; a project layer gets the next free number (from 8) when first named.</summary>
        public static int NameToLayer(string layerName) {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            while (names.Count < 8) names.Add("");
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
        public static string LayerToName(int layer) {
            return layer >= 0 && layer < names.Count ? names[layer] : "";
        }
    }
}
