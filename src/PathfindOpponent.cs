/*
 * Moves player sprites across the tile map along breadth-first paths driven by move messages. Each
 * update takes at most one PlayerPosition from NezBomber.moves and sets the start tile, end tile
 * and client number from it. The path over the Walls layer and NezBomber.destructableBricks is
 * rebuilt only when the target changes. The sprite in NezBomber.players[clientNumber] then steers
 * toward the next tile centre, with a walk animation chosen and flipped by tile offset. render is
 * empty, so nothing is drawn here.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.Pathfinding;
using Nez.Sprites;
using Nez.Tiled;
using System.Collections.Generic;

namespace NezBomber
{
    public class PathfindOpponent : RenderableComponent, IUpdatable
    {
        #region Fields

        // our grid
        private UnweightedGridGraph _gridGraph;
        /// <summary>
        /// Last target searched for. It starts at Point.Zero, so a first move whose end is tile
        /// (0,0) runs no search.
        /// </summary>
        private Point _lastEnd = Point.Zero;
        private List<Point> _breadthSearchPath;
        private TiledTileLayer _layer;
        private Point _start;
        private Point _end;
        private TiledMap _tileMap;

        /// <summary>
        /// Tile the sprite was last heading to, used to drop the first entry of a freshly searched
        /// path.
        /// </summary>
        private Point _nextTile;

        private Actor _walkDirection;
        private int clientNumber;

        public override float width
        {
            get
            {
                return 1000f;
            }
        }
        public override float height
        {
            get
            {
                return 1000f;
            }
        }

        #endregion Fields

        #region Constructors

        public PathfindOpponent(TiledMap tilemap, int _clientNumber)
        {
            _tileMap = tilemap;

            _layer = tilemap.getLayer<TiledTileLayer>("Walls");
            clientNumber = _clientNumber;
        }

        #endregion Constructors

        #region Methods

        void IUpdatable.update()
        {
            if (NezBomber.moves.Count > 0)
            {
                Library.PlayerPosition move = NezBomber.moves[0];
                NezBomber.moves.RemoveAt(0);
                this._start = new Point(move.startX, move.startY);
                this._end = new Point(move.endX, move.endY);
                this.clientNumber = move.clientNumber;

                // The search is skipped when start equals end or the target is unchanged, so
                // repeated moves to the same end keep the current path.
                if (_start != _end && _end != _lastEnd)
                {
                    _gridGraph = new UnweightedGridGraph(_tileMap, _layer, NezBomber.destructableBricks);
                    _breadthSearchPath = _gridGraph.search(_start, _end);
                }
                _lastEnd = _end;

                // A new path begins at the start tile; when its second tile is the one already
                // being walked to, dropping the first entry keeps the sprite from turning back.
                if (_breadthSearchPath != null && _breadthSearchPath.Count >= 2)
                    if (_breadthSearchPath[1] == _nextTile)
                        _breadthSearchPath.Remove(_breadthSearchPath[0]);
            }
            // clientNumber is whatever the last dequeued move set, and it indexes
            // NezBomber.players directly.
            var position = NezBomber.players[clientNumber].anim.transform.localPosition;
            Vector2 _destination = position;

            if (_breadthSearchPath != null)
            {
                for (var i = 0; i < _breadthSearchPath.Count; i++)
                {
                    // Tile centre in pixels: with 16-pixel tiles, tile (3,2) maps to (56,40).
                    var x = _breadthSearchPath[i].X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                    var y = _breadthSearchPath[i].Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;
                    var tilePos = new Vector2(x, y);

                    // A tile within 2 pixels counts as reached and is removed. The break leaves
                    // _destination at the current position for this frame, so the idle branch
                    // below runs.
                    if (Vector2.Distance(position, tilePos) < 2)
                    {
                        _breadthSearchPath.Remove(_breadthSearchPath[i]);
                        break;
                    }

                    // Otherwise the first remaining tile becomes the target.
                    if (Vector2.Distance(position, tilePos) != 0)
                    {
                        _destination = tilePos;
                        _nextTile = _breadthSearchPath[i];
                        break;
                    }
                }
            }
            
            if (_destination != position)
            {
                var direction = _destination - position;
                direction.Normalize();
                // Determine walking direction
                Point currentTile = _tileMap.worldToTilePosition(position, true);
                Point destTile = _tileMap.worldToTilePosition(_destination, true);
                // The offset is current minus destination, so x = -1 means the target lies one
                // tile to the right, as with current (4,2) and destination (5,2). x is tested
                // before y, and any other offset keeps the previous direction.
                Point tileDiff = currentTile - destTile;
                var x = tileDiff.X;
                var y = tileDiff.Y;
                if (x == -1)
                {
                    _walkDirection = Actor.WalkRight;
                    NezBomber.players[clientNumber].anim.flipX = true;
                }

                else if (x == 1)
                {
                    _walkDirection = Actor.WalkLeft;
                    NezBomber.players[clientNumber].anim.flipX = false;
                }
                else if (y == 1)
                    _walkDirection = Actor.WalkUp;
                else if (y == -1)
                    _walkDirection = Actor.WalkDown;

                // play animation
                if (!NezBomber.players[clientNumber].anim.isAnimationPlaying(_walkDirection))
                {
                    NezBomber.players[clientNumber].anim.play(_walkDirection, 0);
                }

                // Step length is moveSpeed times frame time; at the default 40 and a frame of
                // 0.016 seconds it moves 0.64 pixels.
                NezBomber.players[clientNumber].anim.transform.position += direction * NezBomber.players[clientNumber].moveSpeed * Time.deltaTime;
            }

            else
            {
                // With no target, the current walk animation is reset to frame 0 and stopped,
                // leaving the sprite idle and facing its last direction.
                NezBomber.players[clientNumber].anim.play(_walkDirection, 0);
                NezBomber.players[clientNumber].anim.stop();
            }


        }

        public override void render(Graphics graphics, Camera camera) { }
    }

    #endregion Methods
}
