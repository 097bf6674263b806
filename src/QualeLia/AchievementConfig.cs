/*
 * Maps AchievementEnum values to fixed string keys and returns the key for a single value.
 * GetDictOfAchievement builds a new dictionary on every call, and GetAchievementName calls it for
 * each lookup. Each caller therefore gets its own dictionary, and changing one affects no later
 * lookup.
 */
using System.Collections.Generic;

namespace QualeLia
{

    public class AchievementConfig
        {
            public static Dictionary<AchievementEnum, string> GetDictOfAchievement()
            {
                // Dictionary.Add throws on a repeated key, so each enum value can be listed only
                // once below.
                var dict = new Dictionary<AchievementEnum, string>();
                dict.Add(AchievementEnum.WorldOne, "ACHIEVEMENT_WORLD_01");
                dict.Add(AchievementEnum.WorldTwo, "ACHIEVEMENT_WORLD_02");
                dict.Add(AchievementEnum.WorldThree, "ACHIEVEMENT_WORLD_03");
                dict.Add(AchievementEnum.WorldFour, "ACHIEVEMENT_WORLD_04");
                dict.Add(AchievementEnum.GhostKiller, "ACHIEVEMENT_GHOST_KILLER");
                dict.Add(AchievementEnum.CactusKiller, "ACHIEVEMENT_CACTUS_KILLER");
                dict.Add(AchievementEnum.BeeKiller, "ACHIEVEMENT_BEE_KILLER");
                dict.Add(AchievementEnum.GoblinKiller, "ACHIEVEMENT_GOBLIN_KILLER");
                dict.Add(AchievementEnum.WeAreFriends, "ACHIEVEMENT_WE_ARE_FRIENDS");
                dict.Add(AchievementEnum.MonsterHunter, "ACHIEVEMENT_MONSTER_HUNTER");
                dict.Add(AchievementEnum.MonsterMaster, "ACHIEVEMENT_MONSTER_MASTER");
                dict.Add(AchievementEnum.ArrowHunter, "ACHIEVEMENT_ARROW_HUNTER");
                dict.Add(AchievementEnum.ArrowMaster, "ACHIEVEMENT_ARROW_MASTER");
                dict.Add(AchievementEnum.BossComplete, "ACHIEVEMENT_BOSS_COMPLETE");

                return dict;
            }

            public static string GetAchievementName(AchievementEnum achievementEnum)
            {
                var dict = GetDictOfAchievement();

                // Stays null for any enum value without an entry above, and callers must handle
                // that.
                string achievementName = null;

                // Checking first avoids the KeyNotFoundException that the indexer would throw for
                // a missing key.
                if (dict.ContainsKey(achievementEnum))
                {
                    achievementName = dict[achievementEnum];
                }

                return achievementName;
            }
        }

}
