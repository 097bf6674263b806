/*
 * Abstract contract for an achievement backend: initialise, clear all, check or unlock an
 * achievement by enum value, and a protected unlock overload taking an achievement object.
 */
namespace GalnoLio
{
    public abstract class AchievementController
    {
        public abstract void Init();

        public abstract void ClearAchievements();

        public abstract bool IsAchievementUnlock(QualeLia.AchievementEnum achievementEnum);

        public abstract void UnlockAchievement(QualeLia.AchievementEnum achievementEnum);

        protected abstract void UnlockAchievement(QualeLia.Achievement achievement);
    }
}
