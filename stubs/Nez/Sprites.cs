// A stand-in for the Nez framework: still and animated sprites.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Textures;

namespace Nez.Sprites
{
    /// <summary>
    /// Draws a texture, or a part of one, centred on its entity and scaled by it.
    /// </summary>
    public class Sprite : RenderableComponent
    {
        internal Subtexture subtexture;

        public bool flipX;

        public Sprite(Texture2D texture) : this(new Subtexture(texture, texture.Bounds))
        {
        }

        internal Sprite(Subtexture subtexture)
        {
            this.subtexture = subtexture;
        }

        public override void render(Graphics graphics, Camera camera)
        {
            Rectangle _source = subtexture.sourceRect;
            // This stub always draws with a white tint, no rotation and layer depth 0, using only
            // the entity's position and scale; the Nez Sprite also applies its own color, local
            // offset and layer depth and the entity's rotation.
            graphics.batcher.spriteBatch.Draw(subtexture.texture2D, entity.position, _source, Color.White, 0, new Vector2(_source.Width, _source.Height) / 2, entity.scale, flipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }
    }

    /// <summary>
    /// A sprite that plays the animations kept under its keys; the playing one steps at its fps and
    /// loops.
    /// </summary>
    public class Sprite<TEnum> : Sprite, IUpdatable where TEnum : struct
    {
        Dictionary<TEnum, SpriteAnimation> _animations = new Dictionary<TEnum, SpriteAnimation>();
        TEnum _currentAnimation;
        int _frame;
        float _elapsed;
        bool _isPlaying;

        public Sprite(Subtexture subtexture) : base(subtexture)
        {
        }

        public TEnum currentAnimation
        {
            get => _currentAnimation;
            set => play(value);
        }

        public void addAnimation(TEnum key, SpriteAnimation animation)
        {
            _animations[key] = animation;
        }

        public void play(TEnum key)
        {
            play(key, 0);
        }

        public void play(TEnum key, int startFrame)
        {
            _currentAnimation = key;
            _frame = startFrame;
            _elapsed = 0;
            _isPlaying = true;
            subtexture = _animations[key].frames[startFrame];
        }

        /// <summary>
        /// Holds the frame that is showing.
        /// </summary>
        public void stop()
        {
            _isPlaying = false;
        }

        public bool isAnimationPlaying(TEnum key)
        {
            return _isPlaying && EqualityComparer<TEnum>.Default.Equals(_currentAnimation, key);
        }

        void IUpdatable.update()
        {
            if (!_isPlaying)
                return;

            SpriteAnimation _animation = _animations[_currentAnimation];
            for (_elapsed += Time.deltaTime; _elapsed >= 1 / _animation.fps; _elapsed -= 1 / _animation.fps)
                _frame = (_frame + 1) % _animation.frames.Count;
            subtexture = _animation.frames[_frame];
        }
    }

    public class SpriteAnimation
    {
        internal List<Subtexture> frames;
        internal float fps = 10;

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
