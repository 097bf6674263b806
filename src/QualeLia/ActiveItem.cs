/*
 * An item launched with the velocity given to its constructor, pulled down by Gravity each frame,
 * that raises OnTouchFloorEvent once, on its first Y-axis collision.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;
using static GalnoLio.Actor;

namespace QualeLia
{
    public class ActiveItem : CatHeroItem, IUpdatable
    {
        private readonly Vector2 originSpeed;

        public ActiveItem(Vector2 speed)
        {
            originSpeed = speed;
        }

        public event Action OnTouchFloorEvent;

        public float Gravity { get; set; } = 5;

        protected override void OnInit()
        {
        }

        protected override void OnAdd()
        {
            Speed.Y = originSpeed.Y;
            Speed.X = originSpeed.X;
            // The flag is reset here, so re-adding the component lets the event fire again.
            isTriggered = false;
        }

        public void Update()
        {
            Speed.Y += Gravity * Time.DeltaTime;
            ApplyMovement();
        }

        //触底
        private bool isTriggered = false;

        /// <summary>
        /// Any Y-axis collision counts, whichever side is hit. The base handling still runs on
        /// every call, even after the event has fired.
        /// </summary>
        protected override void OnCollideY(CollideData data)
        {
            base.OnCollideY(data);
            if (isTriggered) return;
            isTriggered = true;
            OnTouchFloorEvent?.Invoke();
        }
    }
}
