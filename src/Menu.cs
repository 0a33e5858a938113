/*
 * A scene with a gray background holding one entity that carries the MenuUI component. Its enabled
 * and updateOrder read that entity's values, so they need initialize to have run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;

namespace NezBomber
{
    public class Menu : Scene, IUpdatable
    {
        Entity menuUI;

        public bool enabled
        {
            get => menuUI.enabled;
        }

        public int updateOrder
        {
            get => menuUI.updateOrder;
        }

        public override void initialize()
        {
            clearColor = Color.Gray;
            menuUI = createEntity("Menu-UI");
            menuUI.addComponent(new MenuUI());
        }
    }
}
