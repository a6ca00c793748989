// Stand-in for the Unity engine (UnityEngine): Camera, orthographic, mapping screen pixels to world points.
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main {
            get {
                foreach (GameObject go in Engine.LiveSceneObjects()) {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera cam = go.GetComponents<Camera>().FirstOrDefault(c => c.enabled);
                    if (cam != null) return cam;
                }
                return null;
            }
        }

        float HalfHeight { get { return orthographicSize; } }
        float HalfWidth { get { return orthographicSize * aspect; } }

        /// <summary>
        /// Maps as an orthographic view even when orthographic is false, unlike Unity, which uses a
        /// perspective projection then; the other screen, viewport and ray conversions below share
        /// this mapping.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * HalfWidth, (position.y / Screen.height * 2f - 1f) * HalfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / HalfWidth + 1f) * 0.5f * Screen.width, (local.y / HalfHeight + 1f) * 0.5f * Screen.height, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }
}
