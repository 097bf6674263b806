// Stand-in for Nez (no registry serves it): plays named frame animations on a sprite renderer.
using System;
using System.Collections.Generic;
using Nez.Textures;

namespace Nez.Sprites
{
    public class SpriteAnimation
    {
        public readonly Sprite[] Sprites;
        public readonly float FrameRate;

        public SpriteAnimation(Sprite[] sprites, float frameRate)
        {
            Sprites = sprites;
            FrameRate = frameRate;
        }
    }

    public class SpriteAnimator : SpriteRenderer, IUpdatable
    {
        /// <summary>
        /// Only three loop modes exist here; Nez also offers PingPong and PingPongOnce.
        /// </summary>
        public enum LoopMode
        {
            /// <summary>[A][B][C][A][B][C]...</summary>
            Loop,
            /// <summary>[A][B][C], then stops back on [A].</summary>
            Once,
            /// <summary>[A][B][C][C][C]...</summary>
            ClampForever
        }

        /// <summary>
        /// This stub has no Paused state and no Pause or UnPause method, unlike the Nez animator.
        /// </summary>
        public enum State
        {
            None,
            Running,
            Completed
        }

        /// <summary>Called with the animation's name when a Once or ClampForever animation ends.</summary>
        public event Action<string> OnAnimationCompletedEvent;

        public float Speed = 1f;
        public State AnimationState { get; private set; } = State.None;
        public SpriteAnimation CurrentAnimation { get; private set; }
        public string CurrentAnimationName { get; private set; }
        public int CurrentFrame { get; set; }
        public readonly Dictionary<string, SpriteAnimation> Animations = new Dictionary<string, SpriteAnimation>();
        float _elapsedTime;
        LoopMode _loopMode;

        public SpriteAnimator()
        {
        }

        public SpriteAnimator(Sprite sprite) => SetSprite(sprite);

        public bool IsRunning => AnimationState == State.Running;

        public SpriteAnimator AddAnimation(string name, Sprite[] sprites, float fps = 10) =>
            AddAnimation(name, new SpriteAnimation(sprites, fps));

        public SpriteAnimator AddAnimation(string name, SpriteAnimation animation)
        {
            // the first animation's first frame shows until something is played
            if (Sprite == null && animation.Sprites.Length > 0)
                SetSprite(animation.Sprites[0]);
            Animations[name] = animation;
            return this;
        }

        /// <summary>Starts the named animation from its first frame.</summary>
        public void Play(string name, LoopMode? loopMode = null)
        {
            CurrentAnimation = Animations[name];
            CurrentAnimationName = name;
            CurrentFrame = 0;
            AnimationState = State.Running;
            SetSprite(CurrentAnimation.Sprites[0]);
            _elapsedTime = 0;
            _loopMode = loopMode ?? LoopMode.Loop;
        }

        public bool IsAnimationActive(string name) => CurrentAnimation != null && CurrentAnimationName == name;

        public void Stop()
        {
            CurrentAnimation = null;
            CurrentAnimationName = null;
            CurrentFrame = 0;
            AnimationState = State.None;
        }

        public virtual void Update() => Step(Time.DeltaTime);

        /// <summary>Moves the animation on by the given seconds.</summary>
        protected void Step(float deltaTime)
        {
            if (AnimationState != State.Running || CurrentAnimation == null)
                return;
            var frames = CurrentAnimation.Sprites;
            var secondsPerFrame = 1 / (CurrentAnimation.FrameRate * Speed);
            var iterationDuration = secondsPerFrame * frames.Length;
            _elapsedTime += deltaTime;

            if (_loopMode != LoopMode.Loop && _elapsedTime > iterationDuration)
            {
                AnimationState = State.Completed;
                _elapsedTime = 0;
                CurrentFrame = _loopMode == LoopMode.Once ? 0 : frames.Length - 1;
                SetSprite(frames[CurrentFrame]);
                OnAnimationCompletedEvent?.Invoke(CurrentAnimationName);
                return;
            }

            CurrentFrame = Math.Min((int)(_elapsedTime / secondsPerFrame) % frames.Length, frames.Length - 1);
            SetSprite(frames[CurrentFrame]);
        }
    }

    /// <summary>Leaves fading copies of a sprite renderer behind it as its entity moves.</summary>
    public class SpriteTrail : RenderableComponent, IUpdatable
    {
        protected class TrailInstance
        {
            public Sprite Sprite;
            public Microsoft.Xna.Framework.Vector2 Position, Origin, Scale;
            public float Rotation, Elapsed;
            public Microsoft.Xna.Framework.Graphics.SpriteEffects Effects;
            public Microsoft.Xna.Framework.Color Color;
        }

        protected readonly SpriteRenderer _sprite;
        protected readonly List<TrailInstance> _instances = new List<TrailInstance>();
        protected int _maxSpriteInstances = 15;
        protected float _minDistanceBetweenInstances = 30f;
        protected float _fadeDuration = 0.8f;
        protected Microsoft.Xna.Framework.Color _initialColor = Microsoft.Xna.Framework.Color.White;
        protected bool _isEmitting = true;
        Microsoft.Xna.Framework.Vector2 _lastPosition;

        public SpriteTrail(SpriteRenderer sprite) => _sprite = sprite;

        public SpriteTrail SetMaxSpriteInstances(int maxInstances)
        {
            _maxSpriteInstances = maxInstances;
            return this;
        }

        public SpriteTrail SetMinDistanceBetweenInstances(float distance)
        {
            _minDistanceBetweenInstances = distance;
            return this;
        }

        public SpriteTrail SetFadeDuration(float duration)
        {
            _fadeDuration = duration;
            return this;
        }

        public SpriteTrail SetInitialColor(Microsoft.Xna.Framework.Color color)
        {
            _initialColor = color;
            return this;
        }

        public void EnableSpriteTrail()
        {
            _isEmitting = true;
            _lastPosition = _sprite.Entity.Transform.Position;
        }

        /// <summary>Stops leaving copies; the ones left fade out unless completeCurrentTrail is false.</summary>
        public void DisableSpriteTrail(bool completeCurrentTrail = true)
        {
            _isEmitting = false;
            if (!completeCurrentTrail)
                _instances.Clear();
        }

        public override RectangleF Bounds => RectangleF.Empty;

        public virtual void Update()
        {
            if (_isEmitting && _sprite.Sprite != null)
            {
                var position = _sprite.Entity.Transform.Position;
                if (Microsoft.Xna.Framework.Vector2.Distance(position, _lastPosition) >= _minDistanceBetweenInstances)
                {
                    _lastPosition = position;
                    SpawnInstance(position);
                }
            }
            AgeInstances(Time.DeltaTime);
        }

        protected void SpawnInstance(Microsoft.Xna.Framework.Vector2 position)
        {
            if (_instances.Count >= _maxSpriteInstances)
                _instances.RemoveAt(0);
            var transform = _sprite.Entity.Transform;
            _instances.Add(new TrailInstance
            {
                Sprite = _sprite.Sprite,
                Position = position + _sprite.LocalOffset,
                Origin = _sprite.Origin,
                Scale = transform.Scale,
                Rotation = transform.Rotation,
                Effects = (_sprite.FlipX ? Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally : 0) |
                          (_sprite.FlipY ? Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically : 0),
                Color = _initialColor
            });
        }

        /// <summary>Fades each copy from the initial colour to nothing over the fade duration.</summary>
        protected void AgeInstances(float deltaTime)
        {
            for (var i = _instances.Count - 1; i >= 0; i--)
            {
                var instance = _instances[i];
                instance.Elapsed += deltaTime;
                if (instance.Elapsed >= _fadeDuration)
                {
                    _instances.RemoveAt(i);
                    continue;
                }
                instance.Color = _initialColor * (1f - instance.Elapsed / _fadeDuration);
            }
        }

        public override void Render(Batcher batcher, Camera camera)
        {
            foreach (var instance in _instances)
                batcher.Draw(instance.Sprite.Texture2D, instance.Position, instance.Sprite.SourceRect, instance.Color, instance.Rotation,
                    instance.Origin, instance.Scale, instance.Effects, LayerDepth);
        }
    }
}
