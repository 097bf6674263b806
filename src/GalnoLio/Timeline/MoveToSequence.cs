/*
 * Moves a transform in a straight line between two points as the base sequence's Percent advances.
 * One constructor takes an explicit start point and snaps the transform there on start. The other
 * takes only an end point and records wherever the transform sits when the sequence starts. OnEnd
 * writes the end point exactly, so the target is reached whatever the last interpolated value was.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio.Timeline
{
    public class MoveToSequence : TrackSequence
    {
        private Transform transform;
        public Vector2 StartPoint;
        public Vector2 EndPoint;

        /// <summary>
        /// Set only by the end-point-only constructor; it makes OnStart read the start position
        /// from the transform instead of writing it.
        /// </summary>
        private bool isMoveFromOrigin = false;
        
        public MoveToSequence(float startTime, float endTime, Transform transform, Vector2 startPoint, Vector2 endPoint) : base(startTime, endTime)
        {
            this.transform = transform;
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;

            isMoveFromOrigin = false;
        }
        
        public MoveToSequence(float startTime, float endTime, Transform transform, Vector2 endPoint) : base(startTime, endTime)
        {
            this.transform = transform;
            this.EndPoint = endPoint;
            isMoveFromOrigin = true;
        }

        protected override void OnStart()
        {
            // The capture happens at start time rather than in the constructor, so the move begins
            // from the position the transform has when the sequence actually begins.
            if (isMoveFromOrigin)
                StartPoint = transform.Position;
            else
                transform.Position = StartPoint;
        }

        protected override void OnEnd()
        {
            transform.Position = EndPoint;
        }

        protected override void OnUpdate(int frame)
        {
            // Example: start (0,0), end (100,40), Percent 0.5 gives (50,20).
            var pos = Vector2.Lerp(StartPoint, EndPoint, Percent);
            transform.Position = pos;
        }
    }
}
