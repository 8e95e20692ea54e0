using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nez;
using NezBomber.Library;
using NezBomber.Server;
using Xunit;

namespace NezBomber.Tests
{
    /// <summary>
    /// One game per test run, as its lists are static: the server stand-in for 2 players, the test as player 0 speaking
    /// NezBomber.Library's messages, and the real NezBomber as player 1, driven frame by frame on a thread of its own.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public const int me = 1, opponent = 0;
        public static readonly Point[] directions = { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) };

        public readonly StartLocations startLocations;
        public readonly object talkAnswer;
        public readonly List<object> received = new List<object>();
        private readonly BinaryFormatter _bfmt = new BinaryFormatter();
        private readonly NetworkStream _stream;
        private readonly BlockingCollection<Action> _gameThread = new BlockingCollection<Action>();
        private NezBomber _game;

        public GameFixture()
        {
            new Thread(() => { foreach (var action in _gameThread.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            new GameServer(port, 2, Path.Combine(AppContext.BaseDirectory, "level1.tmx")).start();
            File.WriteAllText("config.txt", "127.0.0.1:" + port);

            var client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            _stream = client.GetStream();
            startLocations = (StartLocations)_bfmt.Deserialize(_stream);
            _bfmt.Deserialize(_stream);
            _bfmt.Deserialize(_stream);

            // Client.Talk replaces NezBomber.stream, so it can only talk before the game joins
            NezBomber.port = port;
            new Client().Talk();
            talkAnswer = NezBomber.obj;

            onGameThread(() =>
            {
                _game = new NezBomber();
                _game.RunOneFrame();
            });
            Assert.IsType<StartGame>(_bfmt.Deserialize(_stream));
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var message = _bfmt.Deserialize(_stream);
                        lock (received)
                            received.Add(message);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        private void onGameThread(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _gameThread.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
        }

        public void send(object message) => _bfmt.Serialize(_stream, message);

        public bool hasReceived<T>(Func<T, bool> match)
        {
            lock (received)
                return received.OfType<T>().Any(match);
        }

        public static void until(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 10)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        public void frame(MouseState mouse = default)
        {
            onGameThread(() =>
            {
                Input.update(mouse);
                Time.deltaTime = 1 / 60f;
                Time.frameCount++;
                Core.scene.update();
            });
        }

        /// <summary>
        /// Runs frames while the condition holds, a minute of game time at most, and one more for the scene's pending entities.
        /// </summary>
        public void runWhile(Func<bool> condition)
        {
            for (var i = 0; i < 3600 && condition(); i++)
                frame();
            frame();
        }

        public void frames(double seconds)
        {
            for (var i = 0; i < seconds * 60; i++)
                frame();
        }

        /// <summary>
        /// Presses and releases a mouse button over a tile; the game's 504 design size is drawn twice as large in its window.
        /// </summary>
        public void click(Point tile, bool right = false)
        {
            var at = centre(tile) * 2;
            var press = new MouseState((int)at.X, (int)at.Y, 0, right ? ButtonState.Released : ButtonState.Pressed, ButtonState.Released, right ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released);
            frame(press);
            frame(new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
        }

        public static Vector2 centre(Point tile) => new Vector2(tile.X * 24 + 12, tile.Y * 24 + 12);
        public static Point tileOf(Vector2 position) => new Point((int)Math.Floor(position.X / 24), (int)Math.Floor(position.Y / 24));
        public static Point tileOf(int player) => tileOf(NezBomber.players[player].anim.transform.position);
        public static bool free(Point tile) => !NezBomber.walls.Contains(tile) && !NezBomber.destructableBricks.Contains(tile);
        public static Point freeNextTo(Point tile) => directions.Select(d => tile + d).First(free);

        public static List<Point> tilesWithTag(int tag) => Core.scene.entities.entitiesWithTag(tag).Select(e => tileOf(e.position)).ToList();

        /// <summary>
        /// Lets every bomb, fire and collectable run out, and brings the local player back to life where it stood.
        /// </summary>
        public void settle()
        {
            var position = NezBomber.players[me].anim.transform.position;
            runWhile(() => NezBomber.bombsTicking.Count + NezBomber.burningTiles.Count + NezBomber.collectables.Count > 0);
            revive(position);
        }

        public void revive(Vector2 position)
        {
            NezBomber.players[me].status = Status.Alive;
            NezBomber.players[me].anim.entity.setScale(Vector2.One).setPosition(position);
        }

        /// <summary>
        /// A free tile next to one of the bricks, with no wall behind that brick, out of the reach of any fire from it to the local player.
        /// </summary>
        public static (Point bomb, Point brick) bombNextTo(IEnumerable<Point> bricks)
        {
            var player = tileOf(me);
            return bricks.SelectMany(brick => directions.Select(d => (bomb: brick + d, brick)))
                .First(pair => free(pair.bomb) && !NezBomber.walls.Contains(pair.brick + pair.brick - pair.bomb) && pair.bomb.X != player.X && pair.bomb.Y != player.Y);
        }

        /// <summary>
        /// Has the opponent bomb a brick that hides a collectable, and waits for the bomb and its fire to be gone.
        /// </summary>
        public Point revealCollectable()
        {
            var (bomb, brick) = bombNextTo(NezBomber.collectableList.Select(c => c.position).Where(NezBomber.destructableBricks.Contains).ToList());
            explode(bomb);
            runWhile(() => NezBomber.burningTiles.Count > 0);
            return brick;
        }

        /// <summary>
        /// The opponent drops a bomb, and the game runs until it has exploded.
        /// </summary>
        public void explode(Point bomb)
        {
            send(new Bomb(bomb, opponent));
            until(() => NezBomber.bombsTicking.Count > 0);
            runWhile(() => NezBomber.bombsTicking.Count > 0);
        }

        public void Dispose()
        {
            onGameThread(() => _game.Dispose());
        }
    }
}
