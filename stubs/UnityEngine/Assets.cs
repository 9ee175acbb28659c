// A plain stand-in for the Unity engine: assets, Resources and WWW. Images are decoded and encoded for real
// (StbImageSharp, StbImageWriteSharp); WWW fetches over HTTP with HttpClient, which honours http_proxy.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Material() { }
        /// <summary>
        /// Only the main texture is copied, unlike Unity, where the new material also takes the
        /// source's shader and all its other properties.
        /// </summary>
        public Material(Material source) { mainTexture = source?.mainTexture; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32 = 5 }

    // Pixels run row by row from the bottom, as in Unity.
    public class Texture2D : Texture
    {
        internal Color[] pixels;
        public Texture2D(int width, int height) { Resize(width, height); }
        /// <summary>
        /// The format and mip chain are ignored here, and pixels are always kept as Color values
        /// with no mipmaps, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        internal void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }
        public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);
    }

    public static class ImageConversion
    {
        // Takes the image's size; false, with the texture unchanged, when the bytes are no image.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            tex.Resize(image.Width, image.Height);
            for (int i = 0; i < tex.pixels.Length; i++)
            {
                int k = ((tex.height - 1 - i / tex.width) * tex.width + i % tex.width) * 4;
                tex.pixels[i] = new Color32(image.Data[k], image.Data[k + 1], image.Data[k + 2], image.Data[k + 3]);
            }
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var data = new byte[tex.pixels.Length * 4];
            for (int i = 0; i < tex.pixels.Length; i++)
            {
                Color32 c = tex.pixels[i];
                int k = ((tex.height - 1 - i / tex.width) * tex.width + i % tex.width) * 4;
                data[k] = c.r; data[k + 1] = c.g; data[k + 2] = c.b; data[k + 3] = c.a;
            }
            var png = new MemoryStream();
            new ImageWriter().WritePng(data, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        // A prefab registered in EngineLoop.Prefabs; null when there is none.
        public static Object Load(string path) => EngineLoop.Template(path);
        // A TextAsset is the file Resources/<path>.txt beside the game.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset)) return Load(path) as T;
            // Only .txt files beside the game are found, unlike Unity, which also loads .bytes,
            // .json and other text files built from Resources folders.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;
        }
    }

    public class WWW : IDisposable
    {
        readonly Task fetch;
        byte[] data = new byte[0];

        public WWW(string url)
        {
            fetch = Task.Run(async () =>
            {
                try
                {
                    using var http = new HttpClient();
                    var answer = await http.GetAsync(url);
                    data = await answer.Content.ReadAsByteArrayAsync();
                    if (!answer.IsSuccessStatusCode) error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
            });
        }

        public bool isDone => fetch.IsCompleted;
        // Null when the fetch went well.
        public string error { get; private set; }
        public string text => Encoding.UTF8.GetString(data);
        // The fetch holds nothing once it is done.
        public void Dispose() { }
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(data);
                return tex;
            }
        }
    }
}
