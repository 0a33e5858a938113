// A stand-in for the Nez framework: a part of a texture.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez.Textures
{
    public class Subtexture
    {
        internal Texture2D texture2D;
        internal Rectangle sourceRect;

        internal Subtexture(Texture2D texture, Rectangle sourceRect)
        {
            texture2D = texture;
            this.sourceRect = sourceRect;
        }

        /// <summary>
        /// Cuts the texture into cells, left to right and then top to bottom.
        /// </summary>
        public static List<Subtexture> subtexturesFromAtlas(Texture2D texture, int cellWidth, int cellHeight)
        {
            List<Subtexture> _cells = new List<Subtexture>();
            for (int y = 0; y + cellHeight <= texture.Height; y += cellHeight)
                for (int x = 0; x + cellWidth <= texture.Width; x += cellWidth)
                    _cells.Add(new Subtexture(texture, new Rectangle(x, y, cellWidth, cellHeight)));
            return _cells;
        }
    }
}
