/*
 * Moves the local player along a tile path chosen by left-clicking, and draws that path. On a
 * click, update converts the player's and the mouse's world positions to tile points and searches
 * a grid graph built from the Walls layer plus the shared destructable bricks and bomb points.
 * Every frame it walks toward the first path tile not yet within two pixels of the player, sets
 * the walk animation and horizontal flip from the tile step, and removes tiles as they are
 * reached. render draws a small dot near each remaining tile's centre.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.AI.Pathfinding;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using Nez;

namespace NezBomber
{
	public class Pathfinder : RenderableComponent, IUpdatable
    {
        /// <summary>
        /// The bounds used for visibility checks are a fixed 1000 by 1000, not the path's extent.
        /// </summary>
        public override float width
        {
            get { return 1000; }
        }
        public override float height
        {
            get { return 1000; }
        }

        UnweightedGridGraph _gridGraph;
        List<Point> _breadthSearchPath;
        TiledTileLayer _layer;
		Point _start;
        /// <summary>
        /// End tile of the previous click, used to skip a repeat search for the same target.
        /// </summary>
        Point _lastEnd = Point.Zero;
		Point _end;
		TiledMap _tileMap;
        /// <summary>
        /// Tile the player is currently walking toward, compared on later clicks against the path's
        /// second tile.
        /// </summary>
        Point _nextTile;

        public Pathfinder(TiledMap tilemap, Entity _localPlayer)
        {
            _tileMap = tilemap;
            // Cached once; each later search builds its graph from this layer.
            _layer = tilemap.getLayer<TiledTileLayer>("Walls");
        }

        void IUpdatable.update()
        {
            if (Input.leftMouseButtonPressed && !NezBomber.isLocalPlayerDead)
            {
                _start = _tileMap.worldToTilePosition(NezBomber.localPlayer_Animation.transform.position, true);
                _end = _tileMap.worldToTilePosition(Input.mousePosition, true);
                // Only search again when the click is off the player's own tile and differs from
                // the last click or the last search found no path, so re-clicking the same tile
                // keeps the path.
                if (_start != _end && (_end != _lastEnd || _breadthSearchPath == null))
                {
                    // The graph is rebuilt on each search so the bricks and bombs present at that
                    // moment block the path.
                    _gridGraph = new UnweightedGridGraph(_tileMap, _layer, NezBomber.destructableBricks, NezBomber.bombPoints);
                    _breadthSearchPath = _gridGraph.search(_start, _end);
                }
                _lastEnd = _end;

                // A fresh path starts at the player's own tile; if the player is already heading
                // to the second tile, the first is dropped so the player does not turn back to the
                // centre of the tile it is leaving.
                if (_breadthSearchPath != null && _breadthSearchPath.Count >= 2)
                {
                    if (_breadthSearchPath[1] == _nextTile)
                        _breadthSearchPath.Remove(_breadthSearchPath[0]);
                }
            }

            Vector2 playerPosition_Vec = NezBomber.localPlayer_Animation.transform.position;

            Vector2 moveTarget = playerPosition_Vec;
            if (_breadthSearchPath != null && !NezBomber.isLocalPlayerDead)
            {
                for (int i = 0; i < _breadthSearchPath.Count; i++)
                {
                    // Tile centre in world space, e.g. tile X 3 with tile width 16 gives 3 * 16 +
                    // 8 = 56.
                    float pathX = _breadthSearchPath[i].X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                    float pathY = _breadthSearchPath[i].Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;

                    Vector2 pathPointVector = new Vector2(pathX, pathY);

                    // Within 2 pixels counts as reached: the tile is removed and the loop ends
                    // with no target, so the player stands in the idle pose for this frame.
                    if (Vector2.Distance(playerPosition_Vec, pathPointVector) < 2)
                    {
                        _breadthSearchPath.Remove(_breadthSearchPath[i]);
                        break;
                    }
                    else if (Vector2.Distance(playerPosition_Vec, pathPointVector) == 0)
                    {
						//position reached, don't move
						continue;
					}
					else
					{
						// The first tile not yet reached becomes the target.
						moveTarget = pathPointVector;
						_nextTile = _breadthSearchPath[i];
						break;
					}

                }
            }

            // moveTarget equals the player position when there is nothing to walk to.
            if (moveTarget != playerPosition_Vec)
            {
                Vector2 direction = moveTarget - playerPosition_Vec;
                direction.Normalize();

                Point currentPosition = _tileMap.worldToTilePosition(playerPosition_Vec, true);

                Point nextPosition = _tileMap.worldToTilePosition(moveTarget, true);
                // Current minus next tile gives the step, e.g. (5,4) to (6,4) gives X -1, walking
                // right with the sprite flipped; (5,4) to (5,3) gives Y 1, walking up. While the
                // target lies in the player's own tile the step is zero and the direction is left
                // unchanged.
                Point lastMove = currentPosition - nextPosition;
                if (lastMove.X == -1)
                {
                    NezBomber.walkDirection = Actor.WalkRight;
                    NezBomber.localPlayer_Animation.flipX = true;
                }
                else if (lastMove.X == 1)
                {
                    NezBomber.walkDirection = Actor.WalkLeft;
                    NezBomber.localPlayer_Animation.flipX = false;
                }
                else if (lastMove.Y == 1)
                {
                    NezBomber.walkDirection = Actor.WalkUp;
                }
                else if (lastMove.Y == -1)
                {
                    NezBomber.walkDirection = Actor.WalkDown;
                }

                // The animation is set only when it changes so its frames keep advancing instead
                // of restarting each frame.
                if (!NezBomber.localPlayer_Animation.isAnimationPlaying(NezBomber.walkDirection))
                    NezBomber.localPlayer_Animation.currentAnimation = NezBomber.walkDirection;
                   
                // Normalized direction times speed times frame time gives frame-rate independent
                // movement.
                NezBomber.localPlayer_Animation.transform.position += direction * NezBomber.moveSpeed * Time.deltaTime;
            } else {
                // With nothing to walk to, showing frame 0 and stopping leaves the player in an
                // idle pose facing the last direction.
                NezBomber.localPlayer_Animation.play(NezBomber.walkDirection, 0);
                NezBomber.localPlayer_Animation.stop();
            }
        }

        public override void render(Graphics graphics, Camera camera)
        {
            if (_breadthSearchPath != null && !NezBomber.isLocalPlayerDead)
            {
                foreach (var p in _breadthSearchPath)
                {
                    float x = p.X * _tileMap.tileWidth + _tileMap.tileWidth * 0.5f;
                    float y = p.Y * _tileMap.tileHeight + _tileMap.tileHeight * 0.5f;
                    // Each dot is drawn 2 pixels right of and below the tile centre, with size 4.
                    graphics.batcher.drawPixel(x + 2, y + 2, Color.AntiqueWhite, 4);
                }
            }
        }
    }
}
