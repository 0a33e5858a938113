/*
 * Holds one Nez TiledMap, readable and replaceable through level1Map; it stays null until set.
 */
using Nez.Tiled;
namespace NezBomber
{
    public class TileMap
    {
        private TiledMap _level1Map;
        public TiledMap level1Map
        {
            get
            {
                return _level1Map;
            }
            set
            {
                _level1Map = value;
            }
        }
    }
}
