// Stand-in for Nez (no registry serves it): easing curves and position tweens.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nez.Tweens
{
    /// <summary>
    /// The stub has only these five curves, whereas Nez's EaseType has many more, such as Sine,
    /// Quad, Back, Bounce and Elastic.
    /// </summary>
    public enum EaseType
    {
        Linear,
        CubicIn,
        CubicOut,
        ExpoIn,
        ExpoOut
    }

    public static class EaseHelper
    {
        /// <summary>The ease that mirrors the given one: an In for an Out and back.</summary>
        public static EaseType OppositeEaseType(EaseType easeType) => easeType switch
        {
            EaseType.CubicIn => EaseType.CubicOut,
            EaseType.CubicOut => EaseType.CubicIn,
            EaseType.ExpoIn => EaseType.ExpoOut,
            EaseType.ExpoOut => EaseType.ExpoIn,
            _ => easeType
        };

        /// <summary>Eased progress, 0 to 1, after t of duration seconds.</summary>
        public static float Ease(EaseType easeType, float t, float duration)
        {
            var p = Mathf.Clamp01(duration <= 0 ? 1 : t / duration);
            return easeType switch
            {
                EaseType.CubicIn => p * p * p,
                EaseType.CubicOut => 1 - MathF.Pow(1 - p, 3),
                EaseType.ExpoIn => p <= 0 ? 0 : MathF.Pow(2, 10 * (p - 1)),
                EaseType.ExpoOut => p >= 1 ? 1 : 1 - MathF.Pow(2, -10 * p),
                _ => p
            };
        }
    }

    public static class Lerps
    {
        public static float Ease(EaseType easeType, float from, float to, float t, float duration) =>
            from + (to - from) * EaseHelper.Ease(easeType, t, duration);

        public static Vector2 Ease(EaseType easeType, Vector2 from, Vector2 to, float t, float duration) =>
            from + (to - from) * EaseHelper.Ease(easeType, t, duration);
    }

    public interface ITweenable
    {
        bool Tick();
        void Start();
        /// <summary>
        /// Stop takes no arguments in this stub, while Nez's Stop can also bring the tween to its
        /// end value.
        /// </summary>
        void Stop();
    }

    public interface ITween<T> : ITweenable
    {
        ITween<T> SetEaseType(EaseType easeType);
    }

    /// <summary>Moves a value from where it is to a target over a duration, once started.</summary>
    public class Tween<T> : ITween<T>
    {
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly Func<EaseType, T, T, float, float, T> _lerp;
        readonly T _to;
        readonly float _duration;
        EaseType _easeType = EaseType.ExpoOut;
        T _from;
        float _elapsed;

        public Tween(Func<T> getter, Action<T> setter, Func<EaseType, T, T, float, float, T> lerp, T to, float duration)
        {
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            _to = to;
            _duration = duration;
        }

        public ITween<T> SetEaseType(EaseType easeType)
        {
            _easeType = easeType;
            return this;
        }

        public void Start()
        {
            _from = _getter();
            _elapsed = 0;
            TweenManager.Instance.Add(this);
        }

        public void Stop() => TweenManager.Instance.Remove(this);

        /// <summary>One frame of the tween; true once it is done.</summary>
        public bool Tick()
        {
            // The stub always uses scaled Time.DeltaTime and offers no delay, loops or ping-pong,
            // which Nez tweens can be set to use.
            _elapsed += Time.DeltaTime;
            _setter(_lerp(_easeType, _from, _to, Math.Min(_elapsed, _duration), _duration));
            return _elapsed >= _duration;
        }
    }

    public class TweenManager : GlobalManager
    {
        internal static TweenManager Instance;
        readonly List<ITweenable> _tweens = new List<ITweenable>();

        public TweenManager() => Instance = this;

        internal void Add(ITweenable tween) => _tweens.Add(tween);

        internal void Remove(ITweenable tween) => _tweens.Remove(tween);

        public override void Update()
        {
            foreach (var tween in _tweens.ToArray())
                if (tween.Tick())
                    _tweens.Remove(tween);
        }
    }
}

namespace Nez
{
    using Nez.Tweens;

    public static class TweenExt
    {
        public static ITween<Vector2> TweenPositionTo(this Transform self, Vector2 to, float duration = 0.3f) =>
            new Tween<Vector2>(() => self.Position, value => self.Position = value, Lerps.Ease, to, duration);
    }

    public static class ComponentExt
    {
        public static T GetComponent<T>(this Component self) where T : class => self.Entity.GetComponent<T>();
    }
}
