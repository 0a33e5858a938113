using Microsoft.Xna.Framework;
using System;

namespace NezBomber.Server
{
    /// <summary>
    /// A bomb dropped on a tile. Point is not serializable, so the tile is kept as two ints.
    /// </summary>
    [Serializable]
    public class NewBomb
    {
        int _x;
        int _y;
        public int x { get => _x; set => _x = value; }
        public int y { get => _y; set => _y = value; }
        public NewBomb(Point _tile)
        {
            x = _tile.X;
            y = _tile.Y;
        }
    }
}
