/*
 * Runs a boss enemy that idles until the player comes near. From then on, each frame it may pick
 * one of five attacks: a charged shot, a shield volley, a chest shot, a wind blast or a hammer
 * slam. The choice depends on horizontal distance, per-attack cooldown timers and a random roll.
 * Update is the entry point: it starts at most one attack when every attack flag is clear, passes
 * control to the routine for whichever flag is set, and falls back to Walk when idle. It then
 * resolves player shots, its own bullets and contact damage. Projectiles move between three pairs
 * of lists, an inactive pool and an active list, and LoadContent must run before StartUp.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Reflection;
using System.Runtime;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Combat state is spread across the is* flags below. Update treats the guardian as idle only
    /// when isShootingShield, isShootingChest, isHammering, isReturning, isShootingWind and
    /// isShootingBigChest are all false.
    /// </summary>
    internal class Guardian : Enemy
    {
        /// <summary>
        /// Body animations. Which one the sprite is playing also selects the shape of CollisionBox
        /// and ToHitBox and marks the phase each attack routine is in.
        /// </summary>
        Animation breathAnimation;
        Animation walkAnimation;
        Animation windAnimation;
        Animation attack1Animation;
        Animation attack2Animation;
        Animation attackLoopAnimation;

        Animation attackShield1Animation;
        Animation attackShield2Animation;
        Animation attackChestAnimation;

        Animation shieldReturnAnimation;
        Animation chestReturnAnimation;

        /// <summary>
        /// Played on spriteHammer at hammerPos, separately from the body sprite.
        /// </summary>
        Animation hammer5Animation;
        Animation hammerGroundAnimation;

        Animation weaponShieldAnimation;
        Animation weaponChestAnimation;
        Animation bigWeaponChestAnimation;

        Animation crouchAnimation;
        Animation weaponChargeAnimation;
        Animation weaponChargedShotAnimation;

        Animation lightShieldAnimation;

        Animation weaponMissAnimation;
        Animation deathAnimation;

        /// <summary>
        /// Set to the hit animation of the blow that brings hitPoints to zero, then placed
        /// repeatedly at random points by Dies.
        /// </summary>
        Animation hitDieAnim;

        /// <summary>
        /// Inactive pools, 30 weapons each after LoadContent. A Drop method always takes index 0,
        /// and retired weapons are appended at the end, so weapons are reused in turn.
        /// </summary>
        public List<Weapon> offBigChestBullet;

        public List<Weapon> offShieldBullet;
        public List<Weapon> offChestBullet;

        /// <summary>
        /// Weapons in flight. Each one is moved, checked and drawn every frame and stays here until
        /// its isActive turns false.
        /// </summary>
        public List<Weapon> shieldBullet;
        public List<Weapon> chestBullet;
        public List<Weapon> bigChestBullet;


        public AnimationPlayer sprite;
        /// <summary>
        /// Separate player for the hammer effect. Its Animation is null whenever no hammer should
        /// be drawn.
        /// </summary>
        public AnimationPlayer spriteHammer;
       
        SpriteEffects flip = 0;

        /// <summary>
        /// Index of the next fireBallSoundInstance to play. It cycles 0, 1, 2, 3, 0, so up to four
        /// shot sounds can overlap.
        /// </summary>
        int soundCounter = 0;
        /// <summary>
        /// Left edge of the patrol. Walk turns the guardian toward direction 1 whenever position.X
        /// falls below it.
        /// </summary>
        public int minLimitX;
        
        bool isShootingChest;
        bool isShootingShield;
        bool isShootingWind;
        bool isShootingBigChest;
        bool isHammering;
        /// <summary>
        /// Set when an attack hands over to a closing pose. Update clears it once that animation's
        /// last frame has finished, and until then no new attack and no walking can start.
        /// </summary>
        bool isReturning;

        /// <summary>
        /// Keeps the chest attack to one bullet even when frame 3 spans several updates.
        /// </summary>
        bool hasShotChest = false;
        /// <summary>
        /// Flips after each step sound so the sound cannot play on two updates in a row.
        /// </summary>
        bool canPlayAudioStep = true;

        /// <summary>
        /// Hammer limits. maxTimeToHammer is compared with a counter that grows by 0.02 per Attack
        /// call, not by elapsed time, so the ground loop lasts 1.7 / 0.02 = 85 calls.
        /// </summary>
        float maxTimeBeforeHammer = 1f;
        float maxTimeToHammer = 1.7f;

        /// <summary>
        /// Shield attack: 2.5 s cooldown, then 3.5 s of volley.
        /// </summary>
        float maxTimeBeforeShieldShot = 2.5f;
        float maxTimeToShieldShot = 3.5f;

        /// <summary>
        /// Charged shot: 2 s cooldown, then 2.5 s held in the charge loop before release.
        /// </summary>
        float maxTimeBeforeChargeWeaponShot = 2f;
        float maxTimeToChargeWeaponShot = 2.5f;

        float maxTimeBeforeChestShot = 2.5f;
        float maxTimeToChestShot = 2.5f;

        /// <summary>
        /// Interval between shield bullets. A 3.5 s volley at one bullet per 0.35 s gives roughly
        /// ten bullets.
        /// </summary>
        float maxTimeBeforeWeaponShield = 0.35f;
        float maxTimeBeforeWeaponChest = 0.55f;
        /// <summary>
        /// Wind blast cooldown. It only fills while the player is within 300 pixels.
        /// </summary>
        float maxTimeBeforeWindShot = 3f;

        float vFrz;
        float sFrz;

        float rotation;
        /// <summary>
        /// Timers counting up toward the limits above. A cooldown is reset to 0 when its attack
        /// starts.
        /// </summary>
        float timeBeforeHammer;
        float timeToHammer;

        float timeBeforeShieldShot;
        float timeToShieldShot;

        float timeBeforeChargeWeaponShot;
        float timeToChargeWeaponShot;

        float timeBeforeChestShot;
        float timeToChestShot;

        float timeBeforeWeaponShield;
        float timeBeforeWeaponChest;
        float timeBeforeWindShot;

        /// <summary>
        /// Backing fields that the getters below rewrite every time they are read.
        /// </summary>
        Rectangle hammerGroundBox;
        Rectangle hammerAstaGroundBox;

        int level;

        /// <summary>
        /// A 60 by 5 strip 400 pixels below position, where the hammer head lands. With position
        /// (1000, 0) it spans X 950 to 1010 when facing -1, or X 1500 to 1560 when facing 1.
        /// </summary>
        Rectangle HammerGroundBox
        {
            get
            {

                hammerGroundBox.X = (int)this.position.X-50;
                hammerGroundBox.Y = (int)this.position.Y + 400;
                hammerGroundBox.Width = 60;
                hammerGroundBox.Height = 5;
                if(this.facing == 1)
                    hammerGroundBox.X = (int)this.position.X + 500;
                return hammerGroundBox;
            }
        }

        /// <summary>
        /// Reads the hammerGroundBox field, not the property, so it is only current after
        /// HammerGroundBox has been read in the same frame. With the head at X 950 and facing -1,
        /// the 200-wide shaft strip starts at 1010. With the head at 1500 and facing 1, it starts
        /// at 1560 - 300 = 1260, behind the head.
        /// </summary>
        Rectangle HammerAstaGroundBox
        {
            get
            {
                
                hammerAstaGroundBox.X = this.hammerGroundBox.X + this.hammerGroundBox.Width;
                if(facing == 1)
                    hammerAstaGroundBox.X -= 300;
                hammerAstaGroundBox.Y = this.hammerGroundBox.Y;
                hammerAstaGroundBox.Width = 200;
                hammerAstaGroundBox.Height = 5;
                return hammerAstaGroundBox;
            }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position  = value; }
        }

        /// <summary>
        /// Fixed at 150 whatever the animation.
        /// </summary>
        public int Height
        {
            get { return 150; }
        }

        /// <summary>
        /// Body rectangle used for blocking shots, for familiar hits and for contact damage. The X
        /// offset 140 - 40*facing is 180 when facing -1 and 100 when facing 1, and the box shrinks
        /// in the crouched and swinging poses.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get 
            {
                // The crouched poses use a lower box that does not depend on facing.
                if(sprite.Animation == weaponChargeAnimation || sprite.Animation == weaponChargedShotAnimation)
                    return new Rectangle((int)position.X + 110, (int)position.Y + 320, 220, 180);
                else if(sprite.Animation == attackLoopAnimation)
                    return new Rectangle((int)position.X + 140 - 40*facing, (int)position.Y + 280, 220, 205);
                else if(sprite.Animation == attackShield2Animation)
                    return new Rectangle((int)position.X + 140 - 40*facing, (int)position.Y + 240, 220, 265);
                else
                    return new Rectangle((int)position.X + 140 - 40*facing, (int)position.Y + 165, 220, 320);
            }
        }

        /// <summary>
        /// Weak spot that a damaging shot must touch (see checkForHitBlock); a shot striking only
        /// CollisionBox is blocked. During attack2 and the shield loop it moves 10 pixels lower per
        /// frame index, so at frame 3 its top is position.Y + 150.
        /// </summary>
        public Rectangle ToHitBox
        {
            get
            {
                // While crouched, the weak spot sits at X + 110 when facing -1, or X + 300 when
                // facing 1.
                if(sprite.Animation == weaponChargeAnimation || sprite.Animation == weaponChargedShotAnimation)
                    return new Rectangle((int)position.X + (facing == -1 ? 110 : 300), (int)position.Y + 220, 80, 100);
                else if(sprite.Animation == attackLoopAnimation)
                    return new Rectangle((int)position.X + 140 - 40*facing + (facing == 1 ? 180 :0), (int)position.Y + 190, 50, 90);
                else if(sprite.Animation == attack2Animation || sprite.Animation == attackShield2Animation)
                    return new Rectangle((int)position.X + 140 - 40*facing + (facing == 1 ? 180 :0), (int)position.Y + 120+10*sprite.FrameIndex, 50, 110);
                else
                    return new Rectangle((int)position.X + 220 - 30*facing, (int)position.Y + 125, 50, 50);
            }
            
        }

        /// <summary>
        /// Matches weapons that are no longer active. UpdateWeapons uses it to drop retired weapons
        /// from the active lists.
        /// </summary>
        System.Predicate<Weapon> P = new System.Predicate<Weapon>((item) => (!item.isActive));
        System.Predicate<Weapon> P1 = new System.Predicate<Weapon>((item) => (!item.isActive));

        SoundEffect fireballSound;
        /// <summary>
        /// Four instances of the shared bullet sound, played in turn through soundCounter.
        /// </summary>
        SoundEffectInstance[] fireBallSoundInstance = new SoundEffectInstance[4];
        
        Vector2 shadowPos = Vector2.Zero;

        /// <summary>
        /// Where spriteHammer is drawn. Attack sets it with an X offset of -199 or +499 depending
        /// on facing.
        /// </summary>
        Vector2 hammerPos = Vector2.Zero;
        /// <summary>
        /// Counts Walk calls since the last turn. Once it passes 150, the patrol reverses.
        /// </summary>
        int maxMoves = 0;

        /// <summary>
        /// Only sprite is created here. Animations, sounds and weapon pools come from LoadContent.
        /// </summary>
        public Guardian()
        {
            this.sprite = new AnimationPlayer();
            isInCycle = false;
        }
        #region Loading
       
        /// <summary>
        /// Loads every animation and sound and fills each of the three pools with 30 inactive
        /// weapons. StartUp reads the active lists created here, so this must run first; calling it
        /// again replaces the pools and lists with fresh ones.
        /// </summary>
        public void LoadContent(ContentManager cm)
        {
            LoadAnimations(cm);

            breathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoBreath"), 0.18f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoWalk"), 0.22f, true);
            windAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoBlowAway"), 0.08f, false);
            attack1Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoAttack1"), 0.08f, false);
            attack2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoAttack2"), 0.04f, false);
            attackLoopAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoAttacLoop"), 0.14f, true);

            attackShield1Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoShieldAttack"), 0.08f, false);
            attackShield2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoShieldAttack2"), 0.12f, true);
            attackChestAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoChestAttack"), 0.12f, false);

            shieldReturnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoShieldReturnPose"), 0.22f, false);
            chestReturnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoReturnPose"), 0.12f, false);

            hammer5Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/Hammer5"), 0.06f, true);
            hammerGroundAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/HammerGround"), 0.14f, true);

            weaponShieldAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/EnergyFromShield"), 0.06f, true);
            lightShieldAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/DropFromShield"), 0.06f, true);


            bigWeaponChestAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/MegaDropChest"), 0.08f, true);
            weaponChestAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/ChestAttackDrop"), 0.3f, true);
            // The dissolve used for bullet hits and misses is loaded from another enemy's folder.
            weaponMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Shot_Dissolve"), 0.07f, false);

            crouchAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoDown1"), 0.07f, false);
            weaponChargeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoDown2"), 0.07f, true);
            weaponChargedShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoDown3"), 0.07f, false);

            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Guardian/GuardianoDefeated"), 0.12f, false);

            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            // The sound asset comes from WeaponAudioManager. Only the instances created from it
            // belong to the guardian.
            fireballSound = WeaponAudioManager.CommonEnemyBulletSound2;

            for(int i = 0; i < fireBallSoundInstance.Length; i++)
            {
                fireBallSoundInstance[i] = fireballSound.CreateInstance();
            }

            offShieldBullet = new List<Weapon>();
            offChestBullet = new List<Weapon>();
            offBigChestBullet = new List<Weapon>();

            shieldBullet = new List<Weapon>();
            chestBullet = new List<Weapon>();
            bigChestBullet = new List<Weapon>();

            // Each pool starts with 30 inactive weapons, which caps how many of each kind can be
            // in flight at once.
            for(int i = 0; i < 30; i++)
            {
                offShieldBullet.Add(new Weapon(Vector2.Zero, weaponShieldAnimation, weaponMissAnimation, weaponMissAnimation));
                offShieldBullet[offShieldBullet.Count - 1].isActive = false;
            }

            for(int i = 0; i < 30; i++)
            {
                offChestBullet.Add(new Weapon(Vector2.Zero, weaponChestAnimation, weaponChestAnimation, weaponChestAnimation));
                offChestBullet[offChestBullet.Count - 1].isActive = false;
            }

            for(int i = 0; i < 30; i++)
            {
                offBigChestBullet.Add(new Weapon(Vector2.Zero, bigWeaponChestAnimation, weaponChestAnimation, weaponChestAnimation));
                offBigChestBullet[offBigChestBullet.Count - 1].isActive = false;
            }
        }
        /// <summary>
        /// Reads an embedded resource of lines of the form x,y into points, in file order. Each
        /// value goes through float.Parse with the current culture. A line without a comma makes
        /// tmpStr[1] throw, and a missing resource gives a null stream, which the StreamReader
        /// constructor rejects.
        /// </summary>
        public List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm)
        {
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie."+fileTraiet);
            List<Vector2> tmpV = new List<Vector2>();
            TextReader tr = new StreamReader(stream);
            String tmp;
            while((tmp = tr.ReadLine()) != null)
            {
                String[] tmpStr = tmp.Split(new char[] {','});
                float x = float.Parse(tmpStr[0]);
                float y = float.Parse(tmpStr[1]);
                tmpV.Add(new Vector2(x, y));
            }
            tr.Close();
            tr.Dispose();
            return tmpV;
        }


        #endregion

        #region Effects
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;

        public override void ShutSounds()
        {
        }

        #endregion

        #region Startup
        /// <summary>
        /// Resets the guardian for a fight. It runs the base StartUp first, then clears the status
        /// and attack flags, zeroes the attack timers, and sets hit points and the spawn point.
        /// Last, it returns any active bullets to their pools. Level 6 gives a variant with 200 hit
        /// points, isBoss cleared, and its own spawn point and patrol limit.
        /// </summary>
        public void StartUp(Difficulty difficulty, int livello)
        {
            StartUp();
            this.isEnemyActive = true;

            this.isBoss = true;
            this.isMidBoss = false;
            this.isBossBeaten = false;

            this.spriteHammer.Animation = null;

            isInCycle = false;
            this.isDying = false;
            this.isBlackHoled = false;
            this.isGettinHit = false;
            this.isFreezed = false;
            this.isFlamed = false;
            this.isWinded = false;
            this.isPoisoned = false;
            this.isBleeding = false;
            this.isBurning = false;
            this.isHammering = false;
            this.isWalking = false;
            this.isShootingChest = false;
            this.isShootingShield = false;
            this.isShootingWind = false;
            this.isShootingBigChest = false;
            this.isReturning = false;
            this.isCausingShakeCamera = false;
            this.isGettinHit = false;
            this.isPoisoned = false;
            this.isFreezed = false;
            this.isBurning = false;
            this.timeBeforeHammer = 0f;
            this.timeToHammer = 0f;
            this.timeBeforeShieldShot = 0f;
            this.timeToShieldShot = 0f;
            this.timeBeforeWeaponShield = 0f;
            this.timeBeforeWeaponChest = 0f;
            this.timeBeforeChargeWeaponShot = 0f;
            this.timeToChargeWeaponShot = 0f;

            // Replaces the 1 s field initialiser, so the hammer becomes available after half a
            // second of close-range waiting.
            this.maxTimeBeforeHammer = 0.5f;

            isOnGround = true;
            
            // Spawn coordinates for the default case; level 6 replaces them below.
            this.position.X = 40958;
            this.position.Y = -2750;

            this.maxMoves = 0;
            
            // Keeps the guardian in its breathing pose and ignoring shots until Update sees the
            // player close by.
            this.isSpawning = true;

            this.facing = -1;
            this.direction = -1;

            this.hitPoints = 350.0f;
            if(livello == 6)
                this.hitPoints = 200.0f;
            this.isHitting = false;
            this.isFreezed = false;
            this.isGettinHit = false;
            this.isActive = true;

            this.minLimitX = 40318;
            if(livello == 6)
            {
                isBoss = false;
                minLimitX = 2318;
                this.position.X = 4958;
                this.position.Y = -2900;
            }

            // Relies on the active lists that LoadContent creates.
            DeactivateWeapons();

            this.level = livello;
        }
        #endregion

        #region Private Methods
        #region Movement

        /// <summary>
        /// Dies lasts maxTimeToDie seconds and adds a hit burst every maxTimeToPutHitDieAnim
        /// seconds. That gives about five bursts, at roughly 0.5, 1.0, 1.5, 2.0 and 2.5 s.
        /// </summary>
        float maxTimeToDie = 3.0f;
        float maxTimeToPutHitDieAnim = 0.5f;
        float timeToDie;
        float timeToPutHitDieAnim;

        Vector2 posHitDie;

        /// <summary>
        /// Patrols back and forth. After 151 calls it reverses, and below minLimitX it is forced to
        /// direction 1 with the counter cleared. While winded the position is left alone, but the
        /// walk animation still plays.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if(!isWinded)
            {
                if(maxMoves > 150)
                {
                    direction *= -1;
                    maxMoves = 0;
                }

                if(position.X < this.minLimitX)
                {
                    direction = 1;
                    maxMoves = 0;
                }

                maxMoves++;

                // 160 pixels per second, halved while poisoned. At 60 updates a second that is
                // about 2.7 pixels per frame.
                velocity.X = (isPoisoned ? 80 : 160)*(float)gameTime.ElapsedGameTime.TotalSeconds;
                position.X += (velocity.X) * direction;
            }
            sprite.PlayAnimation(walkAnimation);
            
        }

        #endregion

        #region Bullets

        /// <summary>
        /// Returns every active bullet to its pool. Going backwards lets RemoveAt run without
        /// skipping elements. StartUp calls it once, and Dies calls it on every frame of the death.
        /// </summary>
        private void DeactivateWeapons()
        {
            for(int i = chestBullet.Count - 1; i >= 0; i--)
            {
                chestBullet[i].isActive = false;
                this.offChestBullet.Add(this.chestBullet[i]);
                chestBullet.RemoveAt(i);
            }

            for(int i = shieldBullet.Count - 1; i >= 0; i--)
            {
                shieldBullet[i].isActive = false;
                this.offShieldBullet.Add(this.shieldBullet[i]);
                shieldBullet.RemoveAt(i);
            }

            for(int i = bigChestBullet.Count - 1; i >= 0; i--)
            {
                bigChestBullet[i].isActive = false;
                offBigChestBullet.Add(bigChestBullet[i]);
                this.bigChestBullet.RemoveAt(i);
            }
        }

        #endregion
        #region Spawn
        private void Spawn()
        {            
        }
        #endregion

        #region Hammering

        /// <summary>
        /// Advances the hammer attack, once per Update while isHammering. The body runs attack1,
        /// then attack2, which lunges forward and brings in the hammer effect from frame 4. Then
        /// comes the looping ground pose, which ends with chestReturn and isReturning set.
        /// </summary>
        public override void Attack()
        {
            if(sprite.Animation == attackLoopAnimation)
            {
                spriteHammer.PlayAnimation(hammerGroundAnimation);
                if(facing == -1)
                    hammerPos.X = position.X -199;
                else
                    hammerPos.X = position.X + 499;
                hammerPos.Y = position.Y + 300;
                timeToHammer += 0.02f;
                // While winded the loop runs on past the limit, so the hammer stays down until the
                // wind wears off.
                if(timeToHammer >= maxTimeToHammer && !isWinded)
                {
                    timeToHammer = 0f;
                    this.spriteHammer.Animation = null;
                    this.isHammering = false;
                    this.isReturning = true;
                    sprite.PlayAnimation(chestReturnAnimation);
                }
            }
            else if(sprite.Animation == attack1Animation)
            {
                this.spriteHammer.Animation = null;
                // Sets Animation and FrameIndex directly so attack2 begins at frame 0 as soon as
                // attack1 has fully played.
                if((sprite.FrameIndex) >= (sprite.Animation.FrameCount - 1))
                {
                    if(sprite.bAnimationDone)
                    {
                        sprite.Animation = attack2Animation;
                        sprite.FrameIndex = 0;
                    }
                }
            }
            else
            {
                // Reached from the first call after attack1 hands over. Each call keeps attack2
                // playing.
                sprite.PlayAnimation(attack2Animation);
                if(sprite.FrameIndex < 6)
                {
                    // Each update during frames 0 to 5 pushes the body 15 pixels toward facing.
                    // The lunge length therefore depends on how many updates each 0.04 s frame
                    // spans.
                    position.X += 15*facing;
                }

                // Frame 4 shows the hammer in the air at Y + 200, later frames show it grounded at
                // Y + 300, and earlier frames show none.
                if(sprite.FrameIndex == 4)
                {  
                    spriteHammer.PlayAnimation(hammer5Animation);
                    if(facing == -1)
                        hammerPos.X = position.X -199;
                    else
                        hammerPos.X = position.X + 499;
                    hammerPos.Y = position.Y + 200;
                }
                else if(sprite.FrameIndex > 4)
                {  
                    spriteHammer.PlayAnimation(hammerGroundAnimation);
                    if(facing == -1)
                        hammerPos.X = position.X -199;
                    else
                        hammerPos.X = position.X + 499;
                    hammerPos.Y = position.Y + 300;
                }
                else
                    this.spriteHammer.Animation = null;

                // At attack2's last frame the ground loop starts and the camera shake flag is
                // raised. Update clears that flag at the start of the next frame, so the shake
                // request lasts one update.
                if((sprite.FrameIndex) >= (sprite.Animation.FrameCount - 1))
                {
                    sprite.Animation = attackLoopAnimation;
                    sprite.FrameIndex = 0;
                    if(!isCausingShakeCamera)
                        isCausingShakeCamera = true;
                }
            }
        }

        #endregion

        #region Unloading
        
        public override void Unloadcontent(Game game)
        {
        }
        #endregion

        #region Dies
        /// <summary>
        /// Runs each frame while isDying, in place of the rest of Update. Bullets are pulled back
        /// into the pools on every call. Until timeToDie reaches maxTimeToDie, a burst of
        /// hitDieAnim plus the hit sound is placed every half second at a random offset, X 100 to
        /// 379 and Y 50 to 429 from position. After that, the death animation is added, the
        /// guardian is marked inactive and dead, and the timer is cleared.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            this.isGettinHit = false;

            this.DeactivateWeapons();

            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;

            if(timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;

                if(timeToPutHitDieAnim >= maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;

                    posHitDie.X = position.X + n.Next(100, 380);
                    posHitDie.Y = position.Y + n.Next(50, 430);

                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, this.sprite, this.facing, 1.0f, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }
                
            }
            else
            {
                cine.Add(deathAnimation, this.position, Vector2.Zero, sprite, facing, 1.0f, this.deathColor, 0.0f);
                this.isActive = false;
                this.isDead = true;
                this.timeToDie = 0.0f;

                SteamAchievs.SetAchiev("TOWER_CRUSHER");
            }

            

            
        }
        #endregion

        #region Shooting
        /// <summary>
        /// Launch point that each Drop method writes before firing.
        /// </summary>
        Vector2 startBullet = Vector2.Zero;

        /// <summary>
        /// Fires one shield bullet, but only if the head of the pool exists and is free. It
        /// configures the weapon, picks one of three launch heights and sends it along a straight
        /// horizontal path. The weapon is moved once at once, then transferred from offShieldBullet
        /// to shieldBullet.
        /// </summary>
        private void DropBulletShield(GameTime gameTime, Cinemation cine)
        {
            if(this.offShieldBullet.Count > 0)
            {
                if(!offShieldBullet[0].isActive)
                {
                    offShieldBullet[0].marginLeft = -18;
                    offShieldBullet[0].marginRight = 32;
                    offShieldBullet[0].marginTop = -18;
                    offShieldBullet[0].marginBottom = 32;
                    offShieldBullet[0].bulletAnimation = weaponShieldAnimation;
                    offShieldBullet[0].bulletHitAnimation = weaponMissAnimation;
                    offShieldBullet[0].bulletMissAnimation = weaponMissAnimation;
                    offShieldBullet[0].distanceToKeepOverGround = 130;
                    offShieldBullet[0].margintToKeepGroundUp = 10;
                    offShieldBullet[0].margintToKeepGroundDown = 20;
                    offShieldBullet[0].marginToKeepLeftFootFollowGroundUp = 80;
                    offShieldBullet[0].marginToKeepLeftFootFollowGroundDown = 80;
                    offShieldBullet[0].velocityY = 0;
                    offShieldBullet[0].StartUp(startBullet);
                    offShieldBullet[0].speed = 0.51f;
                    offShieldBullet[0].scale = 1.01f;
                    offShieldBullet[0].color = Color.White;
                    offShieldBullet[0].isRotatingFollowingAim = true;
                    offShieldBullet[0].isRotatingPerSe = false;
                    offShieldBullet[0].isOnGround = false;
                    offShieldBullet[0].feelsGravity = false;
                    offShieldBullet[0].mustGoOverGround = 0;
                    offShieldBullet[0].timeToLive = 0;

                    // Launch X is position.X + 165, shifted 160 further when facing 1. The roll
                    // sets Y to 310, 385 or 450 below position, one third each.
                    int adX = 0;
                    if(facing == 1) adX = 160;
                    switch(n.Next(3))
                    {
                        case 0:
                            startBullet.X = this.Position.X + 165 + adX;
                            startBullet.Y = this.Position.Y + 310;
                            break;
                        case 1:
                            startBullet.X = this.Position.X + 165 + adX;
                            startBullet.Y = this.Position.Y + 385;
                            break;
                        case 2:
                            startBullet.X = this.Position.X + 165 + adX;
                            startBullet.Y = this.Position.Y + 450;
                            break;

                    }

                    cine.Add(lightShieldAnimation, this.startBullet, this.sprite, this.facing, 1.01f, Color.White, 0);
                    // A path of 2400 along X and nothing along Y, in the facing direction.
                    offShieldBullet[0].loadTraiettoria(new Vector2(2400, 0), this.facing, 0);
                    
                    offShieldBullet[0].isActive = true;
                    offShieldBullet[0].sprite.PlayAnimation(weaponShieldAnimation);
                    offShieldBullet[0].Shoot(startBullet, -facing, 0);
                    offShieldBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    
                    shieldBullet.Add(offShieldBullet[0]);
                    offShieldBullet.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Fires an aimed big bullet from position + (215, 220) at dest, which Update passes as the
        /// player's position. The aim is split into sign and size: the direction fields take the
        /// signs, and the trajectory is |dx| * 2.5 with dy * 2.5 kept signed. Example: position
        /// (800, 200) and target (1000, 500) give start (1015, 420). The offset is (1050, 550) -
        /// (1015, 420) = (35, 130), directions 1 and 1, trajectory (87.5, 325).
        /// </summary>
        private void DropBulletBigChestShot(GameTime gameTime, Cinemation cine, Vector2 dest)
        {
            if(this.offBigChestBullet.Count > 0)
            {
                if(!offBigChestBullet[0].isActive)
                {
                    // Uses the directionX the pooled weapon had when it was last fired; the new
                    // direction is set further down.
                    offBigChestBullet[0].marginLeft = offBigChestBullet[0].directionX == 1 ? 10 : -10;
                    offBigChestBullet[0].marginRight = 30;
                    offBigChestBullet[0].marginTop = -5;
                    offBigChestBullet[0].marginBottom = 30;
                    offBigChestBullet[0].bulletAnimation = bigWeaponChestAnimation;
                    offBigChestBullet[0].bulletHitAnimation = weaponMissAnimation;
                    offBigChestBullet[0].bulletMissAnimation = weaponMissAnimation;
                    offBigChestBullet[0].distanceToKeepOverGround = 130;
                    offBigChestBullet[0].margintToKeepGroundUp = 10;
                    offBigChestBullet[0].margintToKeepGroundDown = 20;
                    offBigChestBullet[0].marginToKeepLeftFootFollowGroundUp = 80;
                    offBigChestBullet[0].marginToKeepLeftFootFollowGroundDown = 80;
                    offBigChestBullet[0].velocityY = 0;
                    offBigChestBullet[0].StartUp(startBullet);
                    offBigChestBullet[0].speed = 1.01f;
                    offBigChestBullet[0].scale = 1.01f;
                    offBigChestBullet[0].color = Color.White;
                    offBigChestBullet[0].isRotatingFollowingAim = true;
                    offBigChestBullet[0].isRotatingPerSe = false;
                    offBigChestBullet[0].isOnGround = false;
                    offBigChestBullet[0].feelsGravity = false;
                    offBigChestBullet[0].mustGoOverGround = 0;
                    offBigChestBullet[0].timeToLive = 0;

                    startBullet.X = this.Position.X + 215;
                    startBullet.Y = this.Position.Y + 220;

                    // Aims 50 pixels right of and below dest.
                    dest.X += 50;
                    dest.Y += 50;
                    dest.X -= startBullet.X;
                    dest.Y -= startBullet.Y;

                    if(dest.X < 0)
                        offBigChestBullet[0].directionX = -1;
                    else
                        offBigChestBullet[0].directionX = 1;

                    if(dest.Y < 0)
                        offBigChestBullet[0].directionY = -1;
                    else
                        offBigChestBullet[0].directionY = 1;

                    dest.X = Math.Abs(dest.X)*2.5f;
                    dest.Y = dest.Y*2.5f;
                    offBigChestBullet[0].loadTraiettoria(dest, offBigChestBullet[0].directionX, 0);

                    offBigChestBullet[0].isActive = true;
                    offBigChestBullet[0].sprite.PlayAnimation(bigWeaponChestAnimation);
                    offBigChestBullet[0].Shoot(startBullet, -facing, 0);
                    offBigChestBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

                    bigChestBullet.Add(offBigChestBullet[0]);
                    offBigChestBullet.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// True while any of the three active lists holds a bullet.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            if(shieldBullet.Count > 0 || chestBullet.Count > 0 || bigChestBullet.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Same aiming as DropBulletBigChestShot, but with the small chest animation. marginLeft is
        /// first derived from the weapon's previous directionX, and after firing it is set again
        /// from the new one.
        /// </summary>
        private void DropBulletChest(GameTime gameTime, Cinemation cine, Vector2 dest)
        {
            if(this.offChestBullet.Count > 0)
            {
                if(!offChestBullet[0].isActive)
                {
                    offChestBullet[0].marginLeft = 40*offChestBullet[0].directionX;
                    offChestBullet[0].marginRight = 20;
                    offChestBullet[0].marginTop = -5;
                    offChestBullet[0].marginBottom = 20;
                    offChestBullet[0].bulletAnimation = weaponChestAnimation;
                    offChestBullet[0].bulletHitAnimation = weaponMissAnimation;
                    offChestBullet[0].bulletMissAnimation = weaponMissAnimation;
                    offChestBullet[0].distanceToKeepOverGround = 130;
                    offChestBullet[0].margintToKeepGroundUp = 10;
                    offChestBullet[0].margintToKeepGroundDown = 20;
                    offChestBullet[0].marginToKeepLeftFootFollowGroundUp = 80;
                    offChestBullet[0].marginToKeepLeftFootFollowGroundDown = 80;
                    offChestBullet[0].velocityY = 0;
                    offChestBullet[0].StartUp(startBullet);
                    offChestBullet[0].speed = 1.01f;
                    offChestBullet[0].scale = 1.01f;
                    offChestBullet[0].color = Color.White;
                    offChestBullet[0].isRotatingFollowingAim = true;
                    offChestBullet[0].isRotatingPerSe = false;
                    offChestBullet[0].isOnGround = false;
                    offChestBullet[0].feelsGravity = false;
                    offChestBullet[0].mustGoOverGround = 0;
                    offChestBullet[0].timeToLive = 0;

                    startBullet.X = this.Position.X + 215;
                    startBullet.Y = this.Position.Y + 220;

                    dest.X += 50;
                    dest.Y += 50;
                    dest.X -= startBullet.X;
                    dest.Y -= startBullet.Y;

                    if(dest.X < 0)
                        offChestBullet[0].directionX = -1;
                    else
                        offChestBullet[0].directionX = 1;

                    if(dest.Y < 0)
                        offChestBullet[0].directionY = -1;
                    else
                        offChestBullet[0].directionY = 1;

                    dest.X = Math.Abs(dest.X)*2.5f;
                    dest.Y = dest.Y*2.5f;
                    offChestBullet[0].loadTraiettoria(dest, offChestBullet[0].directionX, 0);

                    offChestBullet[0].isActive = true;
                    offChestBullet[0].sprite.PlayAnimation(weaponChestAnimation);
                    offChestBullet[0].Shoot(startBullet, -facing, 0);
                    offChestBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

                    // For a shot aimed left, directionX is -1, giving marginLeft -20.
                    offChestBullet[0].marginLeft = 20*offChestBullet[0].directionX;

                    chestBullet.Add(offChestBullet[0]);
                    offChestBullet.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Drives the charged shot through three animations. The crouch plays until it finishes,
        /// then the charge loop is held for 2.5 s, then the release fires the big bullet at its
        /// frame 3. Clearing isShootingBigChest there stops Update calling this routine, so one
        /// bullet is fired, and isReturning holds other actions until the release animation ends.
        /// While poisoned it returns at once and no phase advances.
        /// </summary>
        private void ShootChargeBigChest(GameTime gameTime, Cinemation cine, Vector2 pos, AudioManager audio)
        {
            if(isPoisoned) return;
            if(sprite.Animation == crouchAnimation)
            {
                if((sprite.FrameIndex) >= (sprite.Animation.FrameCount - 1))
                {
                    if(sprite.bAnimationDone)
                    {
                        sprite.PlayAnimation(weaponChargeAnimation);
                        timeToChargeWeaponShot = 0;
                        // Round-robin over the four sound instances, wrapping from 3 back to 0.
                        audio.PlaySound(fireBallSoundInstance[soundCounter]);
                        soundCounter++;
                        if(soundCounter > fireBallSoundInstance.Length - 1)
                            soundCounter = 0;
                    }
                }
            }
            else if(sprite.Animation == weaponChargeAnimation)
            {
                timeToChargeWeaponShot+= (float)gameTime.ElapsedGameTime.TotalSeconds;
                
                if(timeToChargeWeaponShot > maxTimeToChargeWeaponShot)
                {
                    timeToChargeWeaponShot = 0;
                    sprite.PlayAnimation(weaponChargedShotAnimation);
                }
                
            }
            else if(sprite.Animation == weaponChargedShotAnimation)
            {
                if(sprite.FrameIndex == 3)
                {
                    DropBulletBigChestShot(gameTime, cine, pos);
                    this.isReturning = true;
                    this.isShootingBigChest = false;
                }

                
            }
        }
        
        
        /// <summary>
        /// Wind blast. At frame 5, if the player is not already being pushed back, the sound plays.
        /// A player within 400 pixels horizontally and between position.Y and position.Y + 500 is
        /// then pushed back for 0.7 s at speed 6, facing opposite to the guardian. Setting
        /// isBackoffing stops the push from repeating while frame 5 lasts. The attack ends with its
        /// animation.
        /// </summary>
        private void ShootWind(GameTime gameTime, Player kandar, AudioManager audio)
        {
            if(isPoisoned) return;

            if(sprite.FrameIndex == 5 && !kandar.isBackoffing)
            {
                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
                if(Math.Abs(kandar.Position.X - this.position.X) < 400 && kandar.Position.Y > position.Y && kandar.Position.Y < position.Y + 500)
                {
                    kandar.facing = -this.facing;     
                    kandar.BackOffTime = 0.7f;
                    kandar.backOffSpeed = 6.0F;
                    kandar.isBackoffing = true;                
                }
            }

            if((sprite.FrameIndex) >= (sprite.Animation.FrameCount - 1))
            {
                if(sprite.bAnimationDone)
                {
                    this.isShootingWind = false;
                }
            }
        }

        /// <summary>
        /// Fires one chest bullet at frame 3, guarded by hasShotChest. Once the chest animation has
        /// finished it clears both flags, so the next chest attack can fire again.
        /// </summary>
        private void ShootChest(GameTime gameTime, Cinemation cine, Vector2 pos, AudioManager audio)
        {
            if(isPoisoned) return;

            if(sprite.FrameIndex == 3 && !hasShotChest)
            {
                DropBulletChest(gameTime, cine, pos);
                hasShotChest = true;
                audio.PlaySound(fireBallSoundInstance[soundCounter]);
                soundCounter++;
                if(soundCounter > fireBallSoundInstance.Length - 1)
                    soundCounter = 0;
            }

            if((sprite.FrameIndex) >= (sprite.Animation.FrameCount - 1))
            {
                if(sprite.bAnimationDone)
                {
                    this.isShootingChest = false;
                    hasShotChest = false;
                }
            }
        }

        /// <summary>
        /// Shield attack: attackShield1 plays once, then attackShield2 loops. During the loop a
        /// bullet drops every 0.35 s, and after 3.5 s the loop gives way to shieldReturn with
        /// isReturning set. Both timers advance only while the loop animation is playing.
        /// </summary>
        private void ShootShield(GameTime gameTime, Cinemation cine, AudioManager audio)
        {
            if(isPoisoned) return;

            if(sprite.Animation == attackShield2Animation)
            {
                this.timeBeforeWeaponShield += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if(this.timeBeforeWeaponShield > this.maxTimeBeforeWeaponShield)
                {
                    this.timeBeforeWeaponShield = 0;
                    this.DropBulletShield(gameTime, cine);
                    audio.PlaySound(fireBallSoundInstance[soundCounter]);
                    soundCounter++;
                    if(soundCounter > fireBallSoundInstance.Length - 1)
                        soundCounter = 0;
                }

                this.timeToShieldShot += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if(this.timeToShieldShot > this.maxTimeToShieldShot)
                {
                    this.timeToShieldShot = 0;
                    this.isShootingShield = false;

                    sprite.PlayAnimation(shieldReturnAnimation);
                    this.isReturning = true;
                    return;
                }
            }

            // Moves to the loop only after the opening animation has reached its last frame and
            // reported done.
            if(sprite.Animation == attackShield1Animation)
                if((sprite.FrameIndex) >= (sprite.Animation.FrameCount - 1))
                    if(sprite.bAnimationDone)
                        sprite.PlayAnimation(attackShield2Animation);
        }

        public void Shoot(GameTime gameTime, Vector2 dest, Cinemation cine)
        {
        }
        #endregion

        #region UpdateWeapons
        /// <summary>
        /// Runs once per frame for each active list. Every bullet is moved, then retired if it
        /// touches the familiar, the player's body or head, or reaches Y 1000. Retired bullets are
        /// appended to their pool with a miss effect inside the forward loop, and a backward loop
        /// then removes them from the active list using P. Between the two loops a retired weapon
        /// sits in both lists.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, ref GroundTile[] grounds, Player kandar)
        {
            for(int i = 0; i < shieldBullet.Count; i++)
            {
                shieldBullet[i].Move(gameTime.ElapsedGameTime.Milliseconds, cine);

                if(kandar.FamiglioBlackDemon.isActive)
                {
                    if(shieldBullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                    {
                        // The familiar is told to play its slashing reaction, and the bullet is
                        // stopped with its hit effect.
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        shieldBullet[i].isActive = false;
                        cine.Add(shieldBullet[i].bulletHitAnimation, shieldBullet[i].HitBoxPosition, shieldBullet[i].sprite, this.direction, shieldBullet[i].scale, Color.White, 0);
                    }
                }

                // Only the player's hit flag is set here, and the bullet is retired either way.
                if(shieldBullet[i].HitBox.Intersects(kandar.HitBox) || shieldBullet[i].HitBox.Intersects(kandar.HeadHitBox))
                {
                    if(!kandar.isGettingHit)
                        kandar.isGettingHit = true;
                    shieldBullet[i].isActive = false;
                }

                // A bullet at Y 1000 or beyond is retired even if it touched nothing.
                if(shieldBullet[i].Position.Y >= 1000) shieldBullet[i].isActive = false;
                if(!shieldBullet[i].isActive)
                {
                    offShieldBullet.Add(shieldBullet[i]);
                    cine.Add(shieldBullet[i].bulletMissAnimation, shieldBullet[i].Position, sprite, 1, 1.01f, Color.White, 0);
                }
            }

            // Backwards, so RemoveAt does not shift elements that have not been checked yet.
            for(int i = shieldBullet.Count - 1; i >= 0; i--)
            {
                if(this.P(shieldBullet[i])) this.shieldBullet.RemoveAt(i);
            }

            for(int i = 0; i < chestBullet.Count; i++)
            {
                chestBullet[i].Move(gameTime.ElapsedGameTime.Milliseconds, cine);

                if(kandar.FamiglioBlackDemon.isActive)
                {
                    if(chestBullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                    {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        chestBullet[i].isActive = false;
                        cine.Add(chestBullet[i].bulletHitAnimation, chestBullet[i].HitBoxPosition, chestBullet[i].sprite, this.direction, chestBullet[i].scale, Color.White, 0);
                    }
                }

                if(chestBullet[i].HitBox.Intersects(kandar.HitBox) || chestBullet[i].HitBox.Intersects(kandar.HeadHitBox))
                {
                    if(!kandar.isGettingHit)
                        kandar.isGettingHit = true;
                    chestBullet[i].isActive = false;
                }
                if(chestBullet[i].Position.Y >= 1000) chestBullet[i].isActive = false;
                if(!chestBullet[i].isActive)
                {
                    offChestBullet.Add(chestBullet[i]);
                    cine.Add(chestBullet[i].bulletMissAnimation, chestBullet[i].Position, sprite, 1, 1.01f, Color.White, 0);
                }
            }

            for(int i = chestBullet.Count - 1; i >= 0; i--)
            {
                if(this.P(chestBullet[i])) this.chestBullet.RemoveAt(i);
            }

            for(int i = 0; i < bigChestBullet.Count; i++)
            {
                bigChestBullet[i].Move(gameTime.ElapsedGameTime.Milliseconds, cine);
                // The big bullet's animation is reassigned and replayed every frame.
                bigChestBullet[i].sprite.Animation = bigWeaponChestAnimation;
                bigChestBullet[i].sprite.PlayAnimation(bigWeaponChestAnimation);
                if(kandar.FamiglioBlackDemon.isActive)
                {
                    if(bigChestBullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                    {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        bigChestBullet[i].isActive = false;
                        cine.Add(bigChestBullet[i].bulletHitAnimation, bigChestBullet[i].HitBoxPosition, bigChestBullet[i].sprite, this.direction, bigChestBullet[i].scale, Color.White, 0);
                    }
                }

                if(bigChestBullet[i].HitBox.Intersects(kandar.HitBox) || bigChestBullet[i].HitBox.Intersects(kandar.HeadHitBox))
                {
                    if(!kandar.isGettingHit)
                        kandar.isGettingHit = true;
                    bigChestBullet[i].isActive = false;
                }

                if(bigChestBullet[i].Position.Y >= 1000) bigChestBullet[i].isActive = false;
                if(!bigChestBullet[i].isActive)
                {
                    offBigChestBullet.Add(bigChestBullet[i]);
                    cine.Add(bigChestBullet[i].bulletMissAnimation, bigChestBullet[i].Position, sprite, 1, 1.01f, Color.White, 0);
                }
            }

            for(int i = bigChestBullet.Count - 1; i >= 0; i--)
            {
                if(this.P(bigChestBullet[i])) this.bigChestBullet.RemoveAt(i);
            }
        }
        #endregion

        #region Famiglio collision
        /// <summary>
        /// Damage from the player's familiar. Any overlap with CollisionBox counts, not just the
        /// weak spot, and costs the full damage. When hit points reach zero the guardian starts
        /// dying, keeps hitAnimation for the death bursts and switches off its shield bullets.
        /// Ignored once dying.
        /// </summary>
        public override void UpdateFamiglioCollision(Microsoft.Xna.Framework.Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, Microsoft.Xna.Framework.Audio.SoundEffectInstance hitSoundI, AudioManager audio) 
        {
            if(this.isDying) return;
            if(CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                

                if(hitPoints <= 0 && this.isActive && !this.isDying)
                {
                    this.isDying = true;
                    this.hitDieAnim = hitAnimation;

                    // Only shield bullets are switched off here. Dies later pulls every list back
                    // into its pool.
                    foreach(Bullet b in this.shieldBullet)
                    {
                        b.isActive = false;
                    }
                }
            }
        }
        #endregion

        #region Bullet Collision
        /// <summary>
        /// Resolves the player's shots against the guardian; nothing happens while spawning.
        /// isFlamed and isGettinHit are cleared first and set again only by this frame's hits, so
        /// Draw's hit tint lasts one frame per hit. A shot touching ToHitBox deals damage and may
        /// poison, bleed or burn; one touching only CollisionBox is blocked.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if(isSpawning) return;

            isFlamed = false;
            isGettinHit = false;
            foreach(Weapon a in lb)
            {
                if(checkForHitBlock(a))
                {
                    // Shots that can pass through enemies keep flying after the hit.
                    if(!a.isEnemyPassable)
                        a.isActive = false;
                    isGettinHit = true;
                    // A freezing shot adds 10. Damage 5 with mustFreeze takes 15 points.
                    hitPoints -= (a.damage + (a.mustFreeze ? 10 : 0));
                    cine.Add(a.bulletHitAnimation, a.Position, a.sprite, facing, a.scale, a.color, 0);
                    if(a.isEnemyPassable)
                    {
                        if(a.hitPassableSoundInstance != null)
                            audio.PlaySound(a.hitPassableSoundInstance);
                    }
                    else
                        a.PlayHitSound(audio);
                    if(a.mustPoison && !this.isPoisoned)
                    {
                        if(!this.isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            // The label appears only when the poison starts, centred on the body
                            // and 40 pixels above the shot.
                            txtToDraw.Add(strEffect, 1.0f, new Vector2(this.CollisionBox.X + this.CollisionBox.Width/2, a.Position.Y - 40), 20, Color.Violet, true, a.facing, true);
                        }
                        this.isPoisoned = true;
                    }
                    if(a.mustFlame)
                    {
                        this.isFlamed = true;
                        this.deathColor = Color.Red;
                    }
                    if(a.mustBleed)
                    {
                        if(!this.isBleeding)
                        {
                            strEffect.Clear();
                            strEffect.Append("BLEEDS!");
                            txtToDraw.Add(strEffect, 1.0f, new Vector2(this.CollisionBox.X + this.CollisionBox.Width/2, a.Position.Y - 40), 20, Color.Red, true, a.facing, true);
                        }
                        this.isBleeding = true;
                        
                    }
                    if(a.mustBurn)
                    {
                        if(!this.isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1.0f, new Vector2(this.CollisionBox.X + this.CollisionBox.Width/2, a.Position.Y - 40), 20, Color.Red, true, a.facing, true);
                        }
                        this.isBurning = true;
                        this.isFlamed = true;
                        this.deathColor = Color.Red;
                    }

                    // Score is ten times the damage, doubled with hasQuadrifoglio. The floating
                    // text always shows the undoubled figure, so damage 5 shows -50 and adds 50 or
                    // 100.
                    if(a.damage > 0)
                    {
                        kandar.scorePoints += ((int)a.damage)*10*(kandar.hasQuadrifoglio ? 2 : 1);
                        sHit.Clear();
                        sHit.Append("-"+((int)a.damage)*10);
                        txtToDraw.Add(sHit, 1.5f, new Vector2(a.Position.X + a.directionX*100, a.Position.Y-20), 5f, Color.Red, true, a.facing, true);
                    }

                    // Runs after the flame and burn branches, so after any hit deathColor is
                    // White, or Cyan for a freezing shot.
                    this.deathColor = Color.White;
                    if(a.mustFreeze) this.deathColor = Color.Cyan;

                    // The killing blow adds 3000, or 6000 when doubled, and its hit animation
                    // becomes the burst that Dies repeats.
                    if(hitPoints <= 0 && this.isActive && !this.isDying)
                    {
                        kandar.scorePoints += 3000*(kandar.hasQuadrifoglio ? 2 : 1);
                        isEnemyActive = false;
                        this.isDying = true;
                        this.hitDieAnim = a.bulletHitAnimation;

                        foreach(Bullet b in this.shieldBullet)
                        {
                            b.isActive = false;
                        }
                    }
                }
                else if(checkForBlock(a))
                {
                    isBlocking = true;
                    if(!a.isMagicWeapon || !a.isEnemyPassable)
                        cine.Add(a.bulletMissAnimation, a.Position, a.sprite, facing, a.scale, Color.White, 0);
                    a.PlayMissSound(audio);
                    if(!a.isEnemyPassable)
                        a.isActive = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// True when the shot overlaps the player's HitBox.
        /// </summary>
        public bool spitterHits(Player player, Weapon shot)
        {
            if(shot.HitBox.Intersects(player.HitBox))
            {
                return true;
            }
            return false;

        }

        #endregion

        #region Public Methods
        #region Update

        /// <summary>
        /// A 60 by 20 rectangle placed 100 pixels below the player's LeftHead. It tells whether the
        /// player stands on the grounded hammer.
        /// </summary>
        Rectangle kandarFeets;

        /// <summary>
        /// Per-frame driver. Dying and spawning are handled first, and each excludes the rest.
        /// Otherwise it clears bullets while winded, turns toward the player and starts at most one
        /// attack when idle. It then advances whichever attack flags are set, or walks if none are.
        /// Last come contact, hammer, player-shot and own-bullet collisions, in that order.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, 
            ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            
            // In level 6 the guardian is retired outright once the player's X exceeds 6000 while Y
            // is -3450 or less.
            if(level == 6)
            {
                if(kandar.Position.X > 6000 && kandar.Position.Y <= -3450)
                {
                    this.isActive = false;
                    this.isEnemyActive = false;
                    this.isDead = true;
                }
            }

            

            if(isDying)
            {
                // Cleared here because the hammer check further down is skipped while dying.
                kandar.isOnGroundHammer = false;
                Dies(cine, audio, gameTime);
                return;
            }
            if(isSpawning)
            {
                isGettinHit = false;
                sprite.PlayAnimation(breathAnimation);

                // Wakes when the player is within 320 pixels horizontally, within 400 vertically
                // and at a larger Y than the guardian. Until then only the breathing pose plays,
                // and shots are ignored.
                if(Math.Abs(kandar.Position.X - this.position.X) < 320 && Math.Abs(kandar.Position.Y - this.position.Y) < 400 && kandar.Position.Y > position.Y)
                    isSpawning = false;
            }
            else
            {
                // While winded, every bullet in flight is switched off with a hit effect each
                // frame. The wind wears off after maxTimeToBeWinded seconds.
                if(this.isWinded)
                {
                    foreach(Weapon b in shieldBullet)
                    {
                        b.isActive = false;
                        cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, this.direction, b.scale, Color.White, 0);
                    }

                    foreach(Weapon c in chestBullet)
                    {
                        c.isActive = false;
                        cine.Add(c.bulletHitAnimation, c.HitBoxPosition, c.sprite, this.direction, c.scale, Color.White, 0);
                    }

                    foreach(Weapon c in bigChestBullet)
                    {
                        c.isActive = false;
                        cine.Add(c.bulletHitAnimation, c.HitBoxPosition, c.sprite, this.direction, c.scale, Color.White, 0);
                    }

                    timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if(timeToBeWinded > maxTimeToBeWinded)
                    {
                        timeToBeWinded = 0.0f;
                        this.isWinded = false;
                    }
                }

                // Recomputed every frame with a 200-pixel bias. At position.X 1000 the guardian
                // faces 1 only when the player is past X 1200.
                facing = -1;
                if(kandar.Position.X > (position.X+200))
                    facing = 1;

                // Reset every frame so that a shake raised by Attack lasts a single update.
                this.isCausingShakeCamera = false;
                // Ranged choice, beyond 220 pixels. All three cooldowns advance while idle, and a
                // roll of 0, 1 or 2 picks the charged, shield or chest attack. The pick starts
                // only if its cooldown is full; otherwise nothing starts and the roll repeats next
                // frame.
                if(System.Math.Abs(kandar.Position.X - this.position.X) > 220 && !this.isPoisoned && !this.isWinded)
                {
                
                    if(!this.isShootingShield && !this.isShootingChest && !this.isHammering && !this.isReturning && !this.isShootingWind && !this.isShootingBigChest)
                    {
                        this.timeBeforeChargeWeaponShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        this.timeBeforeShieldShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        this.timeBeforeChestShot += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        int nS = n.Next(3);
                        if(nS == 0)
                        {
                            if(timeBeforeChargeWeaponShot >= maxTimeBeforeChargeWeaponShot)
                            {
                                timeBeforeChargeWeaponShot = 0;
                                // Starting the charged shot also restarts the chest cooldown, and
                                // the chest attack below does the reverse.
                                this.timeBeforeChestShot = 0;
                                isShootingBigChest = true;
                                sprite.FrameIndex = 0;
                                sprite.PlayAnimation(crouchAnimation);
                            }
                        }
                        else if(nS == 1)
                        {
                            if(timeBeforeShieldShot >= maxTimeBeforeShieldShot)
                            {
                                timeBeforeShieldShot = 0;
                                isShootingShield = true;
                                sprite.FrameIndex = 0;
                                sprite.PlayAnimation(attackShield1Animation);
                            }
                        }
                        else
                        {
                            if(timeBeforeChestShot >= maxTimeBeforeChestShot)
                            {
                                timeBeforeChestShot = 0;
                                timeBeforeChargeWeaponShot = 0;
                                isShootingChest = true;
                                sprite.FrameIndex = 0;
                                sprite.PlayAnimation(attackChestAnimation);
                            }
                        }
                    }
                }

            
                // Close choice, at 300 pixels or less. Between 221 and 300 both blocks run, but an
                // attack started above sets a flag that fails the idle check here, so at most one
                // attack begins per frame. Within 200 only the wind blast can start, every 3 s.
                // Between 201 and 300 a roll of 0 to 5 gives chest, charged shot or hammer, one
                // third each, subject to their cooldowns.
                if(System.Math.Abs(kandar.Position.X - this.position.X) <= 300 && !this.isPoisoned && !this.isWinded)
                {
                    if(!this.isShootingShield && !this.isShootingChest && !this.isHammering && !this.isReturning && !this.isShootingWind && !this.isShootingBigChest)
                    {
                        // The hammer cooldown only fills while the player is at least 200 pixels
                        // away.
                        if(System.Math.Abs(kandar.Position.X - this.position.X) >= 200) this.timeBeforeHammer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        this.timeBeforeChestShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        this.timeBeforeWindShot += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if(System.Math.Abs(kandar.Position.X - this.position.X) <= 200)
                        {
                            if(timeBeforeWindShot >= maxTimeBeforeWindShot)
                            {
                                timeBeforeWindShot = 0;
                                isShootingWind = true;
                                sprite.FrameIndex = 0;
                                sprite.PlayAnimation(windAnimation);
                            }
                        }
                        else
                        {                        
                            int nS = n.Next(6);
                            if(nS < 2)
                            {
                                if(timeBeforeChestShot >= maxTimeBeforeChestShot)
                                {
                                    timeBeforeChestShot = 0;
                                    isShootingChest = true;
                                    sprite.FrameIndex = 0;
                                    sprite.PlayAnimation(attackChestAnimation);
                                }
                            }
                            else if(nS >= 2 && nS < 4)
                            {
                                if(timeBeforeChargeWeaponShot >= maxTimeBeforeChargeWeaponShot)
                                {
                                    timeBeforeChargeWeaponShot = 0;
                                    this.timeBeforeChestShot = 0;
                                    isShootingBigChest = true;
                                    sprite.FrameIndex = 0;
                                    sprite.PlayAnimation(crouchAnimation);
                                }
                            }
                            else
                            {
                                if(timeBeforeHammer >= maxTimeBeforeHammer)
                                {
                                    timeBeforeHammer = 0;
                                    isHammering = true;
                                    sprite.FrameIndex = 0;
                                    sprite.PlayAnimation(attack1Animation);
                                }
                            }
                        }
                    }
                }

                // A closing pose ends once its last frame has finished. This also covers the
                // release animation of the charged shot.
                if(isReturning)
                {
                    if((sprite.FrameIndex) >= (sprite.Animation.FrameCount - 1))
                        if(sprite.bAnimationDone)
                            this.isReturning = false;
                }

            
                // Each set flag hands this frame to its routine. The routine moves the attack
                // through its animations and, at the end, clears the flag or sets isReturning.
                if(this.isHammering)
                {
                    this.Attack();
                }
                if(this.isShootingShield)
                {       
                    this.ShootShield(gameTime, cine, audio);             
                }
                if(this.isShootingBigChest)
                {       
                    this.ShootChargeBigChest(gameTime, cine, kandar.Position, audio);             
                }
                if(this.isShootingChest)
                {
                    this.ShootChest(gameTime, cine, kandar.Position, audio);
                }
                if(this.isShootingWind)
                {
                    this.ShootWind(gameTime, kandar, audio);
                }

                // Walking and step sounds happen only when no attack or closing pose is active.
                if(!this.isShootingChest && !this.isShootingShield && !this.isHammering && !this.isReturning && !this.isShootingWind && !this.isShootingBigChest)
                {
                    if(this.canPlayAudioStep && sprite.Animation == walkAnimation &&
                        (sprite.FrameIndex == 4 || sprite.FrameIndex == 0))
                    {
                        audio.PlaySound(WeaponAudioManager.CommonBossStepSoundInstance);
                        this.canPlayAudioStep = false;
                    }
                    else
                        this.canPlayAudioStep = true;

                    this.Walk(gameTime);
                }

                // Touching the body hurts the player unless the guardian is frozen.
                if(CollisionBox.Intersects(kandar.HitBox) && !isFreezed &&!kandar.isGettingHit)
                    kandar.isGettingHit = true;

            kandarFeets.X = (int)kandar.LeftHead.X;
            kandarFeets.Y = (int)kandar.LeftHead.Y + 100;
            kandarFeets.Width = 60;
            kandarFeets.Height = 20;

            // The player counts as standing on the hammer while the ground animation plays, the
            // feet rectangle touches HammerGroundBox and the player is not jumping.
            if(spriteHammer.Animation == hammerGroundAnimation && kandarFeets.Intersects(HammerGroundBox) && !kandar.isJumping)
            {
                kandar.isOnGroundHammer = true;
            }
            else
                kandar.isOnGroundHammer = false;

            // The slam hurts from attack2 frame 6 onward when the player touches the head or shaft
            // strip, unless standing on the hammer. HammerGroundBox is evaluated first here, which
            // refreshes the field that HammerAstaGroundBox reads.
            if(((HammerGroundBox.Intersects(kandar.HitBox) || HammerAstaGroundBox.Intersects(kandar.HitBox)) &&
                sprite.Animation == attack2Animation && sprite.FrameIndex > 5 && 
                !kandar.isOnGroundHammer && !isFreezed) && !kandar.isGettingHit)
                kandar.isGettingHit = true;

                // Player shots are resolved before the guardian's own bullets are moved and
                // checked.
                this.UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                this.UpdateWeapons(gameTime, cine, ref grounds, kandar);

                // Falling to Y 1000 or beyond retires the guardian.
                if(this.position.Y > 1000)
                    this.isActive = false;
            }
        }
        #endregion
        #region CollisionBullet

        /// <summary>
        /// True for a ready shot overlapping the weak spot ToHitBox.
        /// </summary>
        public bool checkForHitBlock(Weapon b)
        {
            if(b.isActiveAndReady() && b.HitBox.Intersects(this.ToHitBox))
            {
                return true;
            }
            return false;
        }
        

        /// <summary>
        /// True for a ready shot overlapping the body. UpdateBulletCollision asks this only after
        /// checkForHitBlock has failed.
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
            if(b.isActiveAndReady() && b.HitBox.Intersects(this.CollisionBox))
            {
                return true;
            }
            return false;
        }

        #endregion
        #region TimeDelimited

        /// <summary>
        /// True while the body sprite's frame index equals the last frame of chosenAnimation,
        /// whatever animation is actually playing.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if(this.sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            return false;
        }

        #endregion
        #region Draw
        /// <summary>
        /// Draws the bullets of all three active lists.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            foreach(Weapon w in shieldBullet)
            {
                w.Draw(sb, gameTime, isGameAnimatingSprites);
            }

            foreach(Weapon w in chestBullet)
            {
                w.Draw(sb, gameTime, isGameAnimatingSprites);
            }

            foreach(Weapon w in this.bigChestBullet)
            {
                w.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        /// <summary>
        /// Draws the body with a tint chosen in order: deathColor when hit or frozen, a flickering
        /// violet while poisoned, red for a flaming hit, then a cycling burn colour. Each later
        /// rule overrides the earlier ones. When frozen, the animation is halted and only the body
        /// is drawn. Otherwise the bullets are drawn first, then the hammer effect, then the body.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if(sprite.Animation == null) return;

            // A facing of 0 keeps the previous flip.
            if(facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if(facing > 0) flip = SpriteEffects.None;

            Color c = Color.White;

            if(isGettinHit || isFreezed)
                c = this.deathColor;
            if(isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, rotation, flip, c, isGameAnimatingSprites);
            }
            else
            {
                
                foreach(Weapon w in shieldBullet)
                {
                    w.Draw(sb, gameTime, isGameAnimatingSprites);
                }

                foreach(Weapon w in chestBullet)
                {
                    w.Draw(sb, gameTime, isGameAnimatingSprites);
                }

                foreach(Weapon w in this.bigChestBullet)
                {
                    w.Draw(sb, gameTime, isGameAnimatingSprites);
                }

                sprite.Animation.mustAnimate = true;

                if(this.isPoisoned)
                {
                    this.deathColor = Color.DarkViolet;
                    // Red 120 to 154 and blue 180 to 244 are rerolled on each draw, which makes
                    // the poison tint flicker.
                    this.deathColor.R = (Byte)n.Next(120, 155);
                    this.deathColor.B = (Byte)n.Next(180, 245);
                    c = this.deathColor;
                }
                if(this.isFlamed && this.isGettinHit)
                {                    
                    c = Color.Red;
                }

                if(isBurning)
                {
                    // Green climbs by 8 per draw and wraps to 0 once past 100, running 0, 8, ...
                    // 96, then 104, which is reset to 0.
                    this.burnColor.G += 8;
                    if(this.burnColor.G > 100) this.burnColor.G = 0;
                    this.deathColor = burnColor;
                    c = deathColor;
                }

                if(this.spriteHammer.Animation != null)
                    spriteHammer.Draw(gameTime, sb, hammerPos, rotation, flip, c, isGameAnimatingSprites);
                // Walking against the facing direction plays the walk animation in reverse.
                if(sprite.Animation == walkAnimation && direction != facing)
                {
                    sprite.DrawInverseAnimation(gameTime, sb, position, rotation, 1.0f, flip, c, isGameAnimatingSprites);                    
                }
                else
                {
                    sprite.Draw(gameTime, sb, position, rotation, flip, c, isGameAnimatingSprites);
                }
            }
        }
        #endregion
        #endregion

        #region NonUsedMethods
        /// <summary>
        /// Always false; hitForce returns 0 to match.
        /// </summary>
        public override bool hasHitForce()
        {
            return false;
        }

        public override float hitForce()
        {
            return 0.0f;
        }
        
        #endregion

        /// <summary>
        /// One generator shared by every guardian, seeded from the clock's ticks cast to int. It
        /// drives the attack rolls, the shield bullet heights, the death burst positions and the
        /// poison flicker.
        /// </summary>
        private static Random n = new Random((int)DateTime.Now.Ticks);
    }

}
