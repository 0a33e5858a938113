/*
 * Serializable message with no fields, so only its type carries meaning.
 */
using System;

namespace NezBomber.Server
{
    [Serializable]
    public class NoUpdate
    {
        public NoUpdate()
        {

        }
    }
}
