// A stand-in for the Nez framework: Tiled maps, read from orthogonal .tmx files with one embedded
// tileset and CSV layer data, and drawn from the tileset's image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez.Tiled
{
    public class TiledMap
    {
        internal List<TiledTileLayer> layers = new List<TiledTileLayer>();
        internal List<TiledObjectGroup> objectGroups = new List<TiledObjectGroup>();
        internal Texture2D tilesetTexture;
        internal int tilesetColumns;

        /// <summary>
        /// Width and height in tiles, tileWidth and tileHeight in pixels.
        /// </summary>
        public int width;
        public int height;
        public int tileWidth;
        public int tileHeight;

        public T getLayer<T>(string name) where T : class
        {
            return layers.Find(_layer => _layer.name == name) as T;
        }

        public TiledObjectGroup getObjectGroup(string name)
        {
            return objectGroups.Find(_group => _group.name == name);
        }

        public Point worldToTilePosition(Vector2 position, bool clampToTilemapBounds = true)
        {
            Point _tile = new Point((int)Math.Floor(position.X / tileWidth), (int)Math.Floor(position.Y / tileHeight));
            if (clampToTilemapBounds)
                _tile = new Point(MathHelper.Clamp(_tile.X, 0, width - 1), MathHelper.Clamp(_tile.Y, 0, height - 1));
            return _tile;
        }

        internal static TiledMap load(string path)
        {
            XElement _map = XDocument.Load(path).Root;
            XElement _tileset = _map.Element("tileset");
            TiledMap _tiledMap = new TiledMap
            {
                width = (int)_map.Attribute("width"),
                height = (int)_map.Attribute("height"),
                tileWidth = (int)_map.Attribute("tilewidth"),
                tileHeight = (int)_map.Attribute("tileheight"),
                tilesetColumns = (int)_tileset.Attribute("columns"),
                tilesetTexture = Texture2D.FromFile(Core.graphicsDevice, Path.Combine(Path.GetDirectoryName(path), (string)_tileset.Element("image").Attribute("source")))
            };

            int _firstGid = (int)_tileset.Attribute("firstgid");
            foreach (XElement _layer in _map.Elements("layer"))
            {
                int[] _gids = ((string)_layer.Element("data")).Split(',').Select(_gid => int.Parse(_gid.Trim())).ToArray();
                // Gids are used whole: the flip flags that the Tiled format keeps in a gid's top
                // bits are not stripped here, unlike in Nez, and only the first tileset's firstgid
                // is read.
                TiledTile[] _tiles = _gids.Select(_gid => _gid == 0 ? null : new TiledTile(_gid - _firstGid)).ToArray();
                _tiledMap.layers.Add(new TiledTileLayer(_tiledMap, (string)_layer.Attribute("name"), _tiles));
            }

            foreach (XElement _group in _map.Elements("objectgroup"))
            {
                TiledObject[] _objects = _group.Elements("object").Select(_object => new TiledObject((string)_object.Attribute("name"), (int)(float)_object.Attribute("x"), (int)(float)_object.Attribute("y"))).ToArray();
                _tiledMap.objectGroups.Add(new TiledObjectGroup((string)_group.Attribute("name"), _objects));
            }

            return _tiledMap;
        }
    }

    public class TiledTileLayer
    {
        TiledTile[] _tiles;

        internal string name;
        public TiledMap tiledMap;

        internal TiledTileLayer(TiledMap map, string name, TiledTile[] tiles)
        {
            tiledMap = map;
            this.name = name;
            _tiles = tiles;
        }

        /// <summary>
        /// Null where the layer has no tile.
        /// </summary>
        public TiledTile getTile(int x, int y)
        {
            return _tiles[x + y * tiledMap.width];
        }
    }

    public class TiledTile
    {
        /// <summary>
        /// The tile's place in the tileset.
        /// </summary>
        internal int id;

        internal TiledTile(int id)
        {
            this.id = id;
        }
    }

    public class TiledObjectGroup
    {
        internal string name;
        public TiledObject[] objects;

        internal TiledObjectGroup(string name, TiledObject[] objects)
        {
            this.name = name;
            this.objects = objects;
        }

        public TiledObject objectWithName(string name)
        {
            return Array.Find(objects, _object => _object.name == name);
        }
    }

    public class TiledObject
    {
        public string name;
        public int x;
        public int y;

        public Vector2 position => new Vector2(x, y);

        internal TiledObject(string name, int x, int y)
        {
            this.name = name;
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Draws the map's tile layers, in order, from the tileset's image.
    /// </summary>
    public class TiledMapComponent : RenderableComponent
    {
        TiledMap _tiledMap;

        public TiledMapComponent(TiledMap tiledMap, string collisionLayerName)
        {
            // The collision layer name is ignored, so no colliders are made; the Nez
            // TiledMapComponent builds colliders from that layer's tiles.
            _tiledMap = tiledMap;
        }

        public override void render(Graphics graphics, Camera camera)
        {
            // Every layer is drawn, unscaled and whatever the camera; the Nez component draws only
            // visible layers, within the camera's bounds.
            foreach (TiledTileLayer _layer in _tiledMap.layers)
                for (int y = 0; y < _tiledMap.height; y++)
                    for (int x = 0; x < _tiledMap.width; x++)
                    {
                        TiledTile _tile = _layer.getTile(x, y);
                        if (_tile == null)
                            continue;

                        Rectangle _source = new Rectangle(_tile.id % _tiledMap.tilesetColumns * _tiledMap.tileWidth, _tile.id / _tiledMap.tilesetColumns * _tiledMap.tileHeight, _tiledMap.tileWidth, _tiledMap.tileHeight);
                        graphics.batcher.spriteBatch.Draw(_tiledMap.tilesetTexture, entity.position + new Vector2(x * _tiledMap.tileWidth, y * _tiledMap.tileHeight), _source, Color.White);
                    }
        }
    }
}
