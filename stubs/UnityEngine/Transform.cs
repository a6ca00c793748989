// Stand-in for the Unity engine (UnityEngine): Transform (parent/child hierarchy, local and world values) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition {
            get { return localPos; }
            set { localPos = value; }
        }
        public Quaternion localRotation {
            get { return localRot; }
            set { localRot = value; }
        }
        public Vector3 localScale {
            get { return localScl; }
            set { localScl = value; }
        }
        public Vector3 localEulerAngles {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 position {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }
        /// <summary>
        /// Scales are multiplied component by component and rotations are ignored, so this matches
        /// Unity only when no rotated ancestor has non-uniform scale.
        /// </summary>
        public Vector3 lossyScale {
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point) {
            Vector3 v = localRot * Vector3.Scale(localScl, point) + localPos;
            return parentTransform == null ? v : parentTransform.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 point) {
            Vector3 v = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo) {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Translate(Vector3 translation, Transform relativeTo) {
            position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
        }

        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
        public void Rotate(Vector3 eulerAngles, Space relativeTo) {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

        // Hierarchy.
        public Transform parent {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform p, bool worldPositionStays) {
            if (ReferenceEquals(p, parentTransform)) return;
            if (p != null && p.IsChildOf(this)) {
                Debug.LogError("Cannot set the parent of '" + name + "' to itself or to one of its children");
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool was = owner.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            bool now = owner.activeInHierarchy;
            if (was != now) Engine.HierarchyActiveChanged(owner, now);
        }

        public Transform root {
            get {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public void DetachChildren() {
            foreach (Transform c in children.ToArray()) c.SetParent(null, true);
        }
        public bool IsChildOf(Transform parent) {
            for (Transform t = this; t != null; t = t.parentTransform)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        /// <summary>Finds a child by name or by a path of names ("a/b/c"), inactive ones included; on a placeholder a missing path is made.</summary>
        public Transform Find(string name) {
            // For a missing path Unity returns null; building the path is something only
            // placeholder objects do here.
            return FindExisting(name) ?? (owner.placeholder ? Engine.MakePath(this, name) : null);
        }
        public Transform FindChild(string name) { return Find(name); }

        internal Transform FindExisting(string path) {
            if (path == null) return null;
            Transform t = this;
            foreach (string part in path.Split('/')) {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex() {
            if (parentTransform != null) return parentTransform.children.IndexOf(this);
            return Engine.SceneObjects().Where(g => g.transform.parentTransform == null).ToList().IndexOf(owner);
        }
        public void SetSiblingIndex(int index) {
            // A root transform keeps its place here, while Unity's SetSiblingIndex also reorders
            // root objects in the scene.
            if (parentTransform == null) return;
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>
        /// Iterates a copy, so children added or removed during the loop are not seen; Unity's
        /// enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>Copies the local values (used when a RectTransform replaces a Transform).</summary>
        internal void CopyLocalFrom(Transform other) {
            localPos = other.localPos;
            localRot = other.localRot;
            localScl = other.localScl;
        }
    }

    public class RectTransform : Transform {
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return anchorMinValue; } set { KeepPosition(() => anchorMinValue = value); } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { KeepPosition(() => anchorMaxValue = value); } }
        public Vector2 pivot { get { return pivotValue; } set { pivotValue = value; } }
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { sizeDeltaValue = value; } }

        /// <summary>The pivot's position relative to the anchor reference point in the parent's rectangle.</summary>
        public Vector2 anchoredPosition {
            get {
                Vector2 r = AnchorReference();
                return new Vector2(localPosition.x - r.x, localPosition.y - r.y);
            }
            set {
                Vector2 r = AnchorReference();
                localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
            }
        }

        public Rect rect {
            get {
                Vector2 size = Size();
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin {
            get { return anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue); }
            set {
                Vector2 delta = value - offsetMin;
                sizeDeltaValue -= delta;
                anchoredPosition += Vector2.Scale(delta, Vector2.one - pivotValue);
            }
        }
        public Vector2 offsetMax {
            get { return anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
            set {
                Vector2 delta = value - offsetMax;
                sizeDeltaValue += delta;
                anchoredPosition += Vector2.Scale(delta, pivotValue);
            }
        }

        Vector2 ParentSize() {
            return parentTransform is RectTransform p ? p.Size() : Vector2.zero;
        }
        Vector2 Size() {
            if (parentTransform == null && owner != null && owner.FindComponent(typeof(Canvas)) != null)
                return new Vector2(Screen.width, Screen.height);
            return sizeDeltaValue + Vector2.Scale(anchorMaxValue - anchorMinValue, ParentSize());
        }
        Vector2 AnchorReference() {
            if (!(parentTransform is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            Vector2 a = new Vector2(Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            return new Vector2(pr.x + a.x * pr.width, pr.y + a.y * pr.height);
        }
        void KeepPosition(Action change) {
            Vector2 ap = anchoredPosition;
            change();
            anchoredPosition = ap;
        }

        internal void CopyRectFrom(RectTransform other) {
            anchorMinValue = other.anchorMinValue;
            anchorMaxValue = other.anchorMaxValue;
            pivotValue = other.pivotValue;
            sizeDeltaValue = other.sizeDeltaValue;
        }
    }

    public class UnityException : Exception {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
