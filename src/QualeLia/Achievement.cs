/*
 * Holds one achievement's enum id, name, description and unlock flag, and both constructors start
 * it locked with IsAchieved false.
 */
namespace QualeLia
{
    public class Achievement
    {
        public AchievementEnum AchievementEnumId;
        public string Name;
        public string Description;
        /// <summary>
        /// 成就是否已被解锁
        /// </summary>
        public bool IsAchieved;

        public Achievement(AchievementEnum achievementEnumId, string name, string desc)
        {
            AchievementEnumId = achievementEnumId;
            Name = name;
            Description = desc;
            IsAchieved = false;
        }

        /// <summary>
        /// Leaves AchievementEnumId at the enum's default value, since only the name and
        /// description are set.
        /// </summary>
        public Achievement(string name, string desc)
        {
            Name = name;
            Description = desc;
            IsAchieved = false;
        }
    }
}
