/*
 * Holds a sprite texture with its position, rotation, an alive flag and a center point; new
 * objects start at the origin, unrotated and not alive.
 */
#region Using System
#endregion
#region Using XNA Framework
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Lemonade_Ltd._360
{
    internal class GameObject
    {
        public Texture2D sprite;
        public Vector2 position, center;
        public float rotation;
        public bool alive;

        public GameObject(Texture2D loadedTexture)
        {
            rotation = 0f;
            position = Vector2.Zero;
            sprite = loadedTexture;
            // Integer division halves each side, so a 33 by 20 texture gives (16, 10).
            center = new Vector2(sprite.Width / 2, sprite.Height / 2);
        }
    }
}
