/*
 * Abstract bullet that also implements IReturnable, leaving each subclass to define how
 * StartReturn turns it back.
 */
using Microsoft.Xna.Framework;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Effect;
using GalnoLio.Utils;

namespace QualeLia
{
    /// <summary>
    /// 返回子弹，一般延迟一段时间后，准备返回
    /// </summary>
    public abstract class ReturnBullet : Bullet, IReturnable
    {
        protected ReturnBullet(int facing) : base(facing)
        {
        }

        public abstract void StartReturn();
    }
}
