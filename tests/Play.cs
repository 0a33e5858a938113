using Microsoft.Xna.Framework;
using Nez;
using NezBomber.Server;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static NezBomber.NezBomber;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NezBomber.Tests
{
    /// <summary>
    /// Runs the one game of the test run in this process, on the one thread that its window and GL
    /// context belong to, against the server stand-in, and clicks in its window with xdotool as a
    /// user does. The window is twice the design resolution, so a tile is 48 pixels on screen.
    /// </summary>
    public static class Play
    {
        static BlockingCollection<Action> _work = new BlockingCollection<Action>();
        static NezBomber _game;
        static string _window;
        static GameServer _server;

        /// <summary>
        /// The scene that the program starts at.
        /// </summary>
        public static Scene firstScene;

        /// <summary>
        /// Each frame, once the scene is updated, waits for one action and runs it on the game's
        /// thread, so the game stands still while a test reads its state.
        /// </summary>
        class Driver : GameComponent
        {
            public Driver(Game _game) : base(_game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                _work.Take()();
            }
        }

        /// <summary>
        /// The program's start: the game's window with its first scene, run by its own loop.
        /// </summary>
        public static NezBomber game()
        {
            if (_game == null)
            {
                new Thread(() =>
                {
                    _game = new NezBomber();
                    _game.Components.Add(new Driver(_game));
                    // One update a loop, so the window's events are read between any two frames.
                    _game.MaxElapsedTime = _game.TargetElapsedTime;
                    _game.Run();
                }) { IsBackground = true }.Start();
                frames(1);
                firstScene = Core.scene;
                _window = xdotool("search --sync --name ^Nez$").Split('\n')[0];
            }
            return _game;
        }

        public static Task run(Action _action)
        {
            TaskCompletionSource _done = new TaskCompletionSource();
            _work.Add(() =>
            {
                try { _action(); _done.SetResult(); }
                catch (Exception _error) { _done.SetException(_error); }
            });
            return _done.Task;
        }

        public static void frames(int _count)
        {
            for (int i = 1; i < _count; i++)
                run(() => { });
            run(() => { }).Wait();
        }

        public static void seconds(double _seconds)
        {
            frames((int)Math.Ceiling(_seconds * 60));
        }

        public static Vector2 centre(int x, int y)
        {
            return new Vector2(x * 24 + 12, y * 24 + 12);
        }

        /// <summary>
        /// Presses and releases a mouse button (1 left, 3 right) at a point of the design resolution.
        /// </summary>
        public static void click(Vector2 _point, int _button)
        {
            xdotool($"mousemove --window {_window} {(int)(_point.X * 2)} {(int)(_point.Y * 2)}");
            frames(2);
            xdotool($"mousedown {_button}");
            frames(2);
            xdotool($"mouseup {_button}");
            frames(1);
        }

        static string xdotool(string _arguments)
        {
            Process _process = Process.Start(new ProcessStartInfo("xdotool", _arguments) { RedirectStandardOutput = true });
            string _output = _process.StandardOutput.ReadToEnd();
            _process.WaitForExit();
            return _output.Trim();
        }

        /// <summary>
        /// What DrawBricks flags on each Destructables object, where a test needs it known.
        /// </summary>
        public const int noBricks = 0;
        public const int allBricks = 1;

        /// <summary>
        /// A new server for a game of _players, started fresh, with the game's state as the
        /// program starts it.
        /// </summary>
        public static void server(int _players, int _bricks = -1)
        {
            game();
            _server?.stop();
            DrawBricks.random = _bricks < 0 ? new Random() : new Rolls(_bricks);
            NezBomber.random = new Random();
            _server = new GameServer(_players);
            _server.start();

            foreach (var _list in new[] { bombsTicking, burningTiles, collectables })
                _list.Clear();
            foreach (var _list in new[] { walls, destructableBricks, bombPoints })
                _list.Clear();
            localPlayerBombs = 1;
            maxLocalPlayerBombs = 5;
            firePower = 2;
            moveSpeed = 20;
            isLocalPlayerDead = false;
            bombTime = 4;
            burnTime = 2.5;
            collectableTime = 25;
        }

        /// <summary>
        /// Opens Level1 in the game, which joins the server as the next client.
        /// </summary>
        public static Task openLevel()
        {
            run(() => Core.scene = new Level1());
            return run(() => { });
        }

        /// <summary>
        /// Joins the server as another player's game does, and returns what it was sent.
        /// </summary>
        public static (StartLocations, DrawBricks, ClientSetup) join()
        {
            using (TcpClient _client = new TcpClient("127.0.0.1", 2048))
            {
                BinaryFormatter bfmt = new BinaryFormatter();
                NetworkStream stream = _client.GetStream();
                bfmt.Serialize(stream, new InitializeClientRequest());
                return ((StartLocations)bfmt.Deserialize(stream), (DrawBricks)bfmt.Deserialize(stream), (ClientSetup)bfmt.Deserialize(stream));
            }
        }

        /// <summary>
        /// Sends a message on a connection of its own and returns the answer, where one is awaited.
        /// </summary>
        public static object send(object _message, bool _answered)
        {
            using (TcpClient _client = new TcpClient("127.0.0.1", 2048))
            {
                BinaryFormatter bfmt = new BinaryFormatter();
                bfmt.Serialize(_client.GetStream(), _message);
                return _answered ? bfmt.Deserialize(_client.GetStream()) : null;
            }
        }

        static Point tileOf(Vector2 _position)
        {
            return new Point((int)(_position.X / 24), (int)(_position.Y / 24));
        }

        public static Point playerTile()
        {
            return tileOf(localPlayer_Animation.transform.position);
        }

        /// <summary>
        /// The tiles that the tickers stand on, each once, in order.
        /// </summary>
        public static Point[] tiles(System.Collections.Generic.IEnumerable<Ticker> _tickers)
        {
            return _tickers.Select(_ticker => tileOf(_ticker.position)).Distinct().OrderBy(_tile => _tile.Y).ThenBy(_tile => _tile.X).ToArray();
        }

        public static Point[] points(params int[] _coordinates)
        {
            return Enumerable.Range(0, _coordinates.Length / 2).Select(i => new Point(_coordinates[2 * i], _coordinates[2 * i + 1])).OrderBy(_tile => _tile.Y).ThenBy(_tile => _tile.X).ToArray();
        }
    }

    /// <summary>
    /// A Random that answers its values in turn, so the bricks and the power-ups that drop are
    /// known.
    /// </summary>
    public class Rolls : Random
    {
        int[] _values;
        int _next;

        public Rolls(params int[] _values)
        {
            this._values = _values;
        }

        public override int Next(int _minValue, int _maxValue)
        {
            return _values[_next++ % _values.Length];
        }
    }
}
