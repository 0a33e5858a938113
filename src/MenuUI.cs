using Microsoft.Xna.Framework;
using Nez;

namespace NezBomber
{
    /// <summary>
    /// The start button of the menu: a square in the middle of the design resolution that opens
    /// Level1 when it is left-clicked.
    /// </summary>
    public class MenuUI : RenderableComponent, IUpdatable
    {
        Rectangle _startButton = new Rectangle(212, 212, 80, 80);

        public override float width
        {
            get { return _startButton.Width; }
        }
        public override float height
        {
            get { return _startButton.Height; }
        }

        void IUpdatable.update()
        {
            if (Input.leftMouseButtonPressed && _startButton.Contains(Input.mousePosition))
                Core.scene = new Level1();
        }

        public override void render(Graphics graphics, Camera camera)
        {
            graphics.batcher.drawPixel(_startButton.X, _startButton.Y, Color.AntiqueWhite, _startButton.Width);
        }
    }
}
