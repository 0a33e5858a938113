// A stand-in for the Nez framework: the frame's time and the mouse.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Nez
{
    public static class Time
    {
        /// <summary>
        /// Seconds since the last frame.
        /// </summary>
        public static float deltaTime;
    }

    public static class Input
    {
        static MouseState _previous;
        static MouseState _current;

        /// <summary>
        /// True on the frame the button goes down.
        /// </summary>
        public static bool leftMouseButtonPressed => _current.LeftButton == ButtonState.Pressed && _previous.LeftButton == ButtonState.Released;
        public static bool rightMouseButtonPressed => _current.RightButton == ButtonState.Pressed && _previous.RightButton == ButtonState.Released;

        /// <summary>
        /// The pointer in design resolution coordinates, the same space as the map.
        /// </summary>
        public static Vector2 mousePosition => Vector2.Transform(new Vector2(_current.X, _current.Y), Matrix.Invert(Scene.designToScreen()));

        internal static void update()
        {
            _previous = _current;
            _current = Mouse.GetState();
        }
    }
}
