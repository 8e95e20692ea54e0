/*
 * Moves this client's player along a breadth-first path toward the tile clicked with the mouse,
 * and draws the remaining path as dots. A click while the player is alive sends the start and end
 * tiles over the shared stream, then rebuilds the path on a grid that includes the destructable
 * bricks when the target changed. Every frame the first path tile is the waypoint: near its centre
 * it is dropped, otherwise the player steps toward it and the walk animation follows the tile
 * offset.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.AI.Pathfinding;
using Nez.Sprites;
using Nez.Tiled;
using NezBomber.Library;


namespace NezBomber
{
    public class Pathfinder : RenderableComponent, IUpdatable
    {

        private Point _lastEnd = Point.Zero;
        private UnweightedGridGraph _gridGraph;
        private List<Point> _breadthSearchPath;
        private TiledTileLayer _layer;
        private Point _start, _end;
        private TiledMap _tileMap;
        private Point _nextTile;
        private Actor _walkDirection;
        private int clientNumber;
        /// <summary>
        /// Fixed 1000 by 1000 size reported as this component's render bounds.
        /// </summary>
        public override float width => 1000f;
        public override float height => 1000f;
       

        public Pathfinder(TiledMap tilemap, int _clientNumber)
        {
            _tileMap = tilemap;
            _layer = tilemap.getLayer<TiledTileLayer>("Walls");
            clientNumber = _clientNumber;
        }


        void IUpdatable.update()
        {

            if (Input.leftMouseButtonPressed && NezBomber.players[clientNumber].status == Status.Alive)
            {
                // Calculate pathfining

                _start = _tileMap.worldToTilePosition(NezBomber.players[clientNumber].anim.transform.position);
                _end = _tileMap.worldToTilePosition(Input.mousePosition);





                // Send postions to the other client!


                // --------------Binary Format--------------

                PlayerPosition playerPosition = new PlayerPosition(_start, _end, NezBomber.clientSetup.clientNumber);
                // Sent on every click, even when start equals end or the target is unchanged.
                NezBomber.bfmt.Serialize(NezBomber.stream, playerPosition);

                // -----------------------------------------



                if (_start != _end && _end != _lastEnd)
                {
                    _gridGraph = new UnweightedGridGraph(_tileMap, _layer, NezBomber.destructableBricks);
                    _breadthSearchPath = _gridGraph.search(_start, _end);

                }


                _lastEnd = _end;
                // If the path's second tile is the one the player is already heading to, its first
                // entry, the tile just left, is dropped so the player does not turn back to its
                // centre.
                if (_breadthSearchPath != null && _breadthSearchPath.Count >= 2 && _breadthSearchPath[1] == _nextTile)
                    _breadthSearchPath.Remove(_breadthSearchPath[0]);

            }


            var playerPos = NezBomber.players[clientNumber].anim.transform.position;
            var destination = playerPos;





            if (_breadthSearchPath != null)
            {

                for (var i = 0; i < _breadthSearchPath.Count; i++)
                {
                    // Tile centre in world space, e.g. tile (3,2) with 16-pixel tiles gives
                    // (56,40).
                    var xPos = _breadthSearchPath[i].X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                    var yPos = _breadthSearchPath[i].Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;

                    var tilePos = new Vector2(xPos, yPos);


                    // Reaching a waypoint removes it and leaves destination unchanged, so this
                    // frame falls through to the stop branch.
                    if (Vector2.Distance(playerPos, tilePos) < 2f)
                    {
                        _breadthSearchPath.Remove(_breadthSearchPath[i]);
                        break;
                    }
                    else if (Vector2.Distance(playerPos, tilePos) != 0f)
                    {
                        destination = tilePos;
                        _nextTile = _breadthSearchPath[i];
                        break;
                    }
                }
            }

            if (destination != playerPos)
            {
                var direction = destination - playerPos;
                direction.Normalize();

                var currentTilePos = _tileMap.worldToTilePosition(playerPos);
                var nextTilePos = _tileMap.worldToTilePosition(destination);
                // Current minus next tile: an X of -1 means the next tile lies to the right, a Y
                // of 1 means it lies above; a zero difference keeps the previous direction.
                var tilePosDiff = currentTilePos - nextTilePos;


                if (tilePosDiff.X == -1)
                {
                    _walkDirection = Actor.WalkRight;
                    NezBomber.players[clientNumber].anim.flipX = true;
                    
                }
                else if (tilePosDiff.X == 1)
                {
                    _walkDirection = Actor.WalkLeft;
                    NezBomber.players[clientNumber].anim.flipX = false;
                    
                }
                else if (tilePosDiff.Y == 1)
                {
                    _walkDirection = Actor.WalkUp;
                }
                else if (tilePosDiff.Y == -1)
                {
                    _walkDirection = Actor.WalkDown;
                }
            

                // Playing only when not already running keeps the animation from restarting every
                // frame.
                if (!NezBomber.players[clientNumber].anim.isAnimationPlaying(_walkDirection))
                {
                    NezBomber.players[clientNumber].walkDir = _walkDirection;
                    NezBomber.players[clientNumber].anim.play(_walkDirection);
                }

                // Unit direction times speed times elapsed seconds keeps movement independent of
                // frame rate.
                NezBomber.players[clientNumber].anim.transform.position += direction * NezBomber.players[clientNumber].moveSpeed * Time.deltaTime;
            }
            else
            {

                // Playing then stopping the last walk animation leaves an idle player on that
                // stopped animation.
                NezBomber.players[clientNumber].anim.play(_walkDirection);
                NezBomber.players[clientNumber].anim.stop();
            }
        }

        public override void render(Graphics graphics, Camera camera)
        {
            if (_breadthSearchPath != null && NezBomber.players[clientNumber].status == Status.Alive)
            {


                foreach (var tile in _breadthSearchPath)
                {
                    var xPos = tile.X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                    var yPos = tile.Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;

                    // Each remaining path tile is drawn as a 4-pixel dot offset 2 pixels from its
                    // centre.
                    graphics.batcher.drawPixel(xPos + 2, yPos + 2, Color.AntiqueWhite, 4);
                }
            }
        }
    }
}
