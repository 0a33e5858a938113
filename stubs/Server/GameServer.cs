// A stand-in for the game's server, which is not part of this project. It listens on
// 127.0.0.1:2048 and answers the game's own message classes (src/Server) with BinaryFormatter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace NezBomber.Server
{
    public class GameServer
    {
        TcpListener _listener = new TcpListener(IPAddress.Loopback, 2048);
        object _lock = new object();
        int _numberOfPlayers;
        int _joined;

        /// <summary>
        /// One brick layout for the whole game, so every client draws the same bricks.
        /// </summary>
        DrawBricks _bricks = new DrawBricks();

        /// <summary>
        /// Each bomb is kept once for every other player. The messages carry no client number, so
        /// whoever asks first takes it.
        /// </summary>
        Queue<NewBomb> _bombs = new Queue<NewBomb>();

        /// <summary>
        /// Started with the number of players, 1 when none is given.
        /// </summary>
        public static void Main(string[] args)
        {
            GameServer _server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 1);
            _server.start();
            Console.WriteLine("Waiting for {0} players on 127.0.0.1:2048", _server._numberOfPlayers);
            Thread.Sleep(Timeout.Infinite);
        }

        public GameServer(int _numberOfPlayers)
        {
            this._numberOfPlayers = _numberOfPlayers;
        }

        public void start()
        {
            _listener.Start();
            new Thread(accept) { IsBackground = true }.Start();
        }

        public void stop()
        {
            _listener.Stop();
        }

        void accept()
        {
            try
            {
                while (true)
                {
                    TcpClient _client = _listener.AcceptTcpClient();
                    new Thread(() => serve(_client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception _stopped) when (_stopped is SocketException || _stopped is InvalidOperationException)
            {
                // the listener was stopped, maybe before this thread first asked it
            }
        }

        /// <summary>
        /// Reads one connection's messages until the client closes it.
        /// </summary>
        void serve(TcpClient _client)
        {
            BinaryFormatter bfmt = new BinaryFormatter();
            using (_client)
            {
                NetworkStream stream = _client.GetStream();
                try
                {
                    while (true)
                    {
                        object _request = bfmt.Deserialize(stream);
                        lock (_lock)
                            answer(bfmt, stream, _request);
                    }
                }
                catch (Exception _closed) when (_closed is SerializationException || _closed is IOException)
                {
                    // the client closed the connection
                }
            }
        }

        void answer(BinaryFormatter bfmt, NetworkStream stream, object _request)
        {
            if (_request is InitializeClientRequest)
            {
                bfmt.Serialize(stream, new StartLocations(_numberOfPlayers));
                bfmt.Serialize(stream, _bricks);
                bfmt.Serialize(stream, new ClientSetup(_joined));
                _joined++;
            }
            else if (_request is StartGameRequest)
            {
                bfmt.Serialize(stream, _joined >= _numberOfPlayers ? new Update() : new NoUpdate());
            }
            else if (_request is NewBomb)
            {
                for (int i = 1; i < _numberOfPlayers; i++)
                    _bombs.Enqueue((NewBomb)_request);
            }
            else if (_request is CheckForNewBomb)
            {
                bfmt.Serialize(stream, _bombs.Count > 0 ? _bombs.Dequeue() : new NoUpdate());
            }
        }
    }
}
