// Stand-in for the Unity engine (UnityEngine): asset types (Texture, Texture2D, Sprite, Material, Shader, AudioClip, Font).
// Art is not loaded: an asset is a blank object with a name and default sizes.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int texWidth;
        internal int texHeight;

        public virtual int width { get { return texWidth; } set { texWidth = value; } }
        public virtual int height { get { return texHeight; } set { texHeight = value; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            texWidth = width;
            texHeight = height;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D spriteTexture;
        Rect spriteRect;
        Vector2 spritePivot;
        float spritePixelsPerUnit;

        Sprite()
        {
        }

        /// <summary>pivot is relative to the rect (0..1), as Unity's Sprite.Create takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.spriteTexture = texture;
            s.spriteRect = rect;
            s.spritePivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.spritePixelsPerUnit = pixelsPerUnit;
            if (texture != null)
                s.name = texture.name;
            return s;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public Texture2D texture { get { return spriteTexture; } }
        public Rect rect { get { return spriteRect; } }

        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get { return spritePivot; } }
        public float pixelsPerUnit { get { return spritePixelsPerUnit; } }

        /// <summary>In local units: the rect scaled by pixelsPerUnit, around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = spriteRect.size / spritePixelsPerUnit;
                Vector2 center = (spriteRect.size * 0.5f - spritePivot) / spritePixelsPerUnit;
                return new Bounds(center, new Vector3(size.x, size.y, 0f));
            }
        }
    }

    public class Shader : Object
    {
        Shader()
        {
        }

        /// <summary>No shaders are compiled: any name gives a blank shader of that name.</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
    }

    public sealed class AudioClip : Object
    {
        internal float clipLength = 1f;

        internal AudioClip()
        {
        }

        public float length { get { return clipLength; } }
    }

    public sealed class Font : Object
    {
    }

    internal static class BlankAssets
    {
        public const int TextureSize = 100;

        /// <summary>A blank asset of type t (or a subtype that stands for it) with that name; null when t is not an asset type.</summary>
        internal static Object CreateBlankAsset(Type t, string name)
        {
            Object asset;
            if (t == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(TextureSize, TextureSize) { name = name };
                asset = Sprite.Create(tex, new Rect(0f, 0f, TextureSize, TextureSize), new Vector2(0.5f, 0.5f), 100f);
            }
            else if (t == typeof(Texture) || t == typeof(Texture2D))
                asset = new Texture2D(TextureSize, TextureSize);
            else if (t == typeof(Material))
                asset = new Material(Shader.Find("Sprites/Default"));
            else if (t == typeof(Shader))
                asset = Shader.Find(name);
            else if (t == typeof(AudioClip))
                asset = new AudioClip();
            else if (t == typeof(Font))
                asset = new Font();
            else if (t == typeof(AnimationClip))
                asset = new AnimationClip();
            else
                return null;
            asset.name = name;
            return asset;
        }
    }
}
