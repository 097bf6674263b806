/*
 * A room controller whose only effect is opening the level door each time the room is entered.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Effect;
using GalnoLio.Utils;

namespace QualeLia
{
    public class RoomFinalDoor : RoomController
    {
        protected override void OnInit()
        {
        }

        public override void OnEnter()
        {
            CatHeroLevel.OpenDoor();
        }

        public override void OnExit()
        {
        }
        
    }
}
