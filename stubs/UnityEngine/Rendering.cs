// Stands in for the Unity engine: textures, sprites, renderers, text meshes, audio and GUI boxes that hold their state and draw nothing.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture()
        {
        }

        public virtual int width { get { return 0; } }

        public virtual int height { get { return 0; } }
    }

    public class Texture2D : Texture
    {
        int w;
        int h;
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
        }

        public override int width { get { return w; } }

        public override int height { get { return h; } }

        public Color GetPixel(int x, int y)
        {
            return pixels == null || w <= 0 || h <= 0 ? new Color(0f, 0f, 0f, 0f) : pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h)
            {
                return;
            }
            pixels = pixels ?? new Color[w * h];
            pixels[y * w + x] = color;
        }

        public void Apply()
        {
        }

        // Packs the textures in rows into this texture, which takes the size needed (at most 2048 a side, scaling
        // down beyond that), and returns each texture's place as fractions of the atlas. The pixels are not copied.
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            const int maxSize = 2048;
            long area = 0;
            int widest = 1;
            foreach (var t in textures)
            {
                int tw = t == null ? 0 : t.width, th = t == null ? 0 : t.height;
                area += (long)(tw + padding) * (th + padding);
                widest = Math.Max(widest, tw + padding);
            }
            int atlasWidth = PowerOfTwo(Math.Min(maxSize, Math.Max(widest, (int)Math.Ceiling(Math.Sqrt(area)))));
            var places = new Rect[textures.Length];
            int x = 0, y = 0, rowHeight = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                int tw = textures[i] == null ? 0 : textures[i].width, th = textures[i] == null ? 0 : textures[i].height;
                if (x > 0 && x + tw > atlasWidth)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                places[i] = new Rect(x, y, tw, th);
                x += tw + padding;
                rowHeight = Math.Max(rowHeight, th);
            }
            int atlasHeight = PowerOfTwo(y + rowHeight);
            float scale = Math.Min(1f, Math.Min((float)maxSize / atlasWidth, (float)maxSize / atlasHeight));
            w = Math.Min(atlasWidth, maxSize);
            h = Math.Min(atlasHeight, maxSize);
            pixels = null;
            for (int i = 0; i < places.Length; i++)
            {
                var p = places[i];
                places[i] = new Rect(p.x * scale / w, p.y * scale / h, p.width * scale / w, p.height * scale / h);
            }
            return places;
        }

        static int PowerOfTwo(int n)
        {
            int p = 1;
            while (p < n)
            {
                p <<= 1;
            }
            return p;
        }
    }

    // A blank sprite that keeps the size of its rect at 100 pixels a unit.
    public class Sprite : Object
    {
        internal Texture2D texture;
        internal Rect rect;
        internal Vector2 pivot;

        internal Sprite()
        {
        }

        public Bounds bounds
        {
            get
            {
                float sw = rect.width / 100f, sh = rect.height / 100f;
                return new Bounds(new Vector3((0.5f - pivot.x) * sw, (0.5f - pivot.y) * sh, 0f), new Vector3(sw, sh, 0.2f));
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }
    }

    // Plays nothing; keeps the state a player would have: playing, paused, the play time and the volume.
    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float startedAt;
        float playedBefore;

        public float volume { get; set; } = 1f;

        public float time
        {
            // Playback never ends here: isPlaying stays true and time keeps growing until Pause or
            // Stop, as no clip length is kept, whereas Unity stops a non-looping clip at its end.
            get { return playedBefore + (playing ? Math.Max(0f, Time.time - startedAt) : 0f); }
        }

        public bool isPlaying { get { return playing; } }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayDelayed(float delay)
        {
            playing = true;
            paused = false;
            playedBefore = 0f;
            startedAt = Time.time + delay;
        }

        public void Pause()
        {
            if (playing)
            {
                playedBefore = time;
                playing = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                playing = true;
                startedAt = Time.time;
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            playedBefore = 0f;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; }

        public int sortingOrder { get; set; }

        public int sortingLayerID { get; set; }

        // The local bounds (a sprite's; a point otherwise) placed by the transform: scaled, rotated and moved.
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds();
                var scale = transform.lossyScale;
                var rotation = transform.rotation;
                var c = local.center;
                var center = transform.position + rotation * new Vector3(c.x * scale.x, c.y * scale.y, c.z * scale.z);
                var e = local.extents;
                var ax = rotation * new Vector3(e.x * scale.x, 0f, 0f);
                var ay = rotation * new Vector3(0f, e.y * scale.y, 0f);
                var az = rotation * new Vector3(0f, 0f, e.z * scale.z);
                var extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(center, new Vector3(extents.x * 2f, extents.y * 2f, extents.z * 2f));
            }
        }

        internal virtual Bounds LocalBounds()
        {
            // Any renderer but a SpriteRenderer with a sprite, a MeshRenderer included, has the
            // bounds of a single point here, where Unity takes a MeshRenderer's bounds from its
            // mesh.
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }

        internal override Bounds LocalBounds()
        {
            return sprite == null ? base.LocalBounds() : sprite.bounds;
        }

        internal override bool ShowSprite { get { return enabled && sprite != null; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        // Hidden while its MeshRenderer is off.
        internal override string ShowText
        {
            get
            {
                var r = gameObject == null ? null : gameObject.GetComponent<MeshRenderer>();
                return r != null && !r.enabled ? null : text;
            }
        }
    }

    public class GUIStyleState
    {
        internal Texture2D texture;

        internal GUIStyleState()
        {
        }

        public Texture2D background { set { texture = value; } }
    }

    public class GUIStyle
    {
        readonly GUIStyleState normalState = new GUIStyleState();

        public GUIStyleState normal { get { return normalState; } }
    }

    public class GUIContent
    {
        public static GUIContent none = new GUIContent();

        internal GUIContent()
        {
        }
    }

    public static class GUI
    {
        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
        }
    }
}
