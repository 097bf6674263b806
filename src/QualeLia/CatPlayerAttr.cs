/*
 * Keeps the cat hero's movement and attack state as flags and counters, which the player sets
 * through paired Start and Stop calls and which Update advances once per frame. Update first
 * refreshes ground contact, which counts ground tiles, an actor whose first IHurtable has
 * HurtEnable off, an actor with an IStepOn component, or any actor while invincible. Being
 * grounded then cancels wall clipping and wall jumping, clears the ground attack cooldown on
 * landing and can end a down attack. Some counters tick once per Update call and others by elapsed
 * seconds, and OnAnimEnd clears attack and landing flags when their animations finish.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio;

namespace QualeLia{
    public sealed class CatPlayerAttr :ActorAttr{
        /// <summary>
        /// This is a public field that IsThrowAttacking also exposes, and it is one of the six
        /// flags behind IsAttacking.
        /// </summary>
        public bool isThrowAttacking;
        
        #region 跳跃相关属性

        private bool isJumping = false;
        
        public bool IsJumping => isJumping;

        #endregion
        
        #region 攻击相关属性
        
        public bool IsAttacking => isAirAttacking || isGroundAttacking || isClipAttacking || isThrowAttacking || isAttackDown || isAttackDownLanding;

        /// <summary>
        /// Seconds until another ground attack: it is set to 0.2 when the Attack animation ends,
        /// counted down only while grounded, and zeroed on the landing frame.
        /// </summary>
        private float attackCoolDownCounter = 0f;

        private bool isGroundAttacking = false;
        private bool isAirAttacking = false;
        private bool isAirAttackEndFalling = false;
        private bool isAttackDown = false;
        private bool isAttackDownLanding = false;
        /// <summary>
        /// OnAttackDownBounce sets this to 0.1 seconds, and CouldAttackDown stays false until
        /// Update counts it down to zero; touching ground zeroes it at once.
        /// </summary>
        private float attackDownCoolDownCounter = 0f;
        private bool isClipAttacking = false;
        
        public bool IsClipAttacking => isClipAttacking;
        public bool IsThrowAttacking => isThrowAttacking;
        
        #endregion

        #region 攀爬相关属性
        private bool isWallJumping = false;
        /// <summary>
        /// This counts Update calls, not seconds: StartWallJump sets it to 16, and the jump ends on
        /// the 16th call unless landing stops it sooner.
        /// </summary>
        private int wallJumpCounter = 0;
        #endregion

        #region 无敌相关属性
        private bool isInvincing = false;
        /// <summary>
        /// A reused buffer for the down attack landing check; CheckOnGround declares its own local
        /// list with the same name.
        /// </summary>
        private List<IStepOn> stepOnList = new List<IStepOn>();
        #endregion

        #region 滑行属性

        private bool isSliding = false;
        
        private bool isSlidingFall = false;
        private const float SLIDE_TIME = 1f;
        
        public bool IsSliding => isSliding;
        
        public bool IsSlidingFall => isSlidingFall;

        /// <summary>
        /// StartSlideFall sets this to 10, and each Update lowers it by one while sliding fall is
        /// on; nothing here ends the state when it reaches zero.
        /// </summary>
        public int SlideFallCounter { get; set; }

        /// <summary>
        /// Seconds left in a slide: it starts at SLIDE_TIME and drops by elapsed time, and like
        /// SlideFallCounter it never stops the slide on its own.
        /// </summary>
        public float SlideCounter { get; set; }

        #endregion

        #region 后撤步属性

        private bool isDashBacking = false;
        /// <summary>
        /// Update calls left in a dash back: it starts at 20, and the 20th call notifies the player
        /// and then stops the dash.
        /// </summary>
        private int dashBackCounter = 0;
        
        public bool IsDashBacking => isDashBacking;
        
        #endregion

        #region 攀爬属性

        private bool isWallCliping = false;
        private bool isIntroLevel = false;
        private bool isFishing = false;
        
        public bool IsWallCliping => isWallCliping;
        
        public bool IsWallJumping => isWallJumping;
        
        public bool IsIntroLevel => isIntroLevel;
        
        public bool IsFishing => isFishing;
        
        public bool IsGroundAttacking => isGroundAttacking;
        public bool IsAirAttacking => isAirAttacking;

        public bool IsAirAttackEndFalling => isAirAttackEndFalling;
        
        public bool IsAttackDown => isAttackDown;
        
        public bool IsAttackDownLanding => isAttackDownLanding;
        
        public float GroundAttackCoolDownCounter => attackCoolDownCounter;

        #endregion

        #region 进入管道属性

        private bool isEnterBarrel = false;
        private bool isExitingBarrel = false;
        public bool IsEnterBarrel => isEnterBarrel;
        public bool IsExitingBarrel => isExitingBarrel;

        #endregion

        private CatHeroPlayer player;
        
        public CatPlayerAttr(CatHeroPlayer player) : base(player) {
            this.player = player;
        }

        /// <summary>
        /// Update compares this saved value with the fresh CheckOnGround result to find the landing
        /// frame, so it should hold the ground state from before the current frame.
        /// </summary>
        public void TempSaveOnGround(bool isOnGround) {
            lastGround = isOnGround;
        }

        public void StartJump() {
            isJumping = true;
            isWallCliping = false;
        }

        public void StopJump() {
            isJumping = false;
        }
        
        public void StartIntroLevel() {
            isIntroLevel = true;
        }

        public void StopIntroLevel() {
            isIntroLevel = false;
        }

        public void StartFishing() {
            isFishing = true;
        }

        public void StopFishing() {
            isFishing = false;
        }

        /// <summary>
        /// Clinging to a wall cancels any air attack, wall jump or jump in progress.
        /// </summary>
        public void StartWallClip() {
            StopAirAttack();
            isWallCliping = true;
            isWallJumping = false;
            isJumping = false;
        }

        /// <summary>
        /// This also ends any clip attack and notifies the player on every call, including each
        /// Update while the hero is grounded.
        /// </summary>
        public void StopWallClip() {
            isWallCliping = false;
            isClipAttacking = false;
            (actor as CatHeroPlayer).OnStopWallCliping();
        }

        /// <summary>
        /// Clears isLanding so the slide takes over from landing, and arms the one-second
        /// SlideCounter.
        /// </summary>
        public void StartSlide() {
            isSliding = true;
            isLanding = false;
            SlideCounter = SLIDE_TIME;
        }

        public void StopSlide() {
            isSliding = false;
            SlideCounter = 0;
        }

        public void StartSlideFall() {
            isSlidingFall = true;
            SlideFallCounter = 10;
        }

        public void StopSlideFall() {
            isSlidingFall = false;
            SlideFallCounter = 0;
        }

        public void StartDashBack() {
            isDashBacking = true;
            dashBackCounter = 20;
        }

        public void StopDashBack() {
            isDashBacking = false;
        }
        
        public void StartWallJump() {
            isWallJumping = true;
            isWallCliping = false;
            wallJumpCounter = 16;
        }

        public void StopWallJump() {
            isWallJumping = false;
            wallJumpCounter = 0;
        }

        public void StartGroundAttack() {
            StopLanding();
            isGroundAttacking = true;
        }
        
        public void StartClipAttack() {
            isClipAttacking = true;
        }

        /// <summary>
        /// Resets the end-falling flag so each air attack starts fresh; OnAnimEnd sets that flag
        /// when AirAttack finishes, while isAirAttacking stays true until StopAirAttack.
        /// </summary>
        public void StartAirAttack() {
            isAirAttackEndFalling = false;
            isAirAttacking = true;
        }

        public void StopAirAttack() {
            isAirAttackEndFalling = false;
            isAirAttacking = false;
        }

        public void StartThrowAttack() {
            isThrowAttacking = true;
        }

        public void StopThrowAttack() {
            isThrowAttacking = false;
        }
        
        public void StartAttackDown() {
            isAttackDown = true;
        }

        /// <summary>
        /// Only UpdateAttackPro calls this, when a down attack meets the floor; the flag clears
        /// when AttackDownLanding ends or when ForceStopAttackDown runs.
        /// </summary>
        private void StartAttackDownLanding() {
            isAttackDownLanding = true;
        }

        public void ForceStopAttackDown() {
            isAttackDown = false;
            isAttackDownLanding = false;
        }

        public void OnAttackDownBounce() {
            attackDownCoolDownCounter = 0.1f;
        }

        public bool CouldAttackDown() {
            return attackDownCoolDownCounter <= 0;
        }

        public void OnHit() {
            ForceStopAttackDown();
        }

        public void StartInvince() {
            isInvincing = true;
        }

        public void EndInvince() {
            isInvincing = false;
        }
        
        /// <summary>
        /// Only these five exact names have an effect, and any other name is ignored; a finished
        /// Attack also starts the 0.2 second ground attack cooldown.
        /// </summary>
        public void OnAnimEnd(string animName) {
            switch (animName) {
                case "Landing":
                    isLanding = false;
                    break;
                case "Attack":
                    isGroundAttacking = false;
                    attackCoolDownCounter = 0.2f;
                    break;
                case "AttackDownLanding":
                    isAttackDownLanding = false;
                    break;
                case "AirAttack":
                    isAirAttackEndFalling = true;
                    break;
                case "ClipAttack":
                    isClipAttacking = false;
                    break;
            }
        }

        public override bool CheckOnGround() {
            onGround = actor.Physics.GroundCheck(1);   //地面检测：检查当前物体下面地面格子
            //无碰撞，检测是否在角色物体上面
            if (!onGround) {
                // The probe follows the gravity direction, so "below" flips with the sign of
                // GravityDir.
                Vector2 dir = new Vector2(0, actor.Physics.GravityDir);
                var actorBelow = actor.Physics.FindOneActor(dir);
                if (actorBelow != null) {
                    var hurtableList  = new List<IHurtable>();
                    actorBelow.Entity.GetComponents(hurtableList);

                    // Only the first IHurtable is checked, so an actor that currently cannot be
                    // hurt serves as a floor.
                    if (hurtableList.Count > 0) {
                        var hurtable = hurtableList[0];
                        if (!hurtable.HurtEnable) {
                            onGround = true;
                        }
                    }

                    var stepOnList = new List<IStepOn>();
                    actorBelow.Entity.GetComponents(stepOnList);
                    // Any IStepOn component makes the actor a floor, whatever its hurt state.
                    if (stepOnList.Count > 0) {
                        onGround = true;
                    }
                }
            }

            //无敌状态下如果检测到脚下有物体，当做在地面上
            if (isInvincing && !onGround) {
                // While invincible, the hero treats any actor below as ground, even one that can
                // be hurt.
                Vector2 dir = new Vector2(0, actor.Physics.GravityDir);
                Actor actorBelow = actor.Physics.FindOneActor(dir);
                if (actorBelow != null) {
                    onGround = true;
                }
            }
            return onGround;
        }

        private void StopAttackDownCounter() {
            attackDownCoolDownCounter = 0;
        }

        /// <summary>
        /// The order matters: ground contact is refreshed first, because the wall resets, the
        /// landing check, the cooldown and the per-state updates below all read onGround.
        /// </summary>
        public void Update() {
            CheckOnGround();
            if (onGround) {
                StopWallClip();
                StopWallJump();
            }
            
            if (isDashBacking) {
                if (dashBackCounter > 0) {
                    dashBackCounter--;
                    if (dashBackCounter <= 0) {
                        player.OnStopDashBack();
                        StopDashBack();
                    }
                }
            }

            if (isWallJumping) {
                if (wallJumpCounter>0) {
                    wallJumpCounter--;
                    if (wallJumpCounter <= 0) {
                        StopWallJump();
                    }
                }
            }

            if (isWallCliping) {
                Vector2 dirValue = player.Control.DirectionValue;
                // Clinging needs the stick held toward the facing side: facing 1 with
                // DirectionValue.X at 0 gives Sign 0, which does not match, so the clip ends.
                if (player.Facing != Math.Sign(dirValue.X)) {
                    StopWallClip();
                }
            }
            
            // On the landing frame the ground attack cooldown is cleared, so a cooldown still
            // pending from before the hero left the ground does not delay the first attack after
            // landing.
            if (lastGround == false && onGround == true) {
                attackCoolDownCounter = 0f;
            }

            // While the hero is in the air the cooldown keeps its value, because it only counts
            // down while grounded.
            if (onGround && attackCoolDownCounter > 0f) attackCoolDownCounter -= Time.DeltaTime;
            
            UpdateSlidePro();
            UpdateSlideFallPro();
            UpdateAttackPro();
            UpdateFishingPro();
        }

        /// <summary>
        /// Any horizontal input, or a press of A or B, ends fishing.
        /// </summary>
        private void UpdateFishingPro() {
            if (!IsFishing) return;
            if (Math.Sign(player.Control.DirectionValue.X) != 0) StopFishing();
            if (player.Control.IsBtnAPressed() || player.Control.IsBtnBPressed()) StopFishing();
        }

        private void UpdateSlidePro() {
            if (IsSliding && SlideCounter > 0) SlideCounter -= Time.DeltaTime;
        }
        
        private void UpdateSlideFallPro() {
            if (IsSlidingFall && SlideFallCounter > 0) SlideFallCounter--;
        }

        /// <summary>
        /// Grounded frames zero the down attack cooldown before the decrement runs, and leaving the
        /// ground always clears the ground attack flag at the end.
        /// </summary>
        private void UpdateAttackPro() {
            if (onGround) {
                StopAttackDownCounter();
            }

            //攻击下砸后冷却
            if (attackDownCoolDownCounter > 0) {
                attackDownCoolDownCounter -= Time.DeltaTime;
            }
            
            //开始攻击下砸后，如果碰到了格子则结束状态
            if (isAttackDown) {
                // A grounded down attack ends only when CheckTileMapBottom or CheckOutside reports
                // contact, or when the actor below has an IStepOn component; standing on any other
                // actor leaves isAttackDown set. Ending the attack notifies the player and starts
                // the landing state.
                if (onGround) {
                    Vector2 dir = new Vector2(0, actor.Physics.GravityDir);
                    var onTileMap = actor.Physics.CheckTileMapBottom(dir);
                    var onJumpThru = actor.Physics.CheckOutside(dir);
                    if (onTileMap || onJumpThru) {
                        isAttackDown = false;
                        player.OnAttackDownEnd();
                        StartAttackDownLanding();
                    }
                    var findActor = actor.Physics.FindOneActor(dir);
                    if (findActor != null) {
                        stepOnList.Clear();
                        findActor.Entity.GetComponents(stepOnList);
                        if (stepOnList.Count > 0) {
                            isAttackDown = false;
                            player.OnAttackDownEnd();
                            StartAttackDownLanding();
                        }
                    }
                }
            }

            //不在地面，则关掉地面攻击状态
            if (!onGround) isGroundAttacking = false;
        }

        /// <summary>
        /// EnterBarrel sets the entered flag and clears exiting, ExitingBarrel sets exiting while
        /// entered stays set, and ResetBarrel clears both.
        /// </summary>
        public void EnterBarrel() {
            isEnterBarrel = true;
            isExitingBarrel = false;
        }

        public void ExitingBarrel() {
            isExitingBarrel = true;
        }
        public void ResetBarrel() {
            isEnterBarrel = false;
            isExitingBarrel = false;
        }
    }
}
