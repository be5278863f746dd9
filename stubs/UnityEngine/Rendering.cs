// Stand-in for UnityEngine's rendering and 2D physics types: values only, where a renderer would draw.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode;
        internal Color32[] pixels;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must match the texture size.");
            colors.CopyTo(pixels, 0);
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        /// <summary>
        /// This is empty here because the pixel array is the texture itself, while Unity's Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (x + destX < width && y + destY < height)
                        pixels[(y + destY) * width + x + destX] = from.pixels[(y + (int)source.y) * from.width + x + (int)source.x];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        public void Release() { }
    }

    public static class Graphics
    {
        // Nearest-neighbour copy, scaled to the destination.
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
    }

    public class Shader : Object
    {
        static readonly System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
        public static int PropertyToID(string name) { if (!ids.Contains(name)) ids.Add(name); return ids.IndexOf(name); }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<int, Color> colors = new System.Collections.Generic.Dictionary<int, Color>();
        public Color color { get => GetColor(Shader.PropertyToID("_Color")); set => SetColor(Shader.PropertyToID("_Color"), value); }
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        Material instance;
        public Material material { get => instance ??= new Material(); set => instance = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>();

        // The screen mapped onto the orthographic view around the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            // Only an orthographic camera is modelled, and its rotation is ignored, unlike Unity,
            // which applies the camera's projection and full transform.
            float unit = 2 * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * unit, p.y + (screen.y - Screen.height / 2f) * unit, screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            float unit = 2 * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3((world.x - p.x) / unit + Screen.width / 2f, (world.y - p.y) / unit + Screen.height / 2f, world.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class PolygonCollider2D : Collider2D { }
}
