// A stand-in for the Nez framework: what a renderable is handed to draw with.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    public class Graphics
    {
        public Batcher batcher;

        internal Graphics(GraphicsDevice device)
        {
            batcher = new Batcher(device);
        }
    }

    public class Batcher
    {
        internal SpriteBatch spriteBatch;
        Texture2D _pixel;

        internal Batcher(GraphicsDevice device)
        {
            spriteBatch = new SpriteBatch(device);
            _pixel = new Texture2D(device, 1, 1);
            _pixel.SetData(new[] { Color.White });
        }

        /// <summary>
        /// Fills a size by size square with its top left corner at x, y.
        /// </summary>
        public void drawPixel(float x, float y, Color color, int size)
        {
            spriteBatch.Draw(_pixel, new Rectangle((int)x, (int)y, size, size), color);
        }
    }

    /// <summary>
    /// Only passed to render: every scene is seen through the design resolution.
    /// </summary>
    public class Camera
    {
    }

    /// <summary>
    /// Only passed to addRenderer: every scene draws all its renderables.
    /// </summary>
    public class DefaultRenderer
    {
    }
}
