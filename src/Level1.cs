/*
 * Runs one networked match scene. On start it blocks while it talks to a local server over TCP. It
 * reads the spawn layout, which bricks exist and this client's number, then polls until the server
 * answers with an Update. It builds the map, bricks, wall list, local player and one sprite per
 * other player from that data. Each frame it polls the server for other players' bombs every 2.5
 * seconds, sends the bomb the local player placed on the previous frame, checks death and pickups,
 * counts down bomb, fire and pickup timers and places new bombs on right click. Bombs, fire tiles
 * and pickups are each kept twice, as tagged entities and as ticker entries in shared static lists
 * from NezBomber, matched by name, and every position test compares exact tile-centre coordinates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using NezBomber.Server;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using static NezBomber.NezBomber;

namespace NezBomber
{
    /// <summary>
    /// Scene that also exposes IUpdatable members; both read through to the local player's sprite,
    /// so they are usable only after initialize has assigned it.
    /// </summary>
    public class Level1 : Scene, IUpdatable
    {
        /// <summary>
        /// One formatter serves every request and response; each message on a stream is one
        /// serialized object, so reads must follow the exact order in which the server writes.
        /// </summary>
        private BinaryFormatter bfmt = new BinaryFormatter();

        private TiledMap _tileMap;
        private Song _backgroundMusic;

        private List<TiledObject> _challegersSpawn = new List<TiledObject>();
        private List<SoundEffect> _soundEffects = new List<SoundEffect>();

        public static bool listening = true;

        /// <summary>
        /// Running counters appended to entity names; names must stay unique because timerCheck
        /// finds an entity by the name its ticker carries.
        /// </summary>
        private int _fireTileNumber = 1;

        /// <summary>
        /// Shared by bombs placed locally and bombs received from the server, so both kinds draw
        /// from one numbering.
        /// </summary>
        private int _bombNumber = 1;

        private int _brickNumber = 1;

        private int _explodeNumber = 1;

        private int _collectableNumber = 1;

        private Texture2D _bomb_Texture;

        /// <summary>
        /// Both IUpdatable members read localPlayer_Animation, which stays unset until initialize
        /// has built the player.
        /// </summary>
        public bool enabled => localPlayer_Animation.enabled;

        public int updateOrder => localPlayer_Animation.updateOrder;

        private List<Subtexture> _bomb_SubTextures;

        private Sprite<Bomb> _bomb_Animation;

        private TcpListener listener = new TcpListener(IPAddress.Any, 2048);

        private ClientSetup _clientSetup;
        private DrawBricks _getBricks = null;
        private NewBomb _sendingBomb = null;

        private StartLocations _startLocations = null;

        /// <summary>
        /// Seconds left until the next bomb poll; update resets it to 2.5 each time it reaches
        /// zero.
        /// </summary>
        private double _serverTick = 2.5;

        /// <summary>
        /// Set from the number of spawns the server reports; it bounds the loop that creates
        /// challenger entities.
        /// </summary>
        private int _numberOfPlayers;
        private int _playerNumber;

        /// <summary>
        /// Blocks until the server reports that the game has started, then builds every entity;
        /// update depends on the shared lists and fields filled here.
        /// </summary>
        public override void initialize()
        {
            addRenderer(new DefaultRenderer());

            // load the map and spawn entities from the object layer

            _tileMap = Core.content.Load<TiledMap>("Maps/level1");

            // Spawn holds the four player spawn objects by name; Destructables holds one object
            // per possible brick, and its index order matches the server's bricksToDraw array.
            TiledObjectGroup objectGroup = _tileMap.getObjectGroup("Spawn");
            TiledObjectGroup _destructableObjectGroup = _tileMap.getObjectGroup("Destructables");

            Entity tiledEntity = createEntity("Level1-Map");
            // Only the Walls layer is rendered; the same layer is scanned below to fill the shared
            // wall list.
            tiledEntity.addComponent(new TiledMapComponent(_tileMap, "Walls"));

            // Client Contacting the server for the first time
            bool next = false;
            bool set = false;
            using (var tcpclnt = new TcpClient())
            {
                // Loopback port 2048; if no server is listening the connect throws, and initialize
                // does not catch it.
                tcpclnt.Connect("127.0.0.1", 2048);

                NetworkStream stream = tcpclnt.GetStream();

                // set is still false at this point, so the handshake block runs exactly once.
                if (!set)
                {
                    bfmt.Serialize(stream, new InitializeClientRequest());

                    #region ## START LOCATIONS OBJECT ##

                    // The server answers with three objects in a fixed order: start locations,
                    // brick flags, then client setup. Reading them in any other order makes these
                    // as-casts yield null.
                    _startLocations = bfmt.Deserialize(stream) as StartLocations;

                    #endregion
                    #region ## DRAW BRICKS OBJECT ##

                    _getBricks = bfmt.Deserialize(stream) as DrawBricks;

                    #endregion
                    #region ## CLIENT SETUP OBJECT ##

                    _clientSetup = bfmt.Deserialize(stream) as ClientSetup;

                    #endregion

                    set = true;
                }

                // Polls on the same connection every 500 ms; any reply other than an Update keeps
                // the scene waiting here.
                while (!next)
                {
                    bfmt.Serialize(stream, new StartGameRequest());

                    #region ## StartGameResponse OBJECT ##

                    object _response = bfmt.Deserialize(stream);
                    if (_response is Update)
                    {
                        next = true;
                    }

                    #endregion

                    Thread.Sleep(500);
                }

  
                tcpclnt.Close();
            }

            // The list index is the client number: client 0 takes playerSpawn1 and client 3 takes
            // playerSpawn4. A client number outside 0 to 3 throws when indexed.
            List<TiledObject> _playerSpawns = new List<TiledObject>();
            _playerSpawns.Add(objectGroup.objectWithName("playerSpawn1"));
            _playerSpawns.Add(objectGroup.objectWithName("playerSpawn2"));
            _playerSpawns.Add(objectGroup.objectWithName("playerSpawn3"));
            _playerSpawns.Add(objectGroup.objectWithName("playerSpawn4"));

            #region ## INITIALIZE PLAYERS POSTIONS ##

            // Only the count of the received spawns is used below; the positions come from the
            // map's own spawn objects.
            _numberOfPlayers = _startLocations.spawns.Count;

            // Challengers Spawn Positions
            for (int i = 0; i < _numberOfPlayers; i++)
                Console.WriteLine(_startLocations.spawns[i]);

            Console.WriteLine();

            Console.WriteLine("Players client number is: {0}", _clientSetup.clientNumber);
            TiledObject _clientSpawn = _playerSpawns[_clientSetup.clientNumber];

            Console.WriteLine();

            Console.WriteLine("number of players are : {0}", _numberOfPlayers);
            Console.WriteLine("Client Players start location is : {0}", _clientSpawn.position);

            #endregion

            #region ## DRAW BRICKS ##

            Texture2D textureBrickDestructable = content.Load<Texture2D>("Graphics/Tiles/destructableBrick");

            // bricksToDraw runs parallel to the Destructables objects: a 1 at index i places a
            // brick on object i, and any other value leaves that tile open.
            for (int i = 0; i < _destructableObjectGroup.objects.Length; i++)
            {
                if (_getBricks.bricksToDraw[i] == 1)
                {
                    // The shared list stores a tile coordinate, while the entity sits at the tile
                    // centre; breakSomething turns the coordinate back into that same centre so
                    // the two compare equal. With 16-pixel tiles, an object at (32, 48) is stored
                    // as (2, 3) and drawn at (40, 56).
                    Point spawnDestructablePoint = _tileMap.worldToTilePosition(_destructableObjectGroup.objects[i].position);

                    // Screen coordinates are placed into tile coordinates and saved into destructableBricks
                    destructableBricks.Add(spawnDestructablePoint);

                    // Draw Destructable Brick
                    Entity brickEntity = createEntity("brick" + _brickNumber);
                    _brickNumber++;
                    brickEntity.tag = tagBrick;
                    brickEntity.addComponent(new Sprite(textureBrickDestructable));
                    brickEntity.transform.position = new Vector2((_destructableObjectGroup.objects[i].position.X + (_tileMap.tileWidth /2)), _destructableObjectGroup.objects[i].position.Y + (_tileMap.tileHeight /2));
                }

            }

            // Add Walls
            TiledTileLayer _wallsTileLayer = _tileMap.getLayer<TiledTileLayer>("Walls");

            // Rows are i and columns j, but each wall is stored as (column, row), matching the X
            // and Y that worldToTilePosition returns.
            for (int i = 0; i < _wallsTileLayer.tiledMap.height; i++)
                for (int j = 0; j < _wallsTileLayer.tiledMap.width; j++)
                    if (_wallsTileLayer.getTile(j, i) != null)
                        walls.Add(new Point(j, i));

            #endregion

            // Create Local Player Entity
            Entity playerEntity = createEntity("Player", new Vector2(_clientSpawn.x + _tileMap.tileWidth / 2, _clientSpawn.y + _tileMap.tileHeight / 2));
            playerEntity.addComponent(new Pathfinder(_tileMap, playerEntity));
            playerEntity.addComponent(new Nez.BoxCollider(_tileMap.tileWidth, _tileMap.tileHeight));

            // Attach Mainplayer animation to player entity
            Texture2D playerTextureDown = content.Load<Texture2D>("Graphics/Players/adventurerDown_m1");
            Texture2D playerTextureUp = content.Load<Texture2D>("Graphics/Players/adventurerUp_m1");
            Texture2D playerTextureSide = content.Load<Texture2D>("Graphics/Players/adventurerSide_m1");

            // Each sheet is cut into 16 by 16 frames, and frames 0 to 3 are used, so every sheet
            // needs at least four frames.
            List<Subtexture> playerSubTextureDown = Subtexture.subtexturesFromAtlas(playerTextureDown, 16, 16);
            List<Subtexture> playerSubTextureUp = Subtexture.subtexturesFromAtlas(playerTextureUp, 16, 16);
            List<Subtexture> playerSubTextureSide = Subtexture.subtexturesFromAtlas(playerTextureSide, 16, 16);

            // Stored in the shared localPlayer_Animation, which the IUpdatable members, the death
            // and pickup checks and bomb placement all read for the player's position.
            localPlayer_Animation = playerEntity.addComponent(new Sprite<Actor>(playerSubTextureDown[0]));
            localPlayer_Animation.renderLayer = -1;
            localPlayer_Animation.addAnimation(Actor.WalkDown, new SpriteAnimation(new List<Subtexture>() { playerSubTextureDown[0], playerSubTextureDown[1], playerSubTextureDown[2], playerSubTextureDown[3] }).setFps(15));
            localPlayer_Animation.addAnimation(Actor.WalkUp, new SpriteAnimation(new List<Subtexture>() { playerSubTextureUp[0], playerSubTextureUp[1], playerSubTextureUp[2], playerSubTextureUp[3] }).setFps(15));
            localPlayer_Animation.addAnimation(Actor.WalkLeft, new SpriteAnimation(new List<Subtexture>() { playerSubTextureSide[0], playerSubTextureSide[1], playerSubTextureSide[2], playerSubTextureSide[3] }).setFps(15));
            // Left and right are built from the same side frames.
            localPlayer_Animation.addAnimation(Actor.WalkRight, new SpriteAnimation(new List<Subtexture>() { playerSubTextureSide[0], playerSubTextureSide[1], playerSubTextureSide[2], playerSubTextureSide[3] }).setFps(15));

            // Create Challenger Player Entities
            TiledObject _connectedSpawn = null;
            // Creates a sprite for every slot below the player count except this client's own.
            // Each new sprite overwrites connectedPlayer_Animation, so after the loop it refers to
            // the last challenger created.
            for (int i = 0; i < _numberOfPlayers; i++)
            {
                if (i != _clientSetup.clientNumber)
                {
                    _connectedSpawn = _playerSpawns[i];
                    Entity _challengerEntity = createEntity("Challenger" + i, new Vector2(_connectedSpawn.x + _tileMap.tileWidth / 2, _connectedSpawn.y + _tileMap.tileHeight / 2));
                    _challengerEntity.addComponent(new Nez.BoxCollider(_tileMap.tileWidth, _tileMap.tileHeight));

                    // Attach Challenger animation to player entity
                    Texture2D challengerTextureDown = content.Load<Texture2D>("Graphics/Players/adventurerDown_m2");
                    Texture2D challengerTextureUp = content.Load<Texture2D>("Graphics/Players/adventurerUp_m2");
                    Texture2D challengerTextureSide = content.Load<Texture2D>("Graphics/Players/adventurerSide_m2");

                    List<Subtexture> challengerSubTextureDown = Subtexture.subtexturesFromAtlas(challengerTextureDown, 16, 16);
                    List<Subtexture> challengerSubTextureUp = Subtexture.subtexturesFromAtlas(challengerTextureUp, 16, 16);
                    List<Subtexture> challengerSubTextureSide = Subtexture.subtexturesFromAtlas(challengerTextureSide, 16, 16);

                    // Player animation sprites
                    connectedPlayer_Animation = _challengerEntity.addComponent(new Sprite<Actor>(challengerSubTextureDown[0]));
                    connectedPlayer_Animation.renderLayer = -1;
                    connectedPlayer_Animation.addAnimation(Actor.WalkDown, new SpriteAnimation(new List<Subtexture>() { challengerSubTextureDown[0], challengerSubTextureDown[1], challengerSubTextureDown[2], challengerSubTextureDown[3] }).setFps(15));
                    connectedPlayer_Animation.addAnimation(Actor.WalkUp, new SpriteAnimation(new List<Subtexture>() { challengerSubTextureUp[0], challengerSubTextureUp[1], challengerSubTextureUp[2], challengerSubTextureUp[3] }).setFps(15));
                    connectedPlayer_Animation.addAnimation(Actor.WalkLeft, new SpriteAnimation(new List<Subtexture>() { challengerSubTextureSide[0], challengerSubTextureSide[1], challengerSubTextureSide[2], challengerSubTextureSide[3] }).setFps(15));
                    connectedPlayer_Animation.addAnimation(Actor.WalkRight, new SpriteAnimation(new List<Subtexture>() { challengerSubTextureSide[0], challengerSubTextureSide[1], challengerSubTextureSide[2], challengerSubTextureSide[3] }).setFps(15));
                }

            }

            // Setup Bombs for Animations
            _bomb_Texture = content.Load<Texture2D>("Graphics/Objects/bombSprite");
            // Cut once here and reused for every bomb entity that update creates.
            _bomb_SubTextures = Subtexture.subtexturesFromAtlas(_bomb_Texture, 16, 16);

            // Load SoundFXs
            _soundEffects.Add(content.Load<SoundEffect>("Audio/collected"));
            _soundEffects.Add(content.Load<SoundEffect>("Audio/explosion"));
            _soundEffects.Add(content.Load<SoundEffect>("Audio/playerDead"));
        }

        /// <summary>
        /// Steps run in this order each frame: bomb poll, outgoing bomb, death and pickup checks,
        /// timer countdowns, then input. A bomb placed by input is therefore sent to the server on
        /// the following frame.
        /// </summary>
        public override void update()
        {
            // Time.deltaTime is the seconds since the last frame, so the poll runs about every 2.5
            // seconds whatever the frame rate.
            _serverTick -= Time.deltaTime;

            Console.WriteLine(_serverTick.ToString());
            if (_serverTick <= 0)
            {
                _serverTick = 2.5;

                // Each poll opens a fresh connection and expects exactly one reply object.
                using (var _lastBomb = new TcpClient())
                {
                    _lastBomb.Connect("127.0.0.1", 2048);
                    NetworkStream _lastBombStream = _lastBomb.GetStream();

                    // Serialize Request
                    bfmt.Serialize(_lastBombStream, new CheckForNewBomb());

                    // Get LastBomb Reponse
                    object _response = bfmt.Deserialize(_lastBombStream);
                    // NewBomb carries tile coordinates, which are turned into the tile centre so
                    // the bomb matches fire, wall and brick positions exactly. With 16-pixel
                    // tiles, x = 3 gives 3 * 16 + 8 = 56.
                    if (_response is NewBomb _newBomb)
                    {
                        bombPoints.Add(new Point(_newBomb.x, _newBomb.y));
                        float tileOffsetX = _newBomb.x * (_tileMap.tileWidth) + (_tileMap.tileWidth * 0.5f);
                        float tileOffsetY = _newBomb.y * (_tileMap.tileHeight) + (_tileMap.tileHeight * 0.5f);
                        // Add Bombs To Ticking List
                        bombsTicking.Add(new BombTicker("bomb" + _bombNumber, bombTime, new Vector2(tileOffsetX, tileOffsetY)));

                        // Draw New Bombs From Tile List - > Entities
                        Entity bombEntity = createEntity("bomb" + _bombNumber, new Vector2(tileOffsetX, tileOffsetY));
                        bombEntity.tag = tagBomb;

                        _bomb_Animation = bombEntity.addComponent(new Sprite<Bomb>(_bomb_SubTextures[0]));
                        _bomb_Animation.renderLayer = 0;
                        // Six frames at 1 fps, so the bomb atlas needs at least six 16 by 16
                        // frames.
                        _bomb_Animation.addAnimation(Bomb.Ticking, new SpriteAnimation(new List<Subtexture>() { _bomb_SubTextures[0], _bomb_SubTextures[1], _bomb_SubTextures[2], _bomb_SubTextures[3], _bomb_SubTextures[4], _bomb_SubTextures[5] }).setFps(1));
                        _bomb_Animation.play(Bomb.Ticking);
                        _bombNumber++;
                    }

                    _lastBomb.Close();
                }
            }

            // Filled by the right-click branch below and cleared after one send, so each local
            // bomb goes to the server once.
            if (_sendingBomb != null)
            {
                using (var _sendingBombClient = new TcpClient())
                {
                    _sendingBombClient.Connect("127.0.0.1", 2048);
                    NetworkStream _sendingBombStream = _sendingBombClient.GetStream();
                    bfmt.Serialize(_sendingBombStream, _sendingBomb);

                    _sendingBombClient.Close();
                }

                _sendingBomb = null;
            }

            // A dead player skips both the fire check and pickups.
            if (!isLocalPlayerDead)
            {
                // Check Player Position Against Explosion Tiles
                foreach (FireTicker _burningTile in burningTiles)
                {
                    Point _fireTilePoint = _tileMap.worldToTilePosition(_burningTile.position);
                    Point _playerTilePoint = _tileMap.worldToTilePosition(localPlayer_Animation.transform.position);
                    // The player dies when a burning tile and the player's sprite centre fall on
                    // the same tile.
                    if (_fireTilePoint == _playerTilePoint)
                    {
                        // Set Local Player Position To 0,0
                        SoundEffectInstance playerDead = _soundEffects[2].CreateInstance();
                        // A new SoundEffectInstance starts at volume 1, so this leaves it at 0.1.
                        playerDead.Volume -= 0.9f;
                        playerDead.Play();
                        // Moving to the origin and scaling to zero hides the player without
                        // destroying the entity, so localPlayer_Animation stays usable by later
                        // frames.
                        localPlayer_Animation.transform.entity.setPosition(new Vector2(0, 0));
                        localPlayer_Animation.transform.entity.setScale(new Vector2(0, 0));
                        isLocalPlayerDead = true;

                        Texture2D _texture = content.Load<Texture2D>("Graphics/Objects/playerDead");
                        Entity _tombstone = createEntity("Tombstone", _burningTile.position);
                        Sprite _sprite = new Sprite(_texture);
                        _sprite.renderLayer = -3;
                        _tombstone.addComponent(_sprite);
                    }
                }

                // The break after the first pickup keeps the removal below from disturbing this
                // index loop over collectables.
                for (int i = 0; i < collectables.Count; i++)
                {
                    Ticker _collectable = collectables[i];
                    Point _collectablePoint = _tileMap.worldToTilePosition(_collectable.position);
                    Point _playerTilePoint = _tileMap.worldToTilePosition(localPlayer_Animation.transform.position);
                    if (_collectablePoint == _playerTilePoint)
                    {
                        // A pickup whose effect is blocked by its limit is still consumed. Speed
                        // moves in steps of 40: from 80, one LessSpeed gives 40, and a second does
                        // nothing because 40 is not above 40.
                        if (_collectable is CollectableMoreSpeed && moveSpeed < maxMoveSpeed)
                        {
                            moveSpeed += 40;
                        }
                        else if (_collectable is CollectableLessSpeed && moveSpeed > 40)
                        {
                            moveSpeed -= 40;
                        }
                        else if (_collectable is CollectableMoreBombs && localPlayerBombs < maxLocalPlayerBombs)
                        {
                            localPlayerBombs += 1;
                        }
                        else if (_collectable is CollectableLessBombs && maxLocalPlayerBombs > 1)
                        {
                            // This lowers maxLocalPlayerBombs, the cap that doExplosion refills up
                            // to, not the count the player holds now.
                            maxLocalPlayerBombs -= 1;
                        }
                        else if (_collectable is CollectableReset)
                        {
                            // Reset writes fixed values without checking the max or min limits.
                            localPlayerBombs = 1;
                            moveSpeed = 80;
                            firePower = 2;
                        }
                        else if (_collectable is CollectableMoreFire && firePower < maxFirePower)
                        {
                            firePower += 1;
                        }
                        else if (_collectable is CollectableLessFire && firePower > 1)
                        {
                            firePower -= 1;
                        }

                        // Remove Collectable
                        foreach (Entity _entity in entities.entitiesWithTag(tagCollectable))
                        {
                            if (_entity.name == _collectable.name)
                            {
                                _entity.destroy();
                                collectables.Remove(_collectable);
                            }
                        }                        

                        SoundEffectInstance soundEffect = _soundEffects[0].CreateInstance();
                        soundEffect.Volume -= 0.8f;
                        soundEffect.Play();
                        break;
                    }
                }
            }

            // Run Bomb timer check, counting each timer down once a frame
            foreach (Ticker _bombTicker in bombsTicking)
                _bombTicker.timer -= Time.deltaTime;
            Entity bombTimer;
            // Repeats until timerCheck finds nothing, so a bomb whose timer doExplosion zeroes
            // through a chain reaction also goes off within this same frame.
            do
            {
                bombTimer = timerCheck(bombsTicking, entities.entitiesWithTag(tagBomb));
                if (bombTimer != null)
                    doExplosion(bombTimer);

            } while (bombTimer != null);

            // Run Burning timer check
            foreach (Ticker _fireTicker in burningTiles)
                _fireTicker.timer -= Time.deltaTime;
            Entity fireTimer;
            do
            {
                // Expired fire entities are destroyed; timerCheck has already removed their
                // tickers, which also ends the death check for those tiles.
                fireTimer = timerCheck(burningTiles, entities.entitiesWithTag(tagExplosion));
                if (fireTimer != null)
                    fireTimer.destroy();

            } while (fireTimer != null);

            // Run collectables check
            foreach (Ticker _collectableTicker in collectables)
                _collectableTicker.timer -= Time.deltaTime;
            Entity collectableTimer;
            // Unlike bombs and fire, at most one expired pickup is removed per frame; any others
            // wait for later frames.
            collectableTimer = timerCheck(collectables, entities.entitiesWithTag(tagCollectable));
            if (collectableTimer != null)
            {
                collectableTimer.destroy();
            }


            // Check if mouse button is pressed
            if (Input.rightMouseButtonPressed && !isLocalPlayerDead)
            {
                bool next = true;

                Point _bombTile = _tileMap.worldToTilePosition(localPlayer_Animation.transform.position);

                System.Console.WriteLine(_bombTile);

                float tileOffsetX = _bombTile.X * (_tileMap.tileWidth) + (_tileMap.tileWidth * 0.5f);
                float tileOffsetY = _bombTile.Y * (_tileMap.tileHeight) + (_tileMap.tileHeight * 0.5f);

                Vector2 _bombPosition = new Vector2(tileOffsetX, tileOffsetY);
                // Bombs received from the server are in bombsTicking too, so a tile holding
                // another player's bomb is also refused.
                foreach (BombTicker _bombCheckVector in bombsTicking)
                    if (_bombCheckVector.position == _bombPosition)
                        next = false;

                if (next)
                {
                    if (localPlayerBombs != 0)
                    {
                        localPlayerBombs -= 1;

                        Entity bombEntity = createEntity("bomb" + _bombNumber, _bombPosition);

                        // Queued here and sent at the start of the next frame's update.
                        _sendingBomb = new NewBomb(_bombTile);
                        bombPoints.Add(_bombTile);

                        bombEntity.tag = tagBomb;

                        // Same name as the entity, so the fuse countdown can find this bomb once
                        // it expires.
                        BombTicker _localBombTicker = new BombTicker("bomb" + _bombNumber, bombTime, _bombPosition);
                        _bombNumber++;

                        bombsTicking.Add(_localBombTicker);
                        _bomb_Animation = bombEntity.addComponent(new Sprite<Bomb>(_bomb_SubTextures[0]));
                        _bomb_Animation.renderLayer = 0;
                        _bomb_Animation.addAnimation(Bomb.Ticking, new SpriteAnimation(new List<Subtexture>() { _bomb_SubTextures[0], _bomb_SubTextures[1], _bomb_SubTextures[2], _bomb_SubTextures[3], _bomb_SubTextures[4], _bomb_SubTextures[5] }).setFps(1));
                        _bomb_Animation.play(Bomb.Ticking);
                    }
                }
            }

            // Lets Nez update the entities after this scene's own logic has run.
            base.update();
        }

        /// <summary>
        /// Returns the entity for the first expired timer that has a same-named entity in the list,
        /// removing that timer, or null when none qualifies. An expired timer with no matching
        /// entity stays in the list and is passed over on every call. It reports one entity per
        /// call, so callers loop on it; removing during the loop is harmless because the method
        /// returns right after.
        /// </summary>
        internal static Entity timerCheck(List<Ticker> _timers, List<Entity> _entities)
        {
            for (int i = 0; i < _timers.Count; i++)
            {
                if (_timers[i].timer <= 0)
                {
                    foreach (Entity _entity in _entities)
                    {
                        if (_entity.name == _timers[i].name)
                        {
                            _timers.Remove(_timers[i]);
                            return _entity;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Destroys the bomb, frees its tile, gives the local player a bomb back and spreads fire
        /// from the centre in four directions up to firePower tiles. Each fire entity is paired
        /// with a FireTicker of the same name. Any detonation, local or from the server, refills
        /// the local count while it is below the cap.
        /// </summary>
        private void doExplosion(Entity _bomb)
        {
            // Play Explode Sound Effect
            SoundEffectInstance soundEffect = _soundEffects[1].CreateInstance();
            soundEffect.Volume -= 0.8f;
            soundEffect.Play();

            // Save Bomb Position
            Vector2 _position = _bomb.position;

            // Destroy Detonated Bombs
            _bomb.destroy();

            // Replenish Player Bomb
            Point _tilePoint = _tileMap.worldToTilePosition(_position);

            // bombPoints holds tile coordinates, so the centre position is turned back into a tile
            // before removal.
            bombPoints.Remove(_tilePoint);

            if (localPlayerBombs < maxLocalPlayerBombs)
                localPlayerBombs += 1;

            // Create Explosion Entity
            Entity burningEntity = createEntity("ExplodeCentre" + _explodeNumber, _position);
            _explodeNumber++;
            burningEntity.tag = tagExplosion;

            // Get Centre Explosion Texture
            Texture2D _burningCentreTexture = content.Load<Texture2D>("Graphics/Objects/bombExplodeCentre");
            burningEntity.addComponent(new Sprite(_burningCentreTexture));

            // Apply TAG - Burning
            burningTiles.Add(new FireTicker(burningEntity.name, burnTime, _position));

            // Explode Remaining Tiles - East , West -, South , North
            for (int direction = 0; direction <= 270; direction += 90)
            {
                // The step starts at 0, so the centre tile is also tested in each of the four
                // direction passes.
                for (int firepowerPoint = 0; firepowerPoint <= firePower; firepowerPoint++)
                {
                    float newExplodeX = burningEntity.position.X + _tileMap.tileWidth * firepowerPoint * (float)Math.Cos((Math.PI * direction) / (180));
                    float newExplodeY = burningEntity.position.Y - _tileMap.tileHeight * firepowerPoint * (float)Math.Sin((Math.PI * direction) / (180));

                    Vector2 _fireAreaVector2 = new Vector2(newExplodeX, newExplodeY);

                    // breakSomething has side effects: it destroys a brick it hits and may drop a
                    // pickup there, and it zeroes the timer of a bomb it hits.
                    Tile _tileType = breakSomething(_fireAreaVector2);

                    // Fire covers empty tiles and a brick, stopping after the brick; a wall stops
                    // it with no fire tile; a bomb tile gets no fire entity and does not stop the
                    // spread.
                    if (_tileType == Tile.Empty || _tileType == Tile.Destructable)
                    {
                        // Create Explosion Entity
                        Entity burningSubEntity = createEntity("FireTile" + _fireTileNumber, _fireAreaVector2);
                        _fireTileNumber++;
                        burningSubEntity.tag = tagExplosion;

                        // Get Texture
                        Texture2D _burningTexture = content.Load<Texture2D>("Graphics/Objects/bombExplodeX");

                        // Vertical arms, directions 90 and 270, use the Y texture; the others keep
                        // the X texture.
                        if(direction == 90 || direction == 270)
                            _burningTexture = content.Load<Texture2D>("Graphics/Objects/bombExplodeY");

                        Sprite _burningTextureHandle = new Sprite(_burningTexture);
                        _burningTextureHandle.renderLayer = -2;

                        burningSubEntity.addComponent(_burningTextureHandle);

                        // Apply TAG - Burning to Entire Radius With Timer
                        burningTiles.Add(new FireTicker(burningSubEntity.name, burnTime, _fireAreaVector2));
                        
                        // Break out at destructable
                        if (_tileType == Tile.Destructable)
                            break;
                    }

                    // Break out at a wall
                    if (_tileType == Tile.Wall)
                        break;
                }
            }
        }

        /// <summary>
        /// Classifies the tile at an explosion point by exact comparison with tile centres: bricks
        /// first, then walls, then bombs, otherwise Empty. The point must be an exact tile centre,
        /// like the ones doExplosion builds by whole-tile steps from a bomb centre.
        /// </summary>
        private Tile breakSomething(Vector2 _explosionVector)
        {
            // Check Destructable Tiles
            for (int j = 0; j < destructableBricks.Count; j++)
            {
                float tileOffsetX = destructableBricks[j].X * (_tileMap.tileWidth) + (_tileMap.tileWidth * 0.5f);
                float tileOffsetY = destructableBricks[j].Y * (_tileMap.tileHeight) + (_tileMap.tileHeight * 0.5f);

                Vector2 _destructableBrick = new Vector2(tileOffsetX, tileOffsetY);

                // A hit destroys the brick entity at that centre, removes the brick from the
                // shared list and may drop a pickup there; returning at once leaves the index loop
                // right after the removal.
                if (_explosionVector == _destructableBrick)
                {
                    // Check Bricks Entities
                    foreach (Entity _entity in entities.entitiesWithTag(tagBrick))
                        if (_entity.position == _destructableBrick)
                            _entity.destroy();

                    destructableBricks.Remove(destructableBricks[j]);

                    collectionDropper(_destructableBrick);

                    return Tile.Destructable;
                }
            }

            // Check Walls
            foreach (Point _wall in walls)
            {
                float tileOffsetX = _wall.X * (_tileMap.tileWidth) + (_tileMap.tileWidth * 0.5f);
                float tileOffsetY = _wall.Y * (_tileMap.tileHeight) + (_tileMap.tileHeight * 0.5f);

                Vector2 _wallCheckVector = new Vector2(tileOffsetX, tileOffsetY);

                if (_explosionVector == _wallCheckVector)
                    return Tile.Wall;
            }

            // Check Entities
            foreach (Entity _bomb in entities.entitiesWithTag(tagBomb))
            {
                // Zeroing the matching ticker makes the do-while in update detonate this bomb
                // within the same frame.
                if (_explosionVector == _bomb.position)
                {
                    foreach (BombTicker _bombTimer in bombsTicking)
                    {
                        if (_bomb.position == _bombTimer.position)
                            _bombTimer.timer = 0;
                    }
                    return Tile.Bomb;
                }
            }

            return Tile.Empty;
        }

        private void collectionDropper(Vector2 _destructableBrickVector)
        {
            // A first draw of 0 drops a pickup; the second draw selects one of the seven kinds in
            // cases 0 through 6.
            int _dropCollectable = random.Next(0, 2);
            if (_dropCollectable == 0)
            {
                string _collectableName;

                int dropper = random.Next(0, 7);
                switch (dropper)
                {
                    case 0:
                        {
                            // Each case adds a ticker to collectables and, through the overload
                            // below, an entity of the same name; the running number appended to
                            // the name keeps it unique.
                            _collectableName = "Collectable-Less-Bombs" + _collectableNumber;
                            _collectableNumber++;
                            collectables.Add(new CollectableLessBombs(_collectableName, collectableTime, _destructableBrickVector));
                            Texture2D _lessBombs = content.Load<Texture2D>("Graphics/Collectables/collectable_LessBombs");
                            collectionDropper(_collectableName, _destructableBrickVector, _lessBombs);
                            break;
                        }
                    case 1:
                        {
                            _collectableName = "Collectable-Less-Bombs" + _collectableNumber;
                            _collectableNumber++;
                            collectables.Add(new CollectableLessFire(_collectableName, collectableTime, _destructableBrickVector));
                            Texture2D _lessFire = content.Load<Texture2D>("Graphics/Collectables/collectable_LessFire");
                            collectionDropper(_collectableName, _destructableBrickVector, _lessFire);
                            break;
                        }
                    case 2:
                        {
                            _collectableName = "Collectable-Less-Bombs" + _collectableNumber;
                            _collectableNumber++;
                            collectables.Add(new CollectableLessSpeed(_collectableName, collectableTime, _destructableBrickVector));
                            Texture2D _lessSpeed = content.Load<Texture2D>("Graphics/Collectables/collectable_LessSpeed");
                            collectionDropper(_collectableName, _destructableBrickVector, _lessSpeed);
                            break;
                        }
                    case 3:
                        {
                            _collectableName = "Collectable-Less-Bombs" + _collectableNumber;
                            _collectableNumber++;
                            collectables.Add(new CollectableMoreBombs(_collectableName, collectableTime, _destructableBrickVector));
                            Texture2D _moreBombs = content.Load<Texture2D>("Graphics/Collectables/collectable_MoreBombs");
                            collectionDropper(_collectableName, _destructableBrickVector, _moreBombs);
                            break;
                        }
                    case 4:
                        {
                            _collectableName = "Collectable-Less-Bombs" + _collectableNumber;
                            _collectableNumber++;
                            collectables.Add(new CollectableMoreFire(_collectableName, collectableTime, _destructableBrickVector));
                            Texture2D _moreFire = content.Load<Texture2D>("Graphics/Collectables/collectable_MoreFire");
                            collectionDropper(_collectableName, _destructableBrickVector, _moreFire);
                            break;
                        }
                    case 5:
                        {
                            _collectableName = "Collectable-Less-Bombs" + _collectableNumber;
                            _collectableNumber++;
                            collectables.Add(new CollectableMoreSpeed(_collectableName, collectableTime, _destructableBrickVector));
                            Texture2D _moreSpeed = content.Load<Texture2D>("Graphics/Collectables/collectable_MoreSpeed");
                            collectionDropper(_collectableName, _destructableBrickVector, _moreSpeed);
                            break;
                        }
                    case 6:
                        {
                            _collectableName = "Collectable-Less-Bombs" + _collectableNumber;
                            _collectableNumber++;
                            collectables.Add(new CollectableReset(_collectableName, collectableTime, _destructableBrickVector));
                            Texture2D _reset = content.Load<Texture2D>("Graphics/Collectables/collectable_Reset");
                            collectionDropper(_collectableName, _destructableBrickVector, _reset);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Creates the tagged pickup entity; update finds it by tag and name both when it is picked
        /// up and when it expires.
        /// </summary>
        private void collectionDropper(string _name, Vector2 _vector2, Texture2D _texture2D)
        {
            Entity _collectableEntity = createEntity(_name, _vector2);
            _collectableEntity.tag = tagCollectable;

            // Attach the collectable's texture
            Sprite _collectableTexture = new Sprite(_texture2D);
            _collectableTexture.renderLayer = 0;
            _collectableEntity.addComponent(_collectableTexture);
        }
    }
}
