// Stand-in for the Nez engine (not the engine itself): sprites, their animations and texture atlases as NezBomber uses them.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Textures;

namespace Nez.Sprites
{
    /// <summary>
    /// Draws its subtexture centred on its entity, at the entity's scale.
    /// </summary>
    public class Sprite : RenderableComponent
    {
        protected Subtexture subtexture;
        public bool flipX;

        public Sprite()
        {
        }

        public Sprite(Subtexture subtexture)
        {
            this.subtexture = subtexture;
        }

        public Sprite(Texture2D texture) : this(new Subtexture(texture))
        {
        }

        public override void render(Graphics graphics, Camera camera)
        {
            if (subtexture == null)
                return;
            var origin = new Vector2(subtexture.sourceRect.Width, subtexture.sourceRect.Height) / 2;
            // Colour, rotation and layer depth are fixed here; Nez takes them from the component
            // and its entity.
            graphics.batcher.Draw(subtexture.texture2D, transform.position, subtexture.sourceRect, Color.White, 0, origin, transform.scale, flipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }
    }

    /// <summary>
    /// A sprite that plays the animation added under each key, looping at the animation's fps.
    /// </summary>
    public class Sprite<TEnum> : Sprite, IUpdatable where TEnum : struct
    {
        readonly Dictionary<TEnum, SpriteAnimation> _animations = new Dictionary<TEnum, SpriteAnimation>();
        SpriteAnimation _currentAnimation;
        TEnum _currentAnimationKey;
        int _startFrame;
        float _elapsedTime;
        bool _isPlaying;

        public Sprite()
        {
        }

        public Sprite(Subtexture subtexture) : base(subtexture)
        {
        }

        public Sprite<TEnum> addAnimation(TEnum key, SpriteAnimation animation)
        {
            _animations[key] = animation;
            return this;
        }

        public void play(TEnum animationKey, int startFrame = 0)
        {
            _currentAnimation = _animations[animationKey];
            _currentAnimationKey = animationKey;
            _startFrame = startFrame;
            _elapsedTime = 0;
            _isPlaying = true;
            subtexture = _currentAnimation.frames[startFrame];
        }

        public bool isAnimationPlaying(TEnum animationKey)
        {
            return _isPlaying && EqualityComparer<TEnum>.Default.Equals(_currentAnimationKey, animationKey);
        }

        public void stop()
        {
            _isPlaying = false;
        }

        public void update()
        {
            if (!_isPlaying)
                return;
            _elapsedTime += Time.deltaTime;
            var frames = _currentAnimation.frames;
            // Always loops here; Nez's SpriteAnimation can also play once or ping-pong.
            subtexture = frames[(_startFrame + (int)(_elapsedTime * _currentAnimation.fps)) % frames.Count];
        }
    }

    public class SpriteAnimation
    {
        public readonly List<Subtexture> frames;
        public float fps = 10;

        public SpriteAnimation(List<Subtexture> frames)
        {
            this.frames = frames;
        }

        public SpriteAnimation setFps(float fps)
        {
            this.fps = fps;
            return this;
        }
    }
}

namespace Nez.Textures
{
    public class Subtexture
    {
        public readonly Texture2D texture2D;
        public readonly Rectangle sourceRect;

        public Subtexture(Texture2D texture, Rectangle sourceRect)
        {
            texture2D = texture;
            this.sourceRect = sourceRect;
        }

        public Subtexture(Texture2D texture) : this(texture, texture.Bounds)
        {
        }

        /// <summary>
        /// Cuts the texture into cells, row by row.
        /// </summary>
        public static List<Subtexture> subtexturesFromAtlas(Texture2D texture, int cellWidth, int cellHeight)
        {
            var subtextures = new List<Subtexture>();
            for (var y = 0; y + cellHeight <= texture.Height; y += cellHeight)
            {
                for (var x = 0; x + cellWidth <= texture.Width; x += cellWidth)
                    subtextures.Add(new Subtexture(texture, new Rectangle(x, y, cellWidth, cellHeight)));
            }
            return subtextures;
        }
    }
}
