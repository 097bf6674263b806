/*
 * A world door on the selection map that shows its progress stars and lets the player pick one of
 * six levels. Initialize builds the door animation and the world's boss title. OnAddedToEntity
 * plays the open or closed door and creates the star display, tips and focus marker. Standing on
 * an unlocked door shows an entry tip. EnterLevelSelect then pushes a GBAControl so Update can
 * read left and right to move the focus marker. A leaves selection, and B raises OnStartLevelEvent
 * with the world and the chosen level.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using System;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class MapDoor : Component, ITriggerListener, IUpdatable
    {
        public readonly int World;
        public readonly bool IsUnlock;
        /// <summary>
        /// Bit mask read by AddStars: bit i-1 set shows a star for level i.
        /// </summary>
        private readonly int worldStatus;

        private SpriteAnimator animator;
        private SpriteRenderer tipInSpriteRenderer;
        private SpriteRenderer tipLeftRightSpriteRenderer;
        private SpriteRenderer starbgSpriteRenderer;
        private SpriteRenderer focusSpriteRenderer;
        /// <summary>
        /// Set by any collider entering the trigger and cleared when it leaves.
        /// </summary>
        public bool PlayerSteped { get; set; }

        public SpriteRenderer StarBg => starbgSpriteRenderer;

        public int CurrentLevel { get; set; } = 1;


        private bool isLevelSelect = false;

        public event Action<int, int> OnStartLevelEvent;
        public event Action OnExitLevelEvent;

        public MapDoor(int world, bool isUnlock, int worldStatus)
        {
            this.World = world;
            this.IsUnlock = isUnlock;
            this.worldStatus = worldStatus;
        }

        public override void Initialize()
        {
            int w = 96;
            int h = 112;
            List<Sprite> close = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture("select_door_close"), w, h);
            List<Sprite> open = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture("select_door_open"), w, h);
            animator = Entity.AddComponent(new SpriteAnimator());
            animator.AddAnimation("Close", close.ToArray(), 10);
            animator.AddAnimation("Open", open.ToArray(), 10);
            animator.RenderLayer = -20;

            // World 3 loads select_door_boss03, because D2 pads the number to two digits.
            var path = $"select_door_boss{World:D2}";
            var titleEntity = Core.Scene.CreateEntity("title", Transform.Position);
            var bossSprite = ContentUtils.LoadHomeTexture(path);
            var exitSpriteRenderer = titleEntity.AddComponent(new SpriteRenderer(bossSprite));
            exitSpriteRenderer.RenderLayer = -25;
        }

        public override void OnAddedToEntity()
        {
            if (IsUnlock)
            {
                animator.Play("Open");
            }
            else
            {
                animator.Play("Close");
            }

            AddStars();
            AddTip();
            AddFocusBg();
            // Selection always starts from level 1 when the door is added.
            CurrentLevel = 1;
        }


        private void AddFocusBg()
        {
            var focusBgEntity = Core.Scene.CreateEntity("fucos_bg", Transform.Position);
            var texture = ContentUtils.LoadHomeTexture("select_door_star_focus");
            focusSpriteRenderer = focusBgEntity.AddComponent(new SpriteRenderer(texture));
            focusSpriteRenderer.RenderLayer = -25;
            // The focus marker starts hidden and is placed and shown by FocusLevel.
            focusSpriteRenderer.Enabled = false;
        }

        private void AddStars()
        {
            var offset = new Vector2(0, -24);
            var starBgEntity = Core.Scene.CreateEntity("star_bg", Transform.Position + offset);
            var image = starBgEntity.AddComponent(new SpriteRenderer(ContentUtils.LoadHomeTexture("select_door_star_bg")));
            image.RenderLayer = -25;
            starbgSpriteRenderer = image;
            var starPos = starBgEntity.Transform.Position;
            for (int i = 6; i > 0; i--)
            {
                // worldStatus 5 (binary 101) places stars for levels 1 and 3 only.
                var flag = (worldStatus >> (i - 1)) & 1;
                if (flag == 1)
                {
                    AddStar(i, starPos);
                }
            }
            
        }

        private void AddStar(int level, Vector2 origin)
        {
            var offset = GetOffsetFromLevel(level);
            var starEntity = Core.Scene.CreateEntity("star", origin + offset);
            var image = starEntity.AddComponent(new SpriteRenderer(ContentUtils.LoadHomeTexture("select_door_star")));
            // Layer -28 is lower than the background's -25, which in Nez's ordering puts the stars
            // in front of it.
            image.RenderLayer = -28;
        }

        public Vector2 GetStarPos(int level)
        {
            var bg = starbgSpriteRenderer.Transform.Position;
            var offset = GetOffsetFromLevel(level);
            return bg + offset;
        }

        private Vector2 GetOffsetFromLevel(int level)
        {
            // Offsets from the star background's position lay the six slots out as a pyramid:
            // levels 1 to 3 on the bottom row, 4 and 5 above, and 6 on top. Any other level gives
            // zero.
            switch (level)
            {
                case 1:
                    return new Vector2(-9, 4);

                case 2:
                    return new Vector2(1, 4);

                case 3:
                    return new Vector2(11, 4);

                case 4:
                    return new Vector2(-4, -1);

                case 5:
                    return new Vector2(6, -1);

                case 6:
                    return new Vector2(1, -6);
            }

            return Vector2.Zero;
        }


        private void FocusLevel(int level)
        {
            SoundUtils.PlaySfx("ui_select");
            CurrentLevel = level;
            var pos = GetStarPos(level);
            // The focus marker moves onto the star slot of the chosen level, whether or not that
            // level has a star.
            focusSpriteRenderer.Transform.Position = pos;
            if (!focusSpriteRenderer.Enabled)
                focusSpriteRenderer.Enabled = true;
        }

        private void UnFocusLevel()
        {
            focusSpriteRenderer.Enabled = false;
        }


        public void EnterLevelSelect()
        {
            isLevelSelect = true;
            // A new controller is pushed on the service's stack. Update reads whichever controller
            // is on top, and ExitLevelSelect pops it.
            var control = new GBAControl();
            var controlMgr = Core.GetGlobalManager<ControllerService>();
            controlMgr.PushController(control);

            ToggleLeftRightTip(true);
            FocusLevel(1);
        }

        public void ExitLevelSelect()
        {
            isLevelSelect = false;
            UnFocusLevel();
            ToggleLeftRightTip(false);

            // Pops the controller pushed by EnterLevelSelect before notifying OnExitLevelEvent
            // listeners.
            var controlMgr = Core.GetGlobalManager<ControllerService>();
            controlMgr.PopController();
            OnExitLevelEvent?.Invoke();
        }

        private void StartEnterLevel()
        {
            isLevelSelect = false;
            // Listeners receive the world number and the focused level, 1 to 6.
            OnStartLevelEvent?.Invoke(World, CurrentLevel);
            UnFocusLevel();
            ToggleLeftRightTip(false);
        }

        private void AddInDoorTip()
        {
            var tex = ContentUtils.LoadUITexture("tip_get_in_door");
            var tipEntity = Core.Scene.CreateEntity("tip", Transform.Position + new Vector2(0, -48));
            tipInSpriteRenderer = tipEntity.AddComponent(new SpriteRenderer(tex));
            tipInSpriteRenderer.RenderLayer = -20;
            // The entry tip stays hidden until the player steps on an unlocked door.
            tipInSpriteRenderer.Enabled = false;
        }

        private void AddLeftRightTip()
        {
            var tex = ContentUtils.LoadUITexture("tip_select_level");
            var tipEntity = Core.Scene.CreateEntity("tip", Transform.Position + new Vector2(-32, -24));
            // The left-right tip sits left of the door at 80 percent scale and is shown only
            // during level select.
            tipEntity.Transform.SetScale(Vector2.One * 0.8f);
            tipLeftRightSpriteRenderer = tipEntity.AddComponent(new SpriteRenderer(tex));
            tipLeftRightSpriteRenderer.RenderLayer = -20;
            tipLeftRightSpriteRenderer.Enabled = false;
        }

        private void AddTip()
        {
            AddInDoorTip();
            AddLeftRightTip();
        }

        public void ToggleInTip(bool flag)
        {
            tipInSpriteRenderer.Enabled = flag;
        }

        public void ToggleLeftRightTip(bool flag)
        {
            tipLeftRightSpriteRenderer.Enabled = flag;
        }

        /// <summary>
        /// These hold the direction from the previous frame and the frames left before a held
        /// direction repeats.
        /// </summary>
        private int lastValue = 0;
        private int pressCounter = 0;
        public void Update()
        {
            var service = Core.GetGlobalManager<ControllerService>();
            // There is nothing to read when no controller is pushed. Otherwise the top controller
            // is taken, but it is used only during level select.
            if (service.ControlCount <= 0)
                return;
            var gba = service.Peek();

            if (!isLevelSelect)
                return;

            var value = (int)gba.DirectionValue.X;
            if (value != 0)
            {
                // A new direction moves the focus at once and arms a 30 frame delay. Holding it
                // counts down 30 frames and moves again on the next frame, so held input steps
                // once every 31 frames.
                if (value != lastValue)
                {
                    lastValue = value;
                    pressCounter = 30;
                    var v = CurrentLevel + value;
                    // Clamped to 1..6: pressing right on level 6 refocuses level 6 and still plays
                    // the select sound.
                    v = Mathf.Clamp(v, 1, 6);
                    FocusLevel(v);

                }

                else
                {
                    if (pressCounter > 0)
                    {
                        pressCounter--;
                    }
                    else
                    {
                        var v = CurrentLevel + value;
                        v = Mathf.Clamp(v, 1, 6);
                        FocusLevel(v);
                        pressCounter = 30;
                    }
                }

            }
            else
            {
                // Releasing resets the stored direction, so the next press moves immediately.
                lastValue = value;
            }

            // A leaves selection and B enters the focused level; both buttons are checked on every
            // frame of selection.
            if (gba.IsBtnAJustPressed())
            {
                ExitLevelSelect();
            }

            if (gba.IsBtnBJustPressed())
            {
                StartEnterLevel();
            }
        }

        public void OnTriggerEnter(Collider other, Collider local)
        {
            PlayerSteped = true;
            if (IsUnlock)
            {
                ToggleInTip(true);
            }
        }

        public void OnTriggerExit(Collider other, Collider local)
        {
            PlayerSteped = false;
            if (IsUnlock)
            {
                ToggleInTip(false);
            }
        }
    }
}
