using System;
using System.Collections.Generic;

namespace NezBomber.Server
{
    /// <summary>
    /// One spawn for each player of the game, named as in the map's Spawn layer.
    /// </summary>
    [Serializable]
    public class StartLocations
    {
        List<string> _spawns = new List<string>();
        public List<string> spawns { get => _spawns; set => _spawns = value; }
        public StartLocations(int _numberOfPlayers)
        {
            for (int i = 0; i < _numberOfPlayers; i++)
                spawns.Add("playerSpawn" + (i + 1));
        }
    }
}
