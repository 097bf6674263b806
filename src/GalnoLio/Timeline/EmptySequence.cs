/*
 * A track sequence whose start, end and per-frame update hooks all do nothing, adding no behavior
 * beyond the start and end times passed to TrackSequence.
 */
namespace GalnoLio.Timeline
{
    public class EmptySequence : TrackSequence
    {
        public EmptySequence(float startTime, float endTime) : base(startTime, endTime)
        {
        }

        protected override void OnStart()
        {
        }

        protected override void OnEnd()
        {
        }

        protected override void OnUpdate(int frame)
        {
        }
    }
}
