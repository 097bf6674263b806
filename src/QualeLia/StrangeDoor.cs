/*
 * Door that blocks movement through a Solid component on the same entity until Open is called.
 * Open plays the opening animation once, holds its last frame and disables the Solid so it no
 * longer blocks. Frames are 16 wide by 48 tall. The Solid must already be on the entity when this
 * component is added.
 */
using Nez.Textures;
using GalnoLio;

namespace QualeLia
{
    public class StrangeDoor : CatHeroItem
    {
        Solid solid;
        protected override void OnInit()
        {
            int column = 16; 
            int row = 48;

            var idle_sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Items/strange_door_idle"), column, row);
            var open_sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Items/strange_door_open"), column, row);

            animator.AddAnimation("Idle", idle_sprites.ToArray());
            animator.AddAnimation("Open", open_sprites.ToArray());
        }

        protected override void OnAdd()
        {
        }

        public override void OnAddedToEntity()
        {
            solid = Entity.GetComponent<Solid>();
            animator.Play("Idle");
        }

        public void Open()
        {
            animator.Play("Open", Nez.Sprites.SpriteAnimator.LoopMode.ClampForever);
            solid.Enabled = false;
        }
    }
}
