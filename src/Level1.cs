/*
 * Runs one networked level of a bomb-dropping grid game as a Nez scene. initialize loads assets
 * and the Tiled map, connects to the server, blocks until the game starts, builds every player and
 * brick, and then starts a receive thread. That thread (NetComms) and update share the static
 * lists on NezBomber and take turns through _rxLock. Each frame, update checks the local player
 * against fire and pickups and places bombs on right click, then expires timers through
 * checkTimers. An expired bomb goes to bombExplode, which spreads fire through checkTiles;
 * checkTiles can destroy bricks and spawn pickups through collectionGenerate.
 */
using Nez;
using Nez.Tiled;
using Nez.Sprites;
using Nez.BitmapFonts;
using Nez.Textures;
using NezBomber.Library;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace NezBomber
{
    /// <summary>
    /// Scene for the level. Bombs, fire, bricks and pickups are each an entity paired by exact name
    /// with a ticker in a NezBomber list, so the name links a timer to what it removes.
    /// </summary>
    public class Level1 : Scene
    {
        public static bool listening = true;

        private TiledMap _tileMap;
        private List<TiledObject> _spawnLocations;
        private TiledObject _spawn;
        private TiledTileLayer _tiledLayer;
        private TiledObjectGroup _objectLayer;
        private TiledObjectGroup _destructables;
        private TiledObject _spawnChallenger;
        /// <summary>
        /// These counters start at 1 and go up after each use, giving entities such as "bomb1",
        /// "bomb2" unique names; checkTimers relies on that uniqueness to match a ticker to its
        /// entity.
        /// </summary>
        private int _fireTileNumber = 1;
        private int _bombNumber = 1;
        private int _brickNumber = 1;
        private int _explodeNumber = 1;
        private int _collectableNumber = 1;

        /// <summary>
        /// Set from ClientSetup during initialize. _myNumber indexes both NezBomber.players and
        /// _startLocations.spawns.
        /// </summary>
        private int _numberOfPlayers;
        private int _myNumber;

        /// <summary>
        /// Received from the server. Its bricksToDraw and collectables arrays run in the same order
        /// as the objects of the Destructables group.
        /// </summary>
        private DrawBricks _getBricks = null;
        private Bomb _sendingBomb = null;
        private Thread rxThread;
        /// <summary>
        /// update holds this for the whole frame and NetComms for each message it applies, so
        /// network changes land only between frames.
        /// </summary>
        private object _rxLock = new object();
        /// <summary>
        /// spawns maps a player number to an index 0 to 3 in _spawnLocations.
        /// </summary>
        private StartLocations _startLocations = null;
        /// <summary>
        /// Owner of the bomb that last exploded. If no bombList entry matches the exploding tile,
        /// the value from the previous explosion is kept.
        /// </summary>
        private int _playersBomb = 0;

        private List<TiledObject> _challegersSpawn = new List<TiledObject>();
        /// <summary>
        /// Read by index: 0 is the pickup sound, 1 the explosion and 2 the death sound, in the
        /// order initialize adds them.
        /// </summary>
        private List<SoundEffect> _soundEffects = new List<SoundEffect>();

        private Song _backgroundMusic;

        private Texture2D _bomb_Texture;
        private Texture2D _localPlayer_Down_Texture, _localPlayer_Up_Texture, _localPlayer_Side_Texture;
        private Texture2D _connectedPlayer_Down_Texture, _connectedPlayer_Up_Texture, _connectedPlayer_Side_Texture;
        private Texture2D _destructableBrick;
        private Texture2D _tombstone_Texture;
        private Texture2D _bombExplodeCentre_Texture, _fire_Texture, _fire_TextureX, _fire_TextureY;

        private List<Subtexture> _localPlayer_Down_Subtextures, _localPlayer_Up_Subtextures, _localPlayer_Side_Subtextures;
        private List<Subtexture> _bomb_SubTextures;
        private List<Subtexture> _connectedPlayer_Down_Subtextures, _connectedPlayer_Up_Subtextures, _connectedPlayer_Side_Subtextures;

        /// <summary>
        /// Holds only the most recently created bomb sprite; update and NetComms both overwrite it.
        /// </summary>
        private Sprite<BombState> _bomb_Animation;


        /// <summary>
        /// The order matters: walls must be collected before any explosion, the network handshake
        /// must finish before players exist, and the receive thread starts last so it never sees
        /// half-built state.
        /// </summary>
        public override void initialize()
        {
            addRenderer(new DefaultRenderer());

            _localPlayer_Down_Texture = content.Load<Texture2D>("Graphics/Players/adventurerDown_m1");
            _localPlayer_Up_Texture = content.Load<Texture2D>("Graphics/Players/adventurerUp_m1");
            _localPlayer_Side_Texture = content.Load<Texture2D>("Graphics/Players/adventurerSide_m1");
            _connectedPlayer_Down_Texture = content.Load<Texture2D>("Graphics/Players/adventurerDown_m2");
            _connectedPlayer_Up_Texture = content.Load<Texture2D>("Graphics/Players/adventurerUp_m2");
            _connectedPlayer_Side_Texture = content.Load<Texture2D>("Graphics/Players/adventurerSide_m2");

            _bomb_Texture = content.Load<Texture2D>("Graphics/Objects/bombSprite");
            _destructableBrick = content.Load<Texture2D>("Graphics/Tiles/destructableBrick");
            _bombExplodeCentre_Texture = content.Load<Texture2D>("Graphics/Objects/bombExplodeCentre");
            _tombstone_Texture = content.Load<Texture2D>("Graphics/Objects/playerDead");

            _fire_TextureX = content.Load<Texture2D>("Graphics/Objects/bombExplodeX");
            _fire_TextureY = content.Load<Texture2D>("Graphics/Objects/bombExplodeY");


            // Each sheet is cut into 16x16 frames; frame 0 becomes the initial sprite, and the
            // full lists go to the animation loaders.
            _bomb_SubTextures = Subtexture.subtexturesFromAtlas(_bomb_Texture, 16, 16);
            _localPlayer_Down_Subtextures = Subtexture.subtexturesFromAtlas(_localPlayer_Down_Texture, 16, 16);
            _localPlayer_Up_Subtextures = Subtexture.subtexturesFromAtlas(_localPlayer_Up_Texture, 16, 16);
            _localPlayer_Side_Subtextures = Subtexture.subtexturesFromAtlas(_localPlayer_Side_Texture, 16, 16);
            _connectedPlayer_Down_Subtextures = Subtexture.subtexturesFromAtlas(_connectedPlayer_Down_Texture, 16, 16);
            _connectedPlayer_Up_Subtextures = Subtexture.subtexturesFromAtlas(_connectedPlayer_Up_Texture, 16, 16);
            _connectedPlayer_Side_Subtextures = Subtexture.subtexturesFromAtlas(_connectedPlayer_Side_Texture, 16, 16);

            _tileMap = Core.content.Load<TiledMap>("Maps/level1");
            _objectLayer = _tileMap.getObjectGroup("Spawn");
            _destructables = _tileMap.getObjectGroup("Destructables");

            var mapEntity = createEntity("Level1-Map");
            // Draws the map and names the Walls layer as its collision layer.
            mapEntity.addComponent(new TiledMapComponent(_tileMap, "Walls", true));

            //  Player spawning initialisation
            _spawnLocations = new List<TiledObject>();
            // The order of these four adds fixes indices 0 to 3, which the server's spawns values
            // refer to.
            _spawnLocations.Add(_objectLayer.objectWithName("playerSpawn1"));
            _spawnLocations.Add(_objectLayer.objectWithName("playerSpawn2"));
            _spawnLocations.Add(_objectLayer.objectWithName("playerSpawn3"));
            _spawnLocations.Add(_objectLayer.objectWithName("playerSpawn4"));

            _tiledLayer = _tileMap.getLayer<TiledTileLayer>("Walls");
            // Rows (y) in the outer loop and columns (x) in the inner one. Each non-null tile is
            // stored as Point(x, y) in tile units, which checkTiles later turns back into pixel
            // centres.
            for (var i = 0; i < _tiledLayer.tiledMap.height; i++)
            {
                for (var j = 0; j < _tiledLayer.tiledMap.width; j++)
                {
                    if (_tiledLayer.getTile(j, i) != null)
                        NezBomber.walls.Add(new Point(j, i));
                }
            }


            //  Network connection
            NezBomber.tcpClient = new TcpClient();
            // Connect blocks the scene's setup until the server answers and throws if it cannot be
            // reached.
            NezBomber.tcpClient.Connect(NezBomber.serverIP, NezBomber.port);
            NezBomber.stream = NezBomber.tcpClient.GetStream();

            bool _startPositionSet = false;
            // The server must send exactly these three objects in this order; with "as", a
            // different type yields null, and the later dereference of that null throws.
            _startLocations = NezBomber.bfmt.Deserialize(NezBomber.stream) as StartLocations;
            _getBricks = NezBomber.bfmt.Deserialize(NezBomber.stream) as DrawBricks;
            NezBomber.clientSetup = NezBomber.bfmt.Deserialize(NezBomber.stream) as ClientSetup;

            // Blocks initialize by polling every 100 ms until a StartGame object arrives; any
            // other object read in the meantime is dropped.
            while (!_startPositionSet)
            {
                if (NezBomber.stream.DataAvailable)
                {
                    var _object = NezBomber.bfmt.Deserialize(NezBomber.stream);
                    if (_object is StartGame)
                    {
                        _startPositionSet = true;
                    }                   
                }
                Thread.Sleep(100);
            }
            _numberOfPlayers = NezBomber.clientSetup.maxClients;
            _myNumber = NezBomber.clientSetup.clientNumber;

            // One Player per slot, so a list index is the same as the client number used in
            // messages.
            for (var i = 0; i < _numberOfPlayers; i++)
            {
                var _player = new Player(i);
                NezBomber.players.Add(_player);
            }

            // A bricksToDraw value of 1 means a brick is present. A collectables value of -1 means
            // there is no pickup under the brick; otherwise it is a type code 0 to 6 that
            // collectionGenerate reads.
            for (int i = 0; i < _destructables.objects.Length; i++)
            {
                if (_getBricks.bricksToDraw[i] == 1)
                {
                    Point pos = _tileMap.worldToTilePosition(_destructables.objects[i].position);

                    if (_getBricks.collectables[i] != -1)
                    {
                        NezBomber.collectableList.Add(new Collectable(_getBricks.collectables[i], pos));
                    }

                    NezBomber.destructableBricks.Add(pos);
                    var brickEntity = createEntity("brick" + _brickNumber);
                    _brickNumber++;
                    brickEntity.tag = NezBomber.tagBrick;
                    brickEntity.addComponent(new Sprite(_destructableBrick));
                    // Adds half a tile to the object's position to reach the tile centre. With
                    // 16-pixel tiles, an object at (32,48) gives (40,56), the same value as the
                    // x*w + w*0.5 formula used in checkTiles, so the exact position comparisons
                    // there match.
                    brickEntity.transform.position = new Vector2(_destructables.objects[i].position.X + (_tileMap.tileWidth / 2), _destructables.objects[i].position.Y + (_tileMap.tileHeight / 2));
                }
            }

            // Picks this client's spawn from the server-chosen index, e.g. spawns[1] = 3 places
            // player 1 at playerSpawn4.
            _spawn = _spawnLocations[_startLocations.spawns[_myNumber]];

            var _playerEntity = createEntity("Player", new Vector2(_spawn.x + _tileMap.tileWidth / 2, _spawn.y + _tileMap.tileHeight / 2));
            _playerEntity.addComponent(new Pathfinder(_tileMap, _myNumber));
            _playerEntity.addComponent(new Nez.BoxCollider(_tileMap.tileWidth, _tileMap.tileHeight));

            // The sprite is stored on the Player, and the rest of the scene reads a player's
            // position through anim.transform.
            NezBomber.players[_myNumber].anim = _playerEntity.addComponent(new Sprite<Actor>(_localPlayer_Down_Subtextures[0]));
            // In Nez a lower render layer draws in front, so players (-1) sit over bombs and
            // pickups (0), and fire (-2) and tombstones (-3) sit over players.
            NezBomber.players[_myNumber].anim.renderLayer = -1;
            // Constructed for its effect on the sprite; only the remote players' loaders are kept
            // in playerAnimations.
            new LoadActorAnimations(NezBomber.players[_myNumber].anim, _localPlayer_Down_Subtextures, _localPlayer_Up_Subtextures, _localPlayer_Side_Subtextures);

            for (var i = 0; i < _numberOfPlayers; i++)
            {
                if (i != _myNumber)
                {
                    // Each remote player spawns at its own server-chosen point and is driven by
                    // PathfindOpponent with its own index.
                    _spawnChallenger = _spawnLocations[_startLocations.spawns[i]];            

                    var _challengerEntity = createEntity("Challenger" + i, new Vector2(_spawnChallenger.x + _tileMap.tileWidth / 2, _spawnChallenger.y + _tileMap.tileHeight / 2));
                    _challengerEntity.addComponent(new PathfindOpponent(_tileMap, i));
                    _challengerEntity.addComponent(new Nez.BoxCollider(_tileMap.tileWidth, _tileMap.tileHeight));

                    NezBomber.players[i].anim = _challengerEntity.addComponent(new Sprite<Actor>(_connectedPlayer_Down_Subtextures[0]));
                    NezBomber.players[i].anim.renderLayer = -1;
                    LoadActorAnimations _load = new LoadActorAnimations(NezBomber.players[i].anim, _connectedPlayer_Down_Subtextures, _connectedPlayer_Up_Subtextures, _connectedPlayer_Side_Subtextures);

                    NezBomber.playerAnimations.Add(_load);
                }
            }

            //  Music
            _backgroundMusic = content.Load<Song>("Audio/music");
            // This lowers the current volume by 0.97; from the default of 1.0 it leaves about
            // 0.03.
            MediaPlayer.Volume -= 0.97f;
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(_backgroundMusic);

            // These three adds fix the indices that update and bombExplode use.
            _soundEffects.Add(content.Load<SoundEffect>("Audio/collected"));
            _soundEffects.Add(content.Load<SoundEffect>("Audio/explosion"));
            _soundEffects.Add(content.Load<SoundEffect>("Audio/playerDead"));

            //  Network communication thread
            rxThread = new Thread(NetComms);
            // As a background thread it does not keep the process alive when the game exits.
            rxThread.IsBackground = true;
            rxThread.Start();
        }

        /// <summary>
        /// Polls the stream without end. Each object is deserialized outside the lock, so the main
        /// thread is not held while bytes arrive, and is then applied under _rxLock by its type.
        /// </summary>
        private void NetComms()       //  rxThread
        {
            bool _ready = false;
            while (!_ready)
            {
                if (NezBomber.stream.DataAvailable)
                {
                    var _recieved = NezBomber.bfmt.Deserialize(NezBomber.stream);
                    lock (_rxLock)
                    {
                        if (_recieved is Bomb)
                        {
                            Bomb _recievedBomb = _recieved as Bomb;
                            NezBomber.bombList.Add(_recievedBomb);

                            // Converts tile units to the pixel centre. Bomb (3,5) with 16-pixel
                            // tiles gives (56,88), the same formula as local placement, so the
                            // duplicate check in update and the owner lookup in bombExplode match
                            // it.
                            float _vX = _recievedBomb.x * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                            float _vY = _recievedBomb.y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;

                            // The ticker takes the same name as the entity created next; this lets
                            // checkTimers find the entity when bombTime runs out.
                            NezBomber.bombsTicking.Add(new BombTicker("bomb" + _bombNumber, NezBomber.bombTime, new Vector2(_vX, _vY)));
                            var _newBomb = createEntity("bomb" + _bombNumber, new Vector2(_vX, _vY));
                            _newBomb.tag = NezBomber.tagBomb;
                            _bomb_Animation = _newBomb.addComponent(new Sprite<BombState>(_bomb_SubTextures[0]));
                            _bomb_Animation.renderLayer = 0;
                            new LoadBombAnimations(_bomb_Animation, _bomb_SubTextures);

                            _bomb_Animation.play(BombState.Ticking);

                            _bombNumber++;
                        }
                        if (_recieved is PlayerPosition)
                        {
                            PlayerPosition _recievedPosition = _recieved as PlayerPosition;
                            // Positions are only queued in NezBomber.moves, not applied to
                            // entities here.
                            NezBomber.moves.Add(_recievedPosition);
                        }
                        if (_recieved is RemoveCollectable)
                        {
                            // Another player picked up an item. The local ticker at that tile
                            // centre has its timer set to 0, so the next update's checkTimers
                            // destroys the matching entity; the picker's stats are then copied
                            // from the message.
                            var _collected = _recieved as RemoveCollectable;
                            Point _collectedPoint = new Point(_collected.x, _collected.y);
                            float _vX = _collectedPoint.X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                            float _vY = _collectedPoint.Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;
                            Vector2 _collectedVector = new Vector2(_vX, _vY);

                            for (var i = 0; i < NezBomber.collectables.Count; i++)
                            {
                                if (NezBomber.collectables[i].position == _collectedVector)
                                {
                                    NezBomber.collectables[i].timer = 0;
                                    break;
                                }
                            }

                            // clientNumber comes from the server and is used directly as an index
                            // into players.
                            NezBomber.players[_collected.clientNumber].bombs = _collected.bombs;
                            NezBomber.players[_collected.clientNumber].moveSpeed = _collected.moveSpeed;
                            NezBomber.players[_collected.clientNumber].firePower = _collected.firePower;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The whole frame, base.update included, runs inside _rxLock.
        /// </summary>
        public override void update()
        {
            lock (_rxLock)
            {
                // Only a living local player is checked for fire, pickups and bomb input; timers
                // below keep running after death.
                if (NezBomber.players[_myNumber].status == Status.Alive)
                {
                    // Compares tile positions, not pixels, so standing anywhere inside a burning
                    // tile counts. On a hit the entity is moved to the origin and scaled to zero
                    // rather than destroyed, the player is marked Dead, and a tombstone is placed
                    // on that fire tile.
                    foreach (var fire in NezBomber.burningTiles)
                    {
                        Point pos = _tileMap.worldToTilePosition(fire.position);
                        Point playerPos = _tileMap.worldToTilePosition(NezBomber.players[_myNumber].anim.transform.position);
                        if (pos == playerPos)
                        {
                            var instance = _soundEffects[2].CreateInstance();
                            // SoundEffectInstance volume starts at 1.0, so this plays at about
                            // 0.1.
                            instance.Volume = instance.Volume - 0.9f;
                            instance.Play();
                            NezBomber.players[_myNumber].anim.transform.entity.setPosition(new Vector2(0, 0));
                            NezBomber.players[_myNumber].anim.transform.entity.setScale(new Vector2(0, 0));
                            NezBomber.players[_myNumber].status = Status.Dead;

                            var tombstone = createEntity("Tombstone", fire.position);
                            Sprite tombstoneSprite = new Sprite(_tombstone_Texture);
                            tombstoneSprite.renderLayer = -3;
                            tombstone.addComponent(tombstoneSprite);
                        }
                    }

                    // Applies at most one pickup per frame, because the loop breaks after the
                    // first tile match.
                    for (var i = 0; i < NezBomber.collectables.Count; i++)
                    {
                        Ticker collected = NezBomber.collectables[i];
                        Point pos = _tileMap.worldToTilePosition(collected.position);
                        Point playerPos = _tileMap.worldToTilePosition(NezBomber.players[_myNumber].anim.transform.position);
                        if (pos == playerPos)
                        {
                            // Speed moves in steps of 40 and never drops below 40; e.g. 120
                            // becomes 160 if maxMoveSpeed is above 120, and a Less pickup at 40
                            // does nothing. When a limit blocks a pickup, the item is still
                            // consumed below.
                            if (collected is CollectableMoreSpeed && NezBomber.players[_myNumber].moveSpeed < NezBomber.players[_myNumber].maxMoveSpeed)
                            { NezBomber.players[_myNumber].moveSpeed = NezBomber.players[_myNumber].moveSpeed + 40; }

                            else if (collected is CollectableLessSpeed && NezBomber.players[_myNumber].moveSpeed > 40)
                            { NezBomber.players[_myNumber].moveSpeed = NezBomber.players[_myNumber].moveSpeed - 40; }

                            else if (collected is CollectableMoreBombs && NezBomber.players[_myNumber].bombs < NezBomber.players[_myNumber].maxBombs)
                            { NezBomber.players[_myNumber].bombs++; }

                            else if (collected is CollectableLessBombs && NezBomber.players[_myNumber].bombs > 1)
                            { NezBomber.players[_myNumber].bombs--; }

                            else if (collected is CollectableReset)
                            {
                                // Restores the starting stats of 1 bomb, speed 40 and fire power
                                // 2.
                                NezBomber.players[_myNumber].bombs = 1;
                                NezBomber.players[_myNumber].moveSpeed = 40;
                                NezBomber.players[_myNumber].firePower = 2;
                            }

                            else if (collected is CollectableMoreFire && NezBomber.players[_myNumber].firePower < NezBomber.players[_myNumber].maxFirePower)
                            { NezBomber.players[_myNumber].firePower++; }

                            else if (collected is CollectableLessFire && NezBomber.players[_myNumber].firePower > 1)
                            { NezBomber.players[_myNumber].firePower--; }

                            // Destroys the entity whose name matches the ticker and drops the
                            // ticker; the break below leaves the index loop right after, so the
                            // shortened list is not walked further.
                            foreach (var en in entities.entitiesWithTag(NezBomber.tagCollectable))
                            {
                                if (en.name == collected.name)
                                {
                                    en.destroy();
                                    NezBomber.collectables.Remove(collected);
                                }
                            }

                            var instance = _soundEffects[0].CreateInstance();
                            instance.Volume = instance.Volume - 0.8f;
                            instance.Play();

                            // Sends the tile and the new stats so other clients can remove the
                            // item and copy the stats through the RemoveCollectable branch of
                            // their NetComms.
                            RemoveCollectable remCol = new RemoveCollectable(pos, NezBomber.clientSetup.clientNumber, NezBomber.players[_myNumber].bombs, NezBomber.players[_myNumber].moveSpeed, NezBomber.players[_myNumber].firePower);
                            NezBomber.bfmt.Serialize(NezBomber.stream, remCol);

                            break;
                        }
                    }


                    // A bomb snaps to the centre of the tile the player stands in.
                    if (Input.rightMouseButtonPressed)
                    {
                        bool _canPlaceBomb = true;
                        Point playerDiscretePos = _tileMap.worldToTilePosition(NezBomber.players[_myNumber].anim.transform.position);
                        Console.WriteLine(playerDiscretePos);
                        float _vX = playerDiscretePos.X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                        float _vY = playerDiscretePos.Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;
                        Vector2 _vector = new Vector2(_vX, _vY);
                   
                        // Refuses a second bomb on a tile that already has a ticking one.
                        foreach (BombTicker _bombTicking in NezBomber.bombsTicking)
                        {
                            if (_bombTicking.position == _vector)
                            {
                                _canPlaceBomb = false;
                            }
                        }
                        if (_canPlaceBomb)
                        {
                            // bombs is the number the player can still place; bombExplode gives
                            // one back to the owner.
                            if (NezBomber.players[_myNumber].bombs != 0)
                            {
                                NezBomber.players[_myNumber].bombs--;

                                var _newBomb = createEntity("bomb" + _bombNumber, _vector);
                                // Sent to the server and also recorded locally in bombList, so
                                // bombExplode can find the owner of this tile's bomb.
                                _sendingBomb = new Bomb(playerDiscretePos, NezBomber.clientSetup.clientNumber);
                                NezBomber.bfmt.Serialize(NezBomber.stream, _sendingBomb);

                                NezBomber.bombList.Add(new Bomb(playerDiscretePos, NezBomber.clientSetup.clientNumber));

                                _newBomb.tag = NezBomber.tagBomb;

                                var _bombTicker = new BombTicker("bomb" + _bombNumber, NezBomber.bombTime, _vector);
                                _bombNumber++;
                                NezBomber.bombsTicking.Add(_bombTicker);

                                _bomb_Animation = _newBomb.addComponent(new Sprite<BombState>(_bomb_SubTextures[0]));
                                _bomb_Animation.renderLayer = 0;
                                new LoadBombAnimations(_bomb_Animation, _bomb_SubTextures);

                                _bomb_Animation.play(BombState.Ticking);
                            }
                        }
                    }
                }

                // Each call returns one expired entity and removes its ticker, so the loop repeats
                // until none is left. Because checkTiles sets a hit bomb's timer to 0, chain
                // reactions go off in the same frame.
                Entity _bomb = checkTimers(NezBomber.bombsTicking, entities.entitiesWithTag(NezBomber.tagBomb));
                while (_bomb != null)
                {
                    bombExplode(_bomb);
                    _bomb = checkTimers(NezBomber.bombsTicking, entities.entitiesWithTag(NezBomber.tagBomb));
                }

                // Fire tiles vanish once burnTime has run out.
                Entity _burnedTile = checkTimers(NezBomber.burningTiles, entities.entitiesWithTag(NezBomber.tagExplosion));
                while (_burnedTile != null)
                {
                    _burnedTile.destroy();
                    _burnedTile = checkTimers(NezBomber.burningTiles, entities.entitiesWithTag(NezBomber.tagExplosion));
                }

                // Unlike the loops above, at most one expired pickup is removed per frame.
                Entity _collectedTile = checkTimers(NezBomber.collectables, entities.entitiesWithTag(NezBomber.tagCollectable));
                        
                if (_collectedTile != null)
                {
                    _collectedTile.destroy();
                    _collectedTile = null;
                }

                // Components such as the pathfinders update while the lock is still held.
                base.update();
            }
        }

        /// <summary>
        /// Returns the first entity whose ticker has expired, removing that ticker, or null.
        /// Tickers that expired but have no entity of the same name stay in the list.
        /// </summary>
        internal static Entity checkTimers(List<Ticker> _timers, List<Entity> _entities)
        {
            for (var i = 0; i < _timers.Count; i++)
            {
                //  once a frame, however often the frame looks for expired timers
                if (_timers[i].frame != Time.frameCount)
                    _timers[i].timer -= Time.deltaTime;
                // Stamping the frame means repeated calls in one frame, as in update's while
                // loops, take deltaTime off each ticker only once.
                _timers[i].frame = Time.frameCount;

                if (_timers[i].timer <= 0)
                {
                    foreach (var _entity in _entities)
                    {
                        if (_entity.name == _timers[i].name)
                        {
                            // Removed before returning so the next call does not hand back the
                            // same entity.
                            _timers.Remove(_timers[i]);
                            return _entity;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Plays the explosion, returns a bomb to its owner, puts fire on the centre tile, then
        /// sends fire out in four directions to the owner's fire power.
        /// </summary>
        void bombExplode(Entity _bomb)
        {
            var instance = _soundEffects[1].CreateInstance();
            instance.Volume = instance.Volume - 0.8f;
            instance.Play();
            // The position is read before destroy, since the fire is laid out from it.
            Vector2 explode = _bomb.position;
            _bomb.destroy();
            Point explodeTile = _tileMap.worldToTilePosition(explode);
            // bombList holds both local and received bombs; the entry on this tile gives the owner
            // and is then removed.
            for (var i = 0; i < NezBomber.bombList.Count; i++)
            {
                Point _sentBomb = new Point(NezBomber.bombList[i].x, NezBomber.bombList[i].y);
                if (explodeTile == _sentBomb)
                {
                    _playersBomb = NezBomber.bombList[i].clientNumber;
                    NezBomber.bombList.Remove(NezBomber.bombList[i]);
                    break;
                }
            }

            // Returns the bomb to its owner, capped at maxBombs.
            if (NezBomber.players[_playersBomb].bombs < NezBomber.players[_playersBomb].maxBombs)
                NezBomber.players[_playersBomb].bombs++;


            var explodeEntity = createEntity("ExplodeCentre" + _explodeNumber, explode);
            _explodeNumber++;
            explodeEntity.tag = NezBomber.tagExplosion;
            explodeEntity.addComponent(new Sprite(_bombExplodeCentre_Texture));
            // The centre fire gets its own ticker, so it burns and is removed like the other fire
            // tiles.
            NezBomber.burningTiles.Add(new FireTicker(explodeEntity.name, NezBomber.burnTime, explode));

            // i takes 0, 90, 180 and 270 degrees. Cos and the negated sin give steps of (1,0),
            // (0,-1), (-1,0) and (0,1) in screen units, so 90 points up because screen y grows
            // downward.
            for (double i = 0; i <= 270; i = i + 90)
            {
                // j runs from 0 to firePower inclusive, and j = 0 is the centre tile. With power 2
                // and 16-pixel tiles from (56,88), the right arm tests (56,88), (72,88) and
                // (88,88).
                for (var j = 0; j <= NezBomber.players[_playersBomb].firePower; j++)
                {
                    float newX = explodeEntity.position.X + (_tileMap.tileWidth * j) * (float)Math.Cos((Math.PI * i) / 180);
                    float newY = explodeEntity.position.Y + -(_tileMap.tileHeight * j) * (float)Math.Sin((Math.PI * i) / 180);

                    Vector2 newPosition = new Vector2(newX, newY);

                    Tile tile = checkTiles(newPosition);

                    // Empty and destructable tiles catch fire; a destructable tile also stops this
                    // arm. A wall stops it with no fire. A Bomb result does neither, so the arm
                    // carries on past it.
                    if (tile == Tile.Empty || tile == Tile.Destructable)
                    {
                        var fireTile = createEntity("FireTile" + _fireTileNumber, newPosition);
                        _fireTileNumber++;
                        fireTile.tag = NezBomber.tagExplosion;
                        // Horizontal arms (0 and 180) use the X texture and vertical ones use the
                        // Y texture.
                        _fire_Texture = _fire_TextureX;
                        if (i == 90 || i == 270) _fire_Texture = _fire_TextureY;
                        Sprite _fire = new Sprite(_fire_Texture);
                        _fire.renderLayer = -2;
                        fireTile.addComponent(_fire);

                        NezBomber.burningTiles.Add(new FireTicker(fireTile.name, NezBomber.burnTime, newPosition));

                        //If found a destructable break the loop for this pass
                        if (tile == Tile.Destructable)
                        {
                            break;
                        }                      
                    } else if (tile == Tile.Wall)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Classifies a pixel position by exact match with tile centres, checking destructable
        /// bricks first, then walls, then bombs. Finding a brick destroys it and may spawn a
        /// pickup; finding a bomb sets its timer to 0 so update explodes it next.
        /// </summary>
        Tile checkTiles(Vector2 _explosionVector)
        {
            for (var i = 0; i < NezBomber.destructableBricks.Count; i++)
            {
                float _vX = NezBomber.destructableBricks[i].X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                float _vY = NezBomber.destructableBricks[i].Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;
                Vector2 _vector = new Vector2(_vX, _vY);

                if (_explosionVector == _vector)
                {
                    foreach (var _destructableBrick in entities.entitiesWithTag(NezBomber.tagBrick))
                    {
                        if (_destructableBrick.position == _vector)
                            _destructableBrick.destroy();
                    }
                    // The point is copied before removal. The method returns right after, so
                    // removing from the list it is looping over does no harm.
                    Point _brickPoint = NezBomber.destructableBricks[i];
                    NezBomber.destructableBricks.Remove(NezBomber.destructableBricks[i]);


                    // Called only once the brick is removed, so a pickup appears on the tile that
                    // just opened.
                    collectionGenerate(_vector, _brickPoint);

                    return Tile.Destructable;
                }
            }

            foreach (Point point in NezBomber.walls)
            {
                float _vX = point.X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                float _vY = point.Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;
                Vector2 _vector = new Vector2(_vX, _vY);

                if (_explosionVector == _vector)
                {
                    return Tile.Wall;
                }
            }

            foreach (var _bomb in entities.entitiesWithTag(NezBomber.tagBomb))
            {
                if (_explosionVector == _bomb.position)
                {
                    // Zeroing the timer makes the next checkTimers call in update's bomb loop
                    // return this bomb.
                    foreach (BombTicker _bombTicks in NezBomber.bombsTicking)
                    {
                        if (_bomb.position == _bombTicks.position)
                            _bombTicks.timer = 0;
                    }
                    return Tile.Bomb;
                }
            }

            return Tile.Empty;
        }

        /// <summary>
        /// Looks up the server-assigned pickup for the destroyed brick's tile. Each type code 0 to
        /// 6 creates one ticker class and one entity with the same name, lasting collectableTime.
        /// The shared name prefix is made unique by _collectableNumber.
        /// </summary>
        void collectionGenerate(Vector2 _destructableBrickVector, Point _destructablePoint)
        {

            if (NezBomber.collectableList != null)
                  {
                
                foreach (Collectable _collectable in NezBomber.collectableList)
                {
                    // Matches on tile units; the ticker and the entity use the pixel centre passed
                    // in, which the equality checks in update and NetComms depend on.
                    if (_collectable.position == _destructablePoint)
                    {
                        string _name;
                        switch (_collectable.type)
                        {

                            case 0:

                                _name =  "Collectable-Less-Bombs" + _collectableNumber;
                                _collectableNumber++;
                                NezBomber.collectables.Add(new CollectableLessBombs(_name, NezBomber.collectableTime, _destructableBrickVector));
                                
                                // The texture is loaded each time such a pickup appears, not in
                                // initialize.
                                Texture2D _lessBombs_Texture = content.Load<Texture2D>("Graphics/Collectables/collectable_LessBombs");
                                createCollectable(_name, _destructableBrickVector, _lessBombs_Texture);
                                break;

                            case 1:

                                _name = "Collectable-Less-Bombs" + _collectableNumber;
                                _collectableNumber++;
                                NezBomber.collectables.Add(new CollectableLessFire(_name, NezBomber.collectableTime, _destructableBrickVector));
                                
                                Texture2D _lessFire_Texture = content.Load<Texture2D>("Graphics/Collectables/collectable_LessFire");
                                createCollectable(_name, _destructableBrickVector, _lessFire_Texture);
                                break;

                            case 2:

                                _name = "Collectable-Less-Bombs" + _collectableNumber;
                                _collectableNumber++;
                                NezBomber.collectables.Add(new CollectableLessSpeed(_name, NezBomber.collectableTime, _destructableBrickVector));
                                
                                Texture2D _lessSpeed_Texture = content.Load<Texture2D>("Graphics/Collectables/collectable_LessSpeed");
                                createCollectable(_name, _destructableBrickVector, _lessSpeed_Texture);
                                break;

                            case 3:

                                _name = "Collectable-Less-Bombs" + _collectableNumber;
                                _collectableNumber++;
                                NezBomber.collectables.Add(new CollectableMoreBombs(_name, NezBomber.collectableTime, _destructableBrickVector));

                                Texture2D _moreBombs_Texture = content.Load<Texture2D>("Graphics/Collectables/collectable_MoreBombs");
                                createCollectable(_name, _destructableBrickVector, _moreBombs_Texture);
                                break;

                            case 4:

                                _name = "Collectable-Less-Bombs" + _collectableNumber;
                                _collectableNumber++;
                                NezBomber.collectables.Add(new CollectableMoreFire(_name, NezBomber.collectableTime, _destructableBrickVector));

                                Texture2D _moreFire_Texture = content.Load<Texture2D>("Graphics/Collectables/collectable_MoreFire");
                                createCollectable(_name, _destructableBrickVector, _moreFire_Texture);
                                break;

                            case 5:

                                _name = "Collectable-Less-Bombs" + _collectableNumber;
                                _collectableNumber++;
                                NezBomber.collectables.Add(new CollectableMoreSpeed(_name, NezBomber.collectableTime, _destructableBrickVector));

                                Texture2D _moreSpeed_Texture = content.Load<Texture2D>("Graphics/Collectables/collectable_MoreSpeed");
                                createCollectable(_name, _destructableBrickVector, _moreSpeed_Texture);
                                break;

                            case 6:

                                _name = "Collectable-Less-Bombs" + _collectableNumber;
                                _collectableNumber++;
                                NezBomber.collectables.Add(new CollectableReset(_name, NezBomber.collectableTime, _destructableBrickVector));

                                Texture2D _reset_Texture = content.Load<Texture2D>("Graphics/Collectables/collectable_Reset");
                                createCollectable(_name, _destructableBrickVector, _reset_Texture);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tag lets update's pickup loop and checkTimers find the entity among tagged entities
        /// by its name; layer 0 draws it behind players.
        /// </summary>
        private void createCollectable(string _name, Vector2 _vector2, Texture2D _texture2D)
        {
            var _collectable = createEntity(_name, _vector2);
            _collectable.tag = NezBomber.tagCollectable;
            Sprite collectableSprite = new Sprite(_texture2D);
            collectableSprite.renderLayer = 0;
            _collectable.addComponent(collectableSprite);
        }

    }
}
