/*
 * Lists the achievements. With no explicit values, each member's number is its position, from
 * WorldOne as 0 to BossComplete as 13.
 */
namespace QualeLia
{
    public enum AchievementEnum
    {
        WorldOne,
        WorldTwo,
        WorldThree,
        WorldFour,
        GhostKiller,
        CactusKiller,
        BeeKiller,
        GoblinKiller,
        WeAreFriends,
        MonsterHunter,
        MonsterMaster,
        ArrowHunter,
        ArrowMaster,
        BossComplete
    }
}
