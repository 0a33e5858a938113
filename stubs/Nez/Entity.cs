// A stand-in for the Nez framework: entities, their transform and the components they hold.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nez
{
    /// <summary>
    /// A component that implements it is updated each frame while it is enabled.
    /// </summary>
    public interface IUpdatable
    {
        bool enabled { get; }
        int updateOrder { get; }
        void update();
    }

    public class Entity
    {
        internal List<Component> components = new List<Component>();
        internal bool isDestroyed;
        internal Vector2 scale = Vector2.One;

        public string name;
        public int tag;
        public Transform transform;
        public bool enabled { get; set; } = true;
        public int updateOrder { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        internal Entity(string name)
        {
            this.name = name;
            transform = new Transform(this);
        }

        public T addComponent<T>(T component) where T : Component
        {
            component.entity = this;
            components.Add(component);
            return component;
        }

        public void setPosition(Vector2 position)
        {
            this.position = position;
        }

        /// <summary>
        /// Scales what the entity draws; a scale of 0 hides it.
        /// </summary>
        public void setScale(Vector2 scale)
        {
            this.scale = scale;
        }

        /// <summary>
        /// The entity leaves the scene, and its tag lists, at the scene's next update.
        /// </summary>
        public void destroy()
        {
            isDestroyed = true;
        }

        internal void update()
        {
            foreach (Component _component in components.ToArray())
                if (_component is IUpdatable _updatable && _updatable.enabled)
                    _updatable.update();
        }
    }

    public class Transform
    {
        public Entity entity;
        public Vector2 position { get; set; }

        internal Transform(Entity entity)
        {
            this.entity = entity;
        }
    }

    public class Component
    {
        public Entity entity;
        public Transform transform => entity.transform;
        public bool enabled { get; set; } = true;
        public int updateOrder { get; set; }
    }

    public abstract class RenderableComponent : Component
    {
        /// <summary>
        /// Lower layers are drawn in front of higher ones.
        /// </summary>
        public int renderLayer;

        public virtual float width => 0;
        public virtual float height => 0;

        public abstract void render(Graphics graphics, Camera camera);
    }

    /// <summary>
    /// Nothing asks the collider anything, so it only marks the entity.
    /// </summary>
    public class BoxCollider : Component
    {
        public BoxCollider(float width, float height)
        {
        }
    }
}
