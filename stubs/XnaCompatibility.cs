// Stand-in for the parts of the XNA 3.1 API that MonoGame lacks: the Microsoft.Xna.Framework.Net
// namespace (used, but nothing in it is called) and SpriteBatch.Begin(SpriteBlendMode).

namespace Microsoft.Xna.Framework.Net
{
}

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// XNA 3.1's blend modes for SpriteBatch.Begin.
    /// </summary>
    public enum SpriteBlendMode
    {
        AlphaBlend
    }

    public static class SpriteBatchBlendModeExtensions
    {
        /// <summary>
        /// XNA 3.1's AlphaBlend blends straight (not premultiplied) alpha.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        }
    }
}
