/*
 * Runs the game as a Nez Core: the window opens at 1008×1008 while scenes are laid out at 504×504.
 * Initialize reads the server address from config.txt and then starts Level1. Static fields hold
 * state shared across the game: map points, tick lists, players, timing values, the message
 * serializer, connection settings and the queue of network moves that PathfindOpponent drains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using NezBomber.Library;

namespace NezBomber
{
    public class NezBomber : Core
    {
        #region static objects
        Scene.SceneResolutionPolicy policy;

        public static Object obj;
        public static NetworkStream stream;
        public static ClientSetup clientSetup;
        #endregion

        public NezBomber() : base(1008, 1008, false, true, "Nez", "Content")
        {
            policy = Scene.SceneResolutionPolicy.ShowAllPixelPerfect;
            // ShowAllPixelPerfect scales the 504×504 design area by whole numbers only, which
            // gives 2× at the starting window size.
            Scene.setDefaultDesignResolution(504, 504, policy, 0, 0);
            this.Window.AllowUserResizing = true;
        }

        protected override void Initialize()
        {
            base.Initialize();

            using (Stream fileStream = File.OpenRead("config.txt"))
            {
                StreamReader sr = new StreamReader(fileStream);
                string line = sr.ReadLine();
                string[] configParts = line.Split(':');
                NezBomber.serverIP = configParts[0];
                NezBomber.port = Int32.Parse(configParts[1]);
            }
            Core.scene = new Level1();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #region static fields
        public static Random random = new Random();
        public static List<Ticker> bombsTicking = new List<Ticker>();
        public static List<Ticker> burningTiles = new List<Ticker>();
        public static List<Ticker> collectables = new List<Ticker>();
        public static List<Point> walls = new List<Point>();
        public static List<Point> destructableBricks = new List<Point>();
        public static List<Bomb> bombList = new List<Bomb>();
        public static List<Collectable> collectableList = new List<Collectable>();

        /// <summary>
        /// Integer tags 0 to 4 tell bricks, bombs, exploding bombs, collectables and explosions
        /// apart.
        /// </summary>
        public static int tagBrick = 0, tagBomb = 1, tagExplodingBomb = 2, tagCollectable = 3, tagExplosion = 4;
        public static List<Player> players = new List<Player>();

        public static List<LoadActorAnimations> playerAnimations = new List<LoadActorAnimations>();

        public static double collectableTime = 25;
        public static double bombTime = 4;
        public static double burnTime = 2.5;

        /// <summary>
        /// Deserialize resolves incoming types through MessageBinder.
        /// </summary>
        public static BinaryFormatter bfmt = new BinaryFormatter() { Binder = new MessageBinder() };

        public static string serverIP = "127.0.0.1";
        public static int port = 2048;
        public static TcpClient tcpClient = new TcpClient();

        /// <summary>
        /// Queue of move messages; PathfindOpponent takes one from the front on each update.
        /// </summary>
        public static List<PlayerPosition> moves = new List<PlayerPosition>();
        #endregion
    }
}
