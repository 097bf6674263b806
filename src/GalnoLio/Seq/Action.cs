/*
 * Base for steps a Sequence runs in order: OnStart while CurrentStatus is None, then Execute each
 * update until it stops returning Running, then OnFinish.
 */
namespace GalnoLio.Seq
{
    public abstract class Action
    {
        protected float ElapseTime;

        /// <summary>
        /// An action that spans several updates must move this off None, or OnStart runs again.
        /// </summary>
        protected ActionStatus actionStatus;

        public ActionStatus CurrentStatus {
            get => actionStatus;
            set => actionStatus = value;
        }

        public Action() {
            ElapseTime = 0;
            actionStatus = ActionStatus.None;
        }

        //动作开始时执行一次
        public abstract void OnStart();

        //执行动作
        public abstract ActionStatus Execute();

        //动作执行后执行一次
        public abstract void OnFinish();
    }
}
