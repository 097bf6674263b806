namespace GalnoLio
{
    // 菜单场景的基础类
    public abstract class MenuScene : BaseGameScene
    {
    }
}
