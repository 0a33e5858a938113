/*
 * Serializable message carrying one client number, set through the constructor or the public
 * property.
 */
using System;

namespace NezBomber.Server
{
    [Serializable]
    public class ClientSetup
    {
        int _clientNumber;
        public int clientNumber { get => _clientNumber; set => _clientNumber = value; }
        public ClientSetup(int _clientNumber)
        {
            clientNumber = _clientNumber;
        }
    }
}
