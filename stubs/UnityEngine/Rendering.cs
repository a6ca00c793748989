// Stand-in for the Unity engine (UnityEngine): renderers (Renderer, SpriteRenderer), TextMesh, ParticleSystem, Canvas, CanvasGroup.
// Nothing is drawn: these components keep the values that code sets and reads back.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material sharedMat;
        Material instanceMat;
        int instanceFor;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>Unity's rule: visible when enabled and active (there is no camera culling here).</summary>
        public bool isVisible
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get
            {
                if (sharedMat == null)
                    sharedMat = (Material)BlankAssets.CreateBlankAsset(typeof(Material), "Sprites-Default");
                return sharedMat;
            }
            set
            {
                sharedMat = value;
                instanceMat = null;
            }
        }

        /// <summary>The renderer's own copy of its shared material, made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                // A clone of this renderer copies the fields, but makes its own copy on first use.
                if (instanceMat == null || instanceFor != GetInstanceID())
                {
                    Material shared = sharedMaterial;
                    if (shared == null)
                        return null;
                    instanceMat = new Material(shared);
                    instanceMat.name = shared.name + " (Instance)";
                    instanceFor = GetInstanceID();
                    sharedMat = instanceMat;
                }
                return instanceMat;
            }
            set
            {
                sharedMat = value;
                instanceMat = value;
                instanceFor = GetInstanceID();
            }
        }

        /// <summary>
        /// Only one material is kept: the getter returns at most one and the setter keeps only the
        /// first element, unlike Unity, where a renderer holds the whole array.
        /// </summary>
        public Material[] materials
        {
            get { return material == null ? new Material[0] : new[] { material }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        /// <summary>World-space box: the renderer's local bounds through its transform.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Transform t = transform;
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(t.TransformPoint(c + corner));
                }
                return world;
            }
        }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        internal override Bounds LocalBounds()
        {
            return m_Sprite != null ? m_Sprite.bounds : base.LocalBounds();
        }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField]
        string m_Text = "";

        [SerializeField]
        Font m_Font;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        float startTime;

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;

        /// <summary>A looping system plays until stopped; a one-shot one for its duration.</summary>
        public bool isPlaying
        {
            // A one-shot system counts as stopped as soon as its duration has passed; Unity keeps
            // it playing until its last particle has died.
            get { return playing && (loop || Time.time - startTime < duration); }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.playing = true;
                p.startTime = Time.time;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
                p.playing = false;
        }

        public void Clear() { Clear(true); }

        /// <summary>
        /// Empty because nothing is ever emitted here, whereas Unity's Clear removes the system's
        /// live particles.
        /// </summary>
        public void Clear(bool withChildren)
        {
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    /// <summary>
    /// None of Unity's Canvas settings exist; here the component only marks a root object whose
    /// RectTransform takes the screen size.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
