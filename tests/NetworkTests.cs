/*
 * Checks the join handshake between Level1 and a local GameServer, and how a bomb sent by another
 * client plays out here. Console output is captured for the first test.
 */
using Microsoft.Xna.Framework;
using Nez;
using NezBomber.Server;
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using static NezBomber.NezBomber;
using static NezBomber.Tests.Play;

namespace NezBomber.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void joiningWaitsForEveryPlayerAndGivesEachItsNumber()
        {
            server(2);
            TextWriter _console = Console.Out;
            StringWriter _printed = new StringWriter();
            Console.SetOut(_printed);
            try
            {
                Task _opened = openLevel();
                // A two-player server holds the level's join until a second client joins.
                Assert.False(_opened.Wait(1500));

                var (_startLocations, _bricks, _clientSetup) = join();
                _opened.Wait();
                // The level joined first as client 0 at pixel (24,24), the corner of tile (1,1),
                // so the later join gets 1.
                Assert.Equal(1, _clientSetup.clientNumber);
                Assert.Equal(2, _startLocations.spawns.Count);
                Assert.Contains("Players client number is: 0", _printed.ToString());
                Assert.Contains("number of players are : 2", _printed.ToString());
                Assert.Contains("Client Players start location is : {X:24 Y:24}", _printed.ToString());
                Assert.Equal(_bricks.bricksToDraw.FindAll(_flag => _flag == 1).Count, destructableBricks.Count);
            }
            finally
            {
                Console.SetOut(_console);
            }
        }

        [Fact]
        public void anotherPlayersBombTicksHereAndGoesOff()
        {
            server(2, noBricks);
            bombTime = 1;
            join();
            openLevel().Wait();

            send(new NewBomb(new Point(5, 1)), false);
            // The bomb still ticks at 2.6 s and is gone by 3.6 s. Its power-2 fire spans (3,1) to
            // (7,1) and down to (5,3).
            seconds(2.6);
            Assert.Equal(points(5, 1), tiles(bombsTicking));
            Assert.Contains(Core.scene.entities.entitiesWithTag(tagBomb), _bomb => _bomb.position == centre(5, 1));

            seconds(1);
            Assert.Empty(bombsTicking);
            Assert.Equal(points(5, 1, 3, 1, 4, 1, 6, 1, 7, 1, 5, 2, 5, 3), tiles(burningTiles));
        }
    }
}
