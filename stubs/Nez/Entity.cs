// Stand-in for the Nez engine (not the engine itself): entities and components as NezBomber uses them.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nez
{
    public class Entity
    {
        public string name;
        public int tag;
        public readonly Transform transform;
        readonly Scene _scene;
        internal readonly List<Component> components = new List<Component>();

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Entity(string name, Scene scene)
        {
            this.name = name;
            _scene = scene;
            transform = new Transform(this);
        }

        public Entity setPosition(Vector2 position)
        {
            transform.position = position;
            return this;
        }

        public Entity setScale(Vector2 scale)
        {
            transform.scale = scale;
            return this;
        }

        public T addComponent<T>(T component) where T : Component
        {
            component.entity = this;
            lock (EntityList.sync)
                components.Add(component);
            component.onAddedToEntity();
            return component;
        }

        /// <summary>
        /// The entity leaves its scene at the scene's next update.
        /// </summary>
        public void destroy()
        {
            _scene.entities.remove(this);
        }
    }

    public class Transform
    {
        public readonly Entity entity;
        public Vector2 position;
        public Vector2 scale = Vector2.One;

        public Vector2 localPosition
        {
            get => position;
            set => position = value;
        }

        public Transform(Entity entity)
        {
            this.entity = entity;
        }
    }

    public interface IUpdatable
    {
        bool enabled { get; }
        int updateOrder { get; }
        void update();
    }

    public class Component
    {
        public Entity entity;
        public bool enabled { get; set; } = true;
        public int updateOrder { get; set; }

        public Transform transform => entity.transform;

        public virtual void onAddedToEntity()
        {
        }
    }

    public abstract class RenderableComponent : Component
    {
        /// <summary>
        /// Lower layers are drawn on top.
        /// </summary>
        public int renderLayer;

        public virtual float width => 0;
        public virtual float height => 0;

        public abstract void render(Graphics graphics, Camera camera);
    }

    /// <summary>
    /// Nothing in the game queries colliders: it only marks the entity.
    /// </summary>
    public class BoxCollider : Component
    {
        /// <summary>
        /// In this stub the width and height are ignored and no shape is built, whereas Nez's
        /// BoxCollider makes a box of that size for collision checks.
        /// </summary>
        public BoxCollider(float width, float height)
        {
        }
    }
}
