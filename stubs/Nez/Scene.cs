// A stand-in for the Nez framework: a scene holds the entities, updates them and draws them at the
// design resolution.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    public class Scene
    {
        public enum SceneResolutionPolicy
        {
            ShowAllPixelPerfect
        }

        static Point _designResolution;
        Camera _camera = new Camera();

        public Color clearColor = Color.Black;
        public NezContentManager content = new NezContentManager();
        public EntityList entities = new EntityList();

        /// <summary>
        /// Every scene is drawn at width by height, scaled by the largest whole factor that fits the
        /// window and centred in it.
        /// </summary>
        public static void setDefaultDesignResolution(int width, int height, SceneResolutionPolicy policy)
        {
            _designResolution = new Point(width, height);
        }

        /// <summary>
        /// Maps the design resolution onto the window as it is now (it may have been resized).
        /// </summary>
        internal static Matrix designToScreen()
        {
            PresentationParameters _window = Core.graphicsDevice.PresentationParameters;
            int _scale = System.Math.Max(1, System.Math.Min(_window.BackBufferWidth / _designResolution.X, _window.BackBufferHeight / _designResolution.Y));
            return Matrix.CreateScale(_scale) * Matrix.CreateTranslation((_window.BackBufferWidth - _designResolution.X * _scale) / 2, (_window.BackBufferHeight - _designResolution.Y * _scale) / 2, 0);
        }

        /// <summary>
        /// Runs once, before the scene's first update.
        /// </summary>
        public virtual void initialize()
        {
        }

        public virtual void update()
        {
            entities.update();
        }

        public Entity createEntity(string name)
        {
            return createEntity(name, Vector2.Zero);
        }

        public Entity createEntity(string name, Vector2 position)
        {
            Entity _entity = new Entity(name);
            _entity.position = position;
            entities.add(_entity);
            return _entity;
        }

        /// <summary>
        /// The scene draws its renderables whether a renderer was added or not.
        /// </summary>
        public void addRenderer(DefaultRenderer renderer)
        {
        }

        /// <summary>
        /// Lower render layers are drawn in front; the same layer in the order added.
        /// </summary>
        internal void render(Graphics graphics)
        {
            Core.graphicsDevice.Clear(clearColor);
            graphics.batcher.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, designToScreen());

            IEnumerable<RenderableComponent> _renderables = entities.all()
                .Where(_entity => _entity.enabled)
                .SelectMany(_entity => _entity.components.OfType<RenderableComponent>())
                .Where(_renderable => _renderable.enabled)
                .OrderByDescending(_renderable => _renderable.renderLayer);
            foreach (RenderableComponent _renderable in _renderables)
                _renderable.render(graphics, _camera);

            graphics.batcher.spriteBatch.End();
        }
    }

    public class EntityList
    {
        List<Entity> _entities = new List<Entity>();

        /// <summary>
        /// A new list, so the caller may destroy entities while it walks it.
        /// </summary>
        public List<Entity> entitiesWithTag(int tag)
        {
            return _entities.FindAll(_entity => _entity.tag == tag);
        }

        internal List<Entity> all()
        {
            return _entities;
        }

        internal void add(Entity entity)
        {
            _entities.Add(entity);
        }

        /// <summary>
        /// Entities destroyed since the last update leave first; the rest are updated.
        /// </summary>
        internal void update()
        {
            _entities.RemoveAll(_entity => _entity.isDestroyed);
            foreach (Entity _entity in _entities.ToArray())
                if (_entity.enabled)
                    _entity.update();
        }
    }
}
