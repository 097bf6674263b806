/*
 * Abstract level controller for boss fights that keeps a stage number and leaves stage handling
 * and boss creation to subclasses. On a boss death, CommonDeadStartLogic stops the music, shows
 * the back effect and calls TimeService.ForcePauseTime. When that pause ends, it removes the
 * effect and optionally plays a fall sound. CommonDeadEndLogic plays the victory sound and, after
 * a delay of 2.5 seconds by default, opens the level door through a sequence.
 */
using Nez;
using GalnoLio.Seq;
using GalnoLio.Utils;
using QualeLia;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace GalnoLio {
    public abstract class BossStageController : LevelController {
        private int currentStage;
        protected abstract void OnStage(int stage);
        protected abstract void CreateBoss();

        public int CurrentStage {
            get => currentStage;
            set {
                currentStage = value;
            }
        }

        protected void CommonDeadStartLogic() {
            SoundUtils.StopSong();
            SlowDownAndShowBackEffect(2f,true);
        }

        protected void SlowDownAndShowBackEffect(float during,bool playSound) {
            EntityUtils.CreateBossDeadBackEffect();
            var timeComp = Nez.Core.GetGlobalManager<TimeService>();
            timeComp.ForcePauseTime(2f, 0.2f, () => {
                EntityUtils.RemoveBossDeadBackEffect();
                if (playSound)
                    SoundUtils.PlaySfx("enemy_dead_fall");
            });
        }

        protected void CommonDeadEndLogic() {
            
            StartEnterLevel(2.50f);
        }

        protected void StartEnterLevel(float delay = 2.50f) {
            SoundUtils.PlaySfx("boss_victory_01");
            Sequence sequence = Sequence.Create();
            sequence.Add(new WaitAction(delay));
            sequence.Add(new CallbackAction(CatHeroLevel.OpenDoor));
            sequence.Play();
        }
    }
}
