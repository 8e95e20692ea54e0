// Stand-in for NezBomber's game server (not the real server): it does what the game's client expects of it, nothing more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Linq;
using NezBomber.Library;

namespace NezBomber.Server
{
    public class GameServer
    {
        private readonly TcpListener _listener;
        private readonly int _maxClients;
        private readonly StartLocations _startLocations;
        private readonly DrawBricks _drawBricks;
        private readonly List<NetworkStream> _players = new List<NetworkStream>();
        private readonly BinaryFormatter _bfmt = new BinaryFormatter() { Binder = new MessageBinder() };
        private int _nextClientNumber = 0;

        /// <summary>
        /// Draws once for the game: a different spawn for each player, and for each object of the map's Destructables group
        /// whether it is a brick and which collectable (0..6, or -1 for none) lies under it.
        /// </summary>
        public GameServer(int _port, int _maxClients, string _mapPath)
        {
            var random = new Random();
            this._maxClients = _maxClients;
            _startLocations = new StartLocations(Enumerable.Range(0, 4).OrderBy(i => random.Next()).Take(_maxClients).ToArray());

            var destructables = XDocument.Load(_mapPath).Descendants("objectgroup").First(g => (string)g.Attribute("name") == "Destructables").Elements("object").Count();
            var bricks = new int[destructables];
            var collectables = new int[destructables];
            for (var i = 0; i < destructables; i++)
            {
                bricks[i] = random.Next(10) < 7 ? 1 : 0;
                collectables[i] = bricks[i] == 1 && random.Next(10) < 4 ? random.Next(7) : -1;
            }
            _drawBricks = new DrawBricks(bricks, collectables);
            _listener = new TcpListener(IPAddress.Loopback, _port);
        }

        public void start()
        {
            _listener.Start();
            new Thread(acceptClients) { IsBackground = true }.Start();
        }

        private void acceptClients()
        {
            while (true)
            {
                var client = _listener.AcceptTcpClient();
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// A connection that sends a Request at once is answered and closed; one that stays quiet is the next player.
        /// </summary>
        private void serve(TcpClient client)
        {
            var stream = client.GetStream();
            if (client.Client.Poll(500000, SelectMode.SelectRead))
            {
                if (stream.DataAvailable && _bfmt.Deserialize(stream) is Request request && request.type == RequestType.ClientSetup)
                {
                    lock (_players)
                        _bfmt.Serialize(stream, new ClientSetup(_nextClientNumber, _maxClients));
                }
                client.Close();
                return;
            }

            int clientNumber;
            lock (_players)
            {
                if (_nextClientNumber == _maxClients)
                {
                    Console.WriteLine("The game is full: connection closed");
                    client.Close();
                    return;
                }
                clientNumber = _nextClientNumber++;
                _bfmt.Serialize(stream, _startLocations);
                _bfmt.Serialize(stream, _drawBricks);
                _bfmt.Serialize(stream, new ClientSetup(clientNumber, _maxClients));
                _players.Add(stream);
                Console.WriteLine("Player " + clientNumber + " joined");
                if (_nextClientNumber == _maxClients)
                {
                    foreach (var player in _players)
                        _bfmt.Serialize(player, new StartGame());
                    Console.WriteLine("Game started");
                }
            }

            try
            {
                while (true)
                {
                    var message = _bfmt.Deserialize(stream);
                    lock (_players)
                    {
                        foreach (var player in _players.Where(p => p != stream))
                            _bfmt.Serialize(player, message);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SerializationException)
            {
                lock (_players)
                    _players.Remove(stream);
                Console.WriteLine("Player " + clientNumber + " left");
            }
        }
    }
}
