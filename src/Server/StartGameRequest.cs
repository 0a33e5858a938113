/*
 * Serializable message with no fields; its type alone is the request.
 */
using System;

namespace NezBomber.Server
{
    [Serializable]
    public class StartGameRequest
    {
        public StartGameRequest()
        {

        }
    }
}
