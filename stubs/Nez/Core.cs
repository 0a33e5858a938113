// A stand-in for the Nez framework: the game root, which runs the frame loop and switches scenes.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    public class Core : Game
    {
        static Core _instance;
        static Scene _scene;
        static Scene _nextScene;
        Graphics _graphics;

        internal static string contentRoot;
        internal static GraphicsDevice graphicsDevice => _instance.GraphicsDevice;

        /// <summary>
        /// The global content, kept for the whole run.
        /// </summary>
        public static NezContentManager content;

        /// <summary>
        /// A scene set here takes over once the current frame's update is done.
        /// </summary>
        public static Scene scene
        {
            get => _scene;
            set => _nextScene = value;
        }

        public Core(int width, int height, bool isFullScreen, bool enableEntitySystems, string windowTitle, string contentDirectory)
        {
            _instance = this;
            _scene = _nextScene = null;
            new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = width,
                PreferredBackBufferHeight = height,
                IsFullScreen = isFullScreen
            };
            Window.Title = windowTitle;
            IsMouseVisible = true;
            contentRoot = Path.Combine(AppContext.BaseDirectory, contentDirectory);
            content = new NezContentManager();
        }

        protected override void Initialize()
        {
            base.Initialize();
            _graphics = new Graphics(GraphicsDevice);
        }

        protected override void Update(GameTime gameTime)
        {
            Time.deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Input.update();
            _scene?.update();

            if (_nextScene != null)
            {
                _scene = _nextScene;
                _nextScene = null;
                _scene.initialize();
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            _scene?.render(_graphics);
            base.Draw(gameTime);
        }
    }
}
