// A stand-in for the Nez framework: breadth-first search over the tiles of a map.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez.Tiled;

namespace Nez.AI.Pathfinding
{
    public class UnweightedGridGraph
    {
        static Point[] _directions = { new Point(1, 0), new Point(0, 1), new Point(-1, 0), new Point(0, -1) };

        TiledMap _map;
        TiledTileLayer _walls;
        List<Point> _bricks;
        List<Point> _bombs;

        /// <summary>
        /// A tile is blocked where the walls layer has a tile or either list holds it.
        /// </summary>
        public UnweightedGridGraph(TiledMap map, TiledTileLayer walls, List<Point> bricks, List<Point> bombs)
        {
            _map = map;
            _walls = walls;
            _bricks = bricks;
            _bombs = bombs;
        }

        /// <summary>
        /// The path from start to goal, both included, or null where the goal can't be reached. The
        /// start is never refused, as the player stands on the bomb it has just dropped.
        /// </summary>
        public List<Point> search(Point start, Point goal)
        {
            Dictionary<Point, Point> _cameFrom = new Dictionary<Point, Point> { [start] = start };
            Queue<Point> _frontier = new Queue<Point>();
            _frontier.Enqueue(start);

            while (_frontier.Count > 0)
            {
                Point _current = _frontier.Dequeue();
                if (_current == goal)
                {
                    List<Point> _path = new List<Point> { goal };
                    while (_path[0] != start)
                        _path.Insert(0, _cameFrom[_path[0]]);
                    return _path;
                }

                foreach (Point _direction in _directions)
                {
                    Point _next = _current + _direction;
                    if (isWalkable(_next) && !_cameFrom.ContainsKey(_next))
                    {
                        _cameFrom[_next] = _current;
                        _frontier.Enqueue(_next);
                    }
                }
            }

            return null;
        }

        bool isWalkable(Point tile)
        {
            return tile.X >= 0 && tile.Y >= 0 && tile.X < _map.width && tile.Y < _map.height
                && _walls.getTile(tile.X, tile.Y) == null && !_bricks.Contains(tile) && !_bombs.Contains(tile);
        }
    }
}
