// Stand-in for the Unity engine (UnityEngine.Sprites): DataUtility, a sprite's texture coordinates. Stand-in sprites have
// no border and no packing padding, so the inner UV equals the outer UV and the padding is zero.
namespace UnityEngine.Sprites
{
    public sealed class DataUtility
    {
        /// <summary>The sprite's rect in its texture as (xMin, yMin, xMax, yMax) in 0..1; the whole texture by default.</summary>
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            Texture2D t = sprite == null ? null : sprite.texture;
            Rect r = sprite == null ? default(Rect) : sprite.rect;
            if (t == null || t.width <= 0 || t.height <= 0 || r.width <= 0 || r.height <= 0) return new Vector4(0, 0, 1, 1);
            return new Vector4(r.x / t.width, r.y / t.height, (r.x + r.width) / t.width, (r.y + r.height) / t.height);
        }

        public static Vector4 GetInnerUV(Sprite sprite) => GetOuterUV(sprite);

        public static Vector4 GetPadding(Sprite sprite) => Vector4.zero;
    }
}
