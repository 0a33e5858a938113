/*
 * Serializable message with no fields; its type alone carries the signal.
 */
using System;

namespace NezBomber.Server
{
    [Serializable]
    public class StartGame
    {
        public StartGame()
        {

        }
    }
}
