/*
 * When added, spawns the big dog boss at the centre of the map's BossSpawner object. There is no
 * stage or coin logic.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;

namespace QualeLia;

/// <summary>
/// mini 关卡 boss 控制器 
/// </summary>
public class BossStageBigDogCtr : BossStageController
{
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
        CreateBoss();
    }
    protected override void OnBigCoinHited()
    {
        
    }
    protected override void OnStage(int stage)
    {
        
    }


    protected override void CreateBoss()
    {
        Level level = (Core.Scene as GameScene).Level;
        TmxObject bossSpawner = level.FindTmxObject("BossSpawner");
        Vector2 initPos = new Vector2(
            bossSpawner.X + bossSpawner.Width / 2,
            bossSpawner.Y + bossSpawner.Height / 2);
        Entity boss = Core.Scene.CreateEntity("BossBigDog", initPos) ;
        // 物理碰撞  居中x  底（相)对位移 y   
        var physicsCollider = boss.AddComponent(new BoxCollider(-16, 0, 32, 32));
        boss.AddComponent(new Actor());
        // 添加地图移动 降落到地面
        boss.AddComponent(CatHeroLevel.GetTiledMapMover());
        boss.AddComponent(new BossBigDog(0));
    }
}
