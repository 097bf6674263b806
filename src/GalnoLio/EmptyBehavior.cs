/*
 * Changes no movement and reports Running every frame, so it lasts until something outside
 * switches away from it.
 */
namespace GalnoLio
{
    public class EmptyBehavior : Behavior
    {
        public EmptyBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "EmptyBehavior"; } }

        public override void OnEnter()
        {

        }

        public override void Update()
        {
            currentState = State.Running;
        }

        public override void OnExit()
        {
            
        }
    }
}
