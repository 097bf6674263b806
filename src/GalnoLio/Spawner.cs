/*
 * Timed spawner component. After Initialize resets the timer, it counts up each frame while not
 * hidden and calls StartSpawnEntity once SpawnDuring plus Delay has passed. It then zeroes both
 * Delay and the timer, so Delay only holds back the first spawn. With SpawnDuring 2 and Delay 1,
 * spawns come at about 3, 5 and 7 seconds.
 */
using Nez;

namespace GalnoLio
{
    public  abstract class Spawner : Component, IUpdatable, IHideble
    {
        public int Facing { protected get; set; }
        protected abstract void OnInit();
        protected abstract void OnAdd();

        public float Delay { get; set; }

        protected bool spawnAtStart = false;

        public float SpawnDuring { protected get; set; }

        public Direction Direction { protected get; set; }

        public abstract Entity SpawnEntity();

        public virtual void StartSpawnEntity()
        {
            SpawnEntity();
        }

        public override void Initialize()
        {
            elapsedTimeOnCreate = 0;
            OnInit();
        }

        public override void OnAddedToEntity()
        {
            OnAdd();
            // A spawn at add time does not reset the timer.
            if (!IsHide && spawnAtStart) SpawnEntity();
        }





        // 是否在标识
        public bool IsHide { get; set; }

        // 是否显示，若显示则扫描trigger，否则不检测
        public void Hide()
        {


        }
        public void Appear()
        {
            IsHide = false;
            OnAppear();
        }
        protected virtual void OnAppear()
        {
        }

        private float elapsedTimeOnCreate;



        public void Update()
        {
            // While hidden the timer pauses and keeps its value.
            if (IsHide) return;


            elapsedTimeOnCreate += Time.DeltaTime;

            if (elapsedTimeOnCreate >= SpawnDuring + Delay)
            {
                StartSpawnEntity();
                Delay = 0;
                // Any time past the threshold is dropped, so spawns drift later by up to one frame
                // each cycle.
                elapsedTimeOnCreate = 0;
            }
        }



    }
}
