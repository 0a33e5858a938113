// A stand-in for the Nez framework: content read straight from the files under the content folder.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Nez.Tiled;

namespace Nez
{
    public class NezContentManager
    {
        Dictionary<string, object> _loaded = new Dictionary<string, object>();

        /// <summary>
        /// Reads name.png as a Texture2D, name.wav as a SoundEffect and name.tmx as a TiledMap, each
        /// once.
        /// </summary>
        public T Load<T>(string name)
        {
            if (!_loaded.TryGetValue(name, out object _asset))
            {
                string _path = Path.Combine(Core.contentRoot, name);
                if (typeof(T) == typeof(Texture2D))
                    _asset = Texture2D.FromFile(Core.graphicsDevice, _path + ".png");
                else if (typeof(T) == typeof(SoundEffect))
                    _asset = SoundEffect.FromFile(_path + ".wav");
                else if (typeof(T) == typeof(TiledMap))
                    _asset = TiledMap.load(_path + ".tmx");
                else
                    throw new NotSupportedException("No content of type " + typeof(T).Name);
                _loaded[name] = _asset;
            }
            return (T)_asset;
        }
    }
}
