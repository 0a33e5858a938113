/*
 * Drives Level1 against a local GameServer through the shared Play helpers, checking the drawn
 * map, click-to-walk paths, bombs, explosions, power-ups and death. Each test first calls server,
 * directly or through openAlone, which resets the game's static state; with two players a join
 * must come before openLevel().Wait() or the level keeps waiting. Time passes only through frames
 * and seconds at 60 frames a second, and positions are checked as tile centres, x * 24 + 12.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using NezBomber.Server;
using System.Linq;
using Xunit;
using static NezBomber.NezBomber;
using static NezBomber.Tests.Play;

namespace NezBomber.Tests
{
    public class LevelTests
    {
        static void openAlone(int _bricks)
        {
            // With one player the level's own connection completes the game, so Wait returns
            // without a join.
            server(1, _bricks);
            openLevel().Wait();
        }

        static void teleport(int x, int y)
        {
            localPlayer_Animation.entity.position = centre(x, y);
        }

        #region ## LEVEL DRAWN ##

        [Fact]
        public void levelKeepsTheWallsDrawsTheFlaggedBricksAndPutsEachPlayerAtItsSpawn()
        {
            server(2);
            // The joined client connects first and takes the spawn at (1,1), so the local player
            // gets (19,1).
            var (_, _bricks, _) = join();
            openLevel().Wait();

            TiledMap _map = Core.content.Load<TiledMap>("Maps/level1");
            // Counts the non-null tiles of the 21 by 21 Walls layer, where index i is column i %
            // 21 and row i / 21; for example, i = 23 is (2,1).
            Assert.Equal(Enumerable.Range(0, 21 * 21).Count(i => _map.getLayer<TiledTileLayer>("Walls").getTile(i % 21, i / 21) != null), walls.Count);
            // Keeps Destructables object i only where bricksToDraw[i] is 1, and turns its pixel
            // position into a tile by dividing by 24.
            Point[] _flagged = _map.getObjectGroup("Destructables").objects.Where((_object, i) => _bricks.bricksToDraw[i] == 1).Select(_object => new Point(_object.x / 24, _object.y / 24)).ToArray();
            Assert.Equal(_flagged, destructableBricks);
            // Only entities named brick are compared, because the Tombstone carries the same tag.
            Assert.Equal(_flagged.Select(_tile => centre(_tile.X, _tile.Y)), Core.scene.entities.entitiesWithTag(tagBrick).Where(_entity => _entity.name.StartsWith("brick")).Select(_entity => _entity.position));

            Assert.Equal(new Point(19, 1), playerTile());
            Assert.Equal(centre(1, 1), connectedPlayer_Animation.entity.position);
        }

        #endregion

        #region ## WALK ##

        [Fact]
        public void playerWalksThePathRoundTheWallsAtItsSpeed()
        {
            // with a challenger on the map, which must not walk the local player too
            server(2, noBricks);
            join();
            openLevel().Wait();
            click(centre(17, 3), 1);

            seconds(1);
            // 468 is the centre of column 19. Y starts at 36, and 20 pixels a second down gives
            // about 56; the range allows for frame timing.
            Assert.Equal(468, localPlayer_Animation.entity.position.X);
            Assert.InRange(localPlayer_Animation.entity.position.Y, 50, 58);
            Assert.True(localPlayer_Animation.isAnimationPlaying(Actor.WalkDown));

            // Going down two tiles, 48 pixels, takes 2.4 s, so by 3 s the walk has turned left.
            // The last 48 pixels end near 4.8 s, within the 5.5 s checked.
            seconds(2);
            Assert.True(localPlayer_Animation.isAnimationPlaying(Actor.WalkLeft));
            Assert.False(localPlayer_Animation.flipX);
            seconds(2.5);
            Assert.Equal(new Point(17, 3), playerTile());
        }

        [Fact]
        public void clickOnAWallABrickOrTheOwnTileFindsNoWay()
        {
            openAlone(allBricks);
            // (2,2) is a wall, (4,1) is a brick in the all-bricks map and (1,1) is the player's
            // own spawn.
            foreach (Point _tile in new[] { new Point(2, 2), new Point(4, 1), new Point(1, 1) })
            {
                click(centre(_tile.X, _tile.Y), 1);
                seconds(0.5);
                Assert.Equal(centre(1, 1), localPlayer_Animation.entity.position);
            }
        }

        #endregion

        #region ## BOMBS ##

        [Fact]
        public void rightClickDropsATickingBombThatTheServerHandsOn()
        {
            server(2);
            join();
            openLevel().Wait();

            // Button 3 drops the bomb on the player's tile, (19,1), and not at the clicked point,
            // using up the single starting bomb.
            click(centre(9, 9), 3);
            Assert.Equal(0, localPlayerBombs);
            Assert.Equal(points(19, 1), tiles(bombsTicking));
            Entity _bomb = Assert.Single(Core.scene.entities.entitiesWithTag(tagBomb));
            Assert.Equal(centre(19, 1), _bomb.position);
            Assert.Contains(new Point(19, 1), bombPoints);

            // Another client asking for new bombs is answered with the one just dropped.
            NewBomb _handedOn = Assert.IsType<NewBomb>(send(new CheckForNewBomb(), true));
            Assert.Equal(new Point(19, 1), new Point(_handedOn.x, _handedOn.y));
        }

        [Fact]
        public void noSecondBombOnATileAndNoneWhenNoneIsLeft()
        {
            openAlone(noBricks);
            localPlayerBombs = 2;
            click(centre(9, 9), 3);
            // The second click is on the same tile, so it neither adds a bomb nor spends one.
            click(centre(9, 9), 3);
            Assert.Single(bombsTicking);
            Assert.Equal(1, localPlayerBombs);

            localPlayerBombs = 0;
            // A fresh tile shows that the empty count alone blocks the drop.
            teleport(3, 1);
            click(centre(9, 9), 3);
            Assert.Single(bombsTicking);
        }

        #endregion

        #region ## EXPLOSION ##

        [Fact]
        public void bombGoesOffAfterItsTimeAndBurnsUpToTheFirstBrick()
        {
            openAlone(allBricks);
            firePower = 3;
            click(centre(9, 9), 3);
            teleport(3, 2);

            // 3.8 s falls short of the 4 s bombTime; 0.3 s more passes it.
            seconds(3.8);
            Assert.Empty(burningTiles);
            seconds(0.3);
            // Fire power 3 reaches three tiles right and down from (1,1). The brick at (4,1) is
            // the third tile, so it burns and breaks, while (5,1) behind it stays.
            Assert.Equal(points(1, 1, 2, 1, 3, 1, 4, 1, 1, 2, 1, 3, 1, 4), tiles(burningTiles));
            Assert.DoesNotContain(new Point(4, 1), destructableBricks);
            Assert.Contains(new Point(5, 1), destructableBricks);
            Assert.Equal(1, localPlayerBombs);

            seconds(2.5);
            Assert.Empty(burningTiles);
            Assert.Empty(Core.scene.entities.entitiesWithTag(tagExplosion));
        }

        [Fact]
        public void wallStopsTheFireAndABombInItGoesOffAtOnce()
        {
            openAlone(allBricks);
            localPlayerBombs = 2;
            // Set before each click, so the bomb at (2,1) ticks 1 s and the one at (3,1) ticks 30
            // s.
            bombTime = 1;
            teleport(2, 1);
            click(centre(9, 9), 3);
            bombTime = 30;
            teleport(3, 1);
            click(centre(9, 9), 3);
            teleport(5, 3);

            // Only the first bomb's time runs out. Its fire reaches (3,1) and sets that bomb off,
            // whose fire breaks (3,2). Downward from (2,1), the wall at (2,2) stops the fire, so
            // (2,3) keeps its brick.
            seconds(1);
            Assert.Empty(bombsTicking);
            Assert.DoesNotContain(new Point(3, 2), destructableBricks);
            Assert.Contains(new Point(2, 3), destructableBricks);
            Assert.DoesNotContain(new Point(2, 2), tiles(burningTiles));
        }

        #endregion

        #region ## POWER-UPS ##

        /// <summary>
        /// A bomb at the spawn breaks the bricks at (4,1) and (1,4), each dropping a power-up of
        /// the kind given, which vanishes after a second.
        /// </summary>
        static void breakTwoBricks(int _kind)
        {
            openAlone(allBricks);
            // Rolls answers 0 and then _kind in turn, so the dropped power-ups are of the given
            // kind.
            NezBomber.random = new Rolls(0, _kind);
            firePower = 3;
            // Short times let the bomb go off, burn out and drop power-ups within the 0.5 s below.
            bombTime = 0.2;
            burnTime = 0.2;
            collectableTime = 1;
            click(centre(9, 9), 3);
            teleport(3, 2);
            seconds(0.5);
        }

        [Fact]
        public void brokenBrickDropsAPowerUpThatIsTakenOrVanishes()
        {
            breakTwoBricks(5);
            Assert.Equal(points(4, 1, 1, 4), tiles(collectables));

            teleport(4, 1);
            // Two frames give the game an update to pick up the power-up; kind 5 raises moveSpeed
            // from 20 to 60.
            frames(2);
            Assert.Equal(60, moveSpeed);
            Assert.Equal(points(1, 4), tiles(collectables));

            seconds(1);
            Assert.Empty(Core.scene.entities.entitiesWithTag(tagCollectable));
        }

        [Theory]
        [InlineData(0, 1, 1, 2, 20, 1, 1, 2, 20)]
        [InlineData(1, 1, 5, 1, 20, 1, 5, 1, 20)]
        [InlineData(2, 1, 5, 2, 40, 1, 5, 2, 40)]
        [InlineData(3, 5, 5, 2, 20, 5, 5, 2, 20)]
        [InlineData(4, 1, 5, 5, 20, 1, 5, 5, 20)]
        [InlineData(5, 1, 5, 2, 160, 1, 5, 2, 160)]
        [InlineData(6, 3, 5, 4, 120, 1, 5, 2, 80)]
        public void powerUpsKeepTheirCapsOrReset(int _kind, int _bombs, int _maxBombs, int _fire, int _speed, int _bombsAfter, int _maxBombsAfter, int _fireAfter, int _speedAfter)
        {
            // Rows 0 to 5 set stats that the pick-up must leave unchanged. Row 6 expects bombs 3,
            // fire 4 and speed 120 to become 1, 2 and 80.
            breakTwoBricks(_kind);

            localPlayerBombs = _bombs;
            maxLocalPlayerBombs = _maxBombs;
            firePower = _fire;
            moveSpeed = _speed;
            teleport(4, 1);
            frames(2);
            Assert.Equal((_bombsAfter, _maxBombsAfter, _fireAfter, _speedAfter), (localPlayerBombs, maxLocalPlayerBombs, firePower, moveSpeed));
        }

        #endregion

        #region ## DEATH ##

        [Fact]
        public void playerInTheFireDiesAndLeavesATombstone()
        {
            openAlone(noBricks);
            bombTime = 0.5;
            click(centre(9, 9), 3);
            // a walk still under way when the fire reaches the player
            click(centre(5, 1), 1);
            // At speed 20 the player has moved only about 10 pixels and is still on (1,1) when the
            // fire, at default power 2, arrives.
            seconds(0.6);

            Assert.True(isLocalPlayerDead);
            // The dead player's entity sits at the origin, and a Tombstone marks the tile where it
            // died.
            Assert.Equal(Vector2.Zero, localPlayer_Animation.entity.position);
            Assert.Contains(Core.scene.entities.entitiesWithTag(tagBrick), _entity => _entity.name == "Tombstone" && _entity.position == centre(1, 1));

            // After death, neither a walk nor a bomb is accepted.
            click(centre(3, 1), 1);
            click(centre(9, 9), 3);
            seconds(0.5);
            Assert.Equal(Vector2.Zero, localPlayer_Animation.entity.position);
            Assert.Empty(bombsTicking);
        }

        #endregion
    }
}
