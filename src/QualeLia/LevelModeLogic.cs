/*
 * Base class for a level mode. Subclasses report the world, level and boss status and must handle
 * OnEnterDoor; the other lifecycle hooks do nothing by default. mapPath is kept for subclasses.
 */
using GalnoLio;

namespace QualeLia
 {
    public abstract class LevelModeLogic
    {
        protected string mapPath;

        public abstract int CurrentWorld { get; }

        public abstract int CurrentLevel { get; }

        public abstract bool IsBossStage { get; }

        protected LevelModeLogic(string mapPath)
        {
            this.mapPath = mapPath;
        }

        public virtual void OnStart() { }

        public virtual void OnRestart() { }

        public virtual void OnMenuRestart() { }

        public abstract void OnEnterDoor();

		public virtual void OnPlayerDead() { }

        public virtual void Update() { }
	}
}
