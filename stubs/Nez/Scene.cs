// Stand-in for the Nez engine (not the engine itself): scenes, their entities and the renderer that NezBomber calls, on MonoGame.
using System;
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
        internal static int resolutionScale = 1;
        internal static Vector2 resolutionOffset;

        public Color clearColor = Color.DarkOliveGreen;
        public readonly EntityList entities = new EntityList();
        public readonly Camera camera = new Camera();
        readonly List<DefaultRenderer> _renderers = new List<DefaultRenderer>();

        public NezContentManager content => Core.content;

        /// <summary>
        /// The design size is drawn at the largest whole scale that fits the window, centred.
        /// </summary>
        public static void setDefaultDesignResolution(int width, int height, SceneResolutionPolicy sceneResolutionPolicy, int horizontalBleed = 0, int verticalBleed = 0)
        {
            // In this stub only the size is kept, and the policy and both bleed arguments are
            // ignored. Nez instead stores them as the defaults that new scenes use.
            _designResolution = new Point(width, height);
        }

        internal static void updateResolution(int screenWidth, int screenHeight)
        {
            resolutionScale = Math.Max(1, Math.Min(screenWidth / _designResolution.X, screenHeight / _designResolution.Y));
            resolutionOffset = new Vector2(screenWidth - _designResolution.X * resolutionScale, screenHeight - _designResolution.Y * resolutionScale) / 2;
        }

        public virtual void initialize()
        {
        }

        /// <summary>
        /// Applies the pending entity additions and removals, then updates every enabled IUpdatable component.
        /// </summary>
        public virtual void update()
        {
            entities.updateLists();
            foreach (var updatable in entities.components().OfType<IUpdatable>().Where(u => u.enabled).OrderBy(u => u.updateOrder))
                updatable.update();
        }

        internal void render()
        {
            foreach (var renderer in _renderers)
                renderer.render(this);
        }

        public DefaultRenderer addRenderer(DefaultRenderer renderer)
        {
            _renderers.Add(renderer);
            return renderer;
        }

        /// <summary>
        /// Safe from another thread: the entity joins the scene at its next update.
        /// </summary>
        public Entity createEntity(string name)
        {
            var entity = new Entity(name, this);
            entities.add(entity);
            return entity;
        }

        public Entity createEntity(string name, Vector2 position)
        {
            var entity = createEntity(name);
            entity.transform.position = position;
            return entity;
        }
    }

    public class EntityList
    {
        internal static readonly object sync = new object();
        readonly List<Entity> _entities = new List<Entity>();
        readonly List<Entity> _entitiesToAdd = new List<Entity>();
        readonly List<Entity> _entitiesToRemove = new List<Entity>();

        internal void add(Entity entity)
        {
            lock (sync)
                _entitiesToAdd.Add(entity);
        }

        internal void remove(Entity entity)
        {
            lock (sync)
                _entitiesToRemove.Add(entity);
        }

        internal void updateLists()
        {
            lock (sync)
            {
                _entities.AddRange(_entitiesToAdd);
                _entitiesToAdd.Clear();
                _entities.RemoveAll(_entitiesToRemove.Contains);
                _entitiesToRemove.Clear();
            }
        }

        public List<Entity> entitiesWithTag(int tag)
        {
            lock (sync)
                return _entities.FindAll(e => e.tag == tag);
        }

        internal List<Component> components()
        {
            lock (sync)
                return _entities.SelectMany(e => e.components).ToList();
        }
    }

    /// <summary>
    /// In this stub Camera holds nothing, whereas Nez's Camera carries a position, a zoom and the
    /// transform matrix that renderers draw with.
    /// </summary>
    public class Camera
    {
    }

    /// <summary>
    /// Draws the scene's renderable components, the lowest renderLayer on top.
    /// </summary>
    public class DefaultRenderer
    {
        public void render(Scene scene)
        {
            var batcher = Graphics.instance.batcher;
            var transform = Matrix.CreateScale(Scene.resolutionScale) * Matrix.CreateTranslation(Scene.resolutionOffset.X, Scene.resolutionOffset.Y, 0);
            // The batch uses only the resolution scale and offset, and scene.camera plays no part
            // in this stub. In Nez, by contrast, renderers begin the batch with the camera's
            // transform matrix.
            batcher.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, transform);
            foreach (var renderable in scene.entities.components().OfType<RenderableComponent>().Where(r => r.enabled).OrderByDescending(r => r.renderLayer))
                renderable.render(Graphics.instance, scene.camera);
            batcher.End();
        }
    }
}
