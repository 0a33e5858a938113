/*
 * Starts the game once and checks its window, first scene and colour, then clicks a fresh Menu
 * until its button opens Level1.
 */
using Microsoft.Xna.Framework;
using Nez;
using Xunit;
using static NezBomber.Tests.Play;

namespace NezBomber.Tests
{
    public class MenuTests
    {
        [Fact]
        public void programStartsAtTheGrayMenuWhoseButtonOpensLevel1()
        {
            server(1);
            // 1008 is 21 tiles of 24 pixels, doubled.
            Assert.Equal(new Point(1008, 1008), game().Window.ClientBounds.Size);
            Assert.IsType<Menu>(firstScene);
            Assert.Equal(Color.Gray, firstScene.clearColor);

            run(() => Core.scene = new Menu()).Wait();
            frames(1);
            click(new Vector2(200, 252), 1);
            Assert.IsType<Menu>(Core.scene);

            click(new Vector2(252, 252), 1);
            Assert.IsType<Level1>(Core.scene);
        }
    }
}
