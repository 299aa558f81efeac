// Stand-in for the engine's Texture, Texture2D and Sprite: sizes and a real pixel array, no GPU upload.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;

        public virtual int width => widthValue;
        public virtual int height => heightValue;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        // A blank placeholder (what Resources gives for missing art).
        private Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height)
        {
            widthValue = Math.Max(1, width);
            heightValue = Math.Max(1, height);
            pixels = new Color[widthValue * heightValue];
        }

        // One level: the stand-in keeps no mipmaps.
        public int mipmapCount => 1;

        public Color[] GetPixels(int miplevel) => (Color[])pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * widthValue + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors) => SetPixels(colors, 0);

        public void SetPixels(Color[] colors, int miplevel)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Texture2D.SetPixels: array is too small for the block");
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * widthValue + x, blockWidth);
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > widthValue || y + h > heightValue)
                throw new ArgumentException("Texture2D: block (" + x + ", " + y + ", " + w + ", " + h + ") is outside the texture");
        }

        // Nothing to upload in the stand-in.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // Not a PNG file: the raw RGBA32 bytes of the pixel array, row by row from the bottom.
        public byte[] EncodeToPNG()
        {
            var bytes = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color32 c = pixels[i];
                bytes[i * 4] = c.r;
                bytes[i * 4 + 1] = c.g;
                bytes[i * 4 + 2] = c.b;
                bytes[i * 4 + 3] = c.a;
            }
            return bytes;
        }
    }

    public class Sprite : Object
    {
        private Texture2D textureValue;
        private Rect rectValue;
        private Vector2 pivotValue;
        private float pixelsPerUnitValue = 100f;

        // A blank placeholder: a 1x1 texture, pivot at the centre.
        private Sprite() : this(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 100f) { }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            textureValue = texture;
            rectValue = rect;
            pivotValue = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            pixelsPerUnitValue = pixelsPerUnit;
        }

        // pivot is given relative to the rect (0..1), as the engine takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite(texture, rect, pivot, pixelsPerUnit);

        public Texture2D texture => textureValue;
        public Rect rect => rectValue;
        public Rect textureRect => rectValue;
        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot => pivotValue;

        // Local bounds in world units, around the pivot.
        public Bounds bounds => new Bounds(
            new Vector3((rectValue.width / 2f - pivotValue.x) / pixelsPerUnitValue, (rectValue.height / 2f - pivotValue.y) / pixelsPerUnitValue, 0f),
            new Vector3(rectValue.width / pixelsPerUnitValue, rectValue.height / pixelsPerUnitValue, 0.2f));
    }
}
