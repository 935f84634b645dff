/*
 * Drives a boss enemy through a timed cycle. It waits until the player comes near, then patrols
 * and lobs pooled fireballs that become short-lived ground fires in set zones. On a timer it winds
 * up, charges left, leaps back and lands. Update runs each frame and hands off to ReadyToCharge,
 * Charge, BackOff, Land, Walk, UpdateWeapons and Dies through the flags isGoingToCharge,
 * isCharging, isBackOffing and isLanding. Fireballs and fires move between the free lists
 * offBullet/offFireBullet and the live lists Bullet/FireBullet. Callers must construct, then call
 * LoadContent, then startUp, before Update and Draw.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using System;
using System.Linq.Expressions;
using System.Text;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.Linq;
namespace Cast_Of_The_Seven_Godsends
{
    class CinghialeBoss : Enemy
    {
        /// <summary>
        /// Body animations played on sprite. backOff, land, death and preReadyCharge are built with
        /// the looping flag off; idle, walk, run and readyCharge loop.
        /// </summary>
        public Animation idleAnimation, walkAnimation, hitAnimation, runAnimation, backOffAnimation, deathAnimation,landAnimation; 
        public Animation preReadyChargeAnimation, readyChargeAnimation;
        /// <summary>
        /// The fireball, its burst, and three fire sizes. UpdateWeapons swaps fuocoGrande, then
        /// fuocoMedio, then fuocoPiccolo as a fire's timeToLive runs down.
        /// </summary>
        public Animation fireBallAnimation, fireBallDissolveAnimation,fuocoPiccoloAnimation,fuocoMedioAnimation,fuocoGrandeAnimation;

        /// <summary>
        /// LoadContent creates one instance for each effect, and every play goes through
        /// audio.PlaySound with that instance. heavyStepSoundInstance is not created from
        /// heavyStepSound; it is the instance held by WeaponAudioManager.
        /// </summary>
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;
        public SoundEffect dropFireBallSound;
        public SoundEffectInstance dropFireBallSoundInstance;
        public SoundEffect snortSound;
        public SoundEffectInstance snortSoundInstance;
        public SoundEffect chargeSound;
        public SoundEffectInstance chargeSoundInstance;
        public SoundEffect backoffSound;
        public SoundEffectInstance backoffSoundInstance;
        public SoundEffect landingSound;
        public SoundEffectInstance landingSoundInstance;
        public SoundEffect gruntSound;
        public SoundEffectInstance gruntSoundInstance;
        public SoundEffect heavyStepSound;
        public SoundEffectInstance heavyStepSoundInstance;
        public SoundEffect fuocoGrandeSound;
        public SoundEffectInstance fuocoGrandeSoundInstance;

        /// <summary>
        /// Copy of the ground tiles handed to LoadContent. HandleCollisions tests against this
        /// array, not against the array it receives.
        /// </summary>
        private GroundTile[] groundLocal;

        /// <summary>
        /// sprite carries the body animation. spriteTesta plays the poison bubbles handed to cine.
        /// spriteOcchi only has its frame reset when the shot timer ends.
        /// </summary>
        public AnimationPlayer sprite, spriteTesta, spriteOcchi;
        /// <summary>
        /// Charge cycle flags. isGoingToCharge (wind-up) leads to isCharging, which leads to
        /// isBackOffing. The landing found by HandleCollisions then sets isLanding until Land
        /// clears it.
        /// </summary>
        bool isGoingToCharge, isCharging, isBackOffing, isLanding;
        /// <summary>
        /// While charging, chargeMove counts Charge calls up to maxChargeMove. When a charge ends
        /// it is set to 700 (400 on level 6), and BackOff uses it as upward speed in pixels per
        /// second, lowering it every frame. Example on level 1 at 60 frames per second: the first
        /// BackOff frame lifts the boss about 11.7 pixels. After 35 frames it reaches 0, and from
        /// then on the boss sinks.
        /// </summary>
        int chargeMove, maxChargeMove = 75;
        /// <summary>
        /// Seconds of active, unpoisoned, unfrozen time, counted in Update. At 10 the wind-up
        /// starts and the counter restarts from zero.
        /// </summary>
        float timeOverallToCharge, maxTimeOverallToCharge = 10f;
        /// <summary>
        /// Length of the wind-up that ReadyToCharge counts before the charge begins.
        /// </summary>
        float timeBeforeCharge, maxTimeBeforeCharge = 1.8f;
        Vector2 posFire;
        SpriteEffects flip;
        /// <summary>
        /// Counts Walk calls. Once it passes 250 the walk direction flips and the count restarts,
        /// so each leg lasts about 250 frames.
        /// </summary>
        int maxMoves;
        /// <summary>
        /// Shake while frozen. sFrz alternates between -1 and 1, and on each frame where it is at
        /// or below zero vFrz changes sign and is added to X. Starting from -4 and -1, X moves +4,
        /// then stays, then -4, then stays, so the net drift is zero.
        /// </summary>
        float vFrz, sFrz;
        public List<Weapon> offBullet, Bullet;
        public List<Weapon> offFireBullet, FireBullet;
        /// <summary>
        /// Vertical offset of the feet below position. It matches Height, so the feet sit exactly
        /// where HandleCollisions puts the ground line.
        /// </summary>
        int dim=190;
        /// <summary>
        /// Aim point, rebuilt each frame in Update from the player's head and feet and passed by
        /// value to Shoot.
        /// </summary>
        Vector2 dest = Vector2.Zero;
        private Vector2 startBullet;
        /// <summary>
        /// Shot timer in seconds. startUp lowers the limit to 1.2 on level 6, then to 0.95 on Hard
        /// or above. The Hard check comes second, so it wins on level 6 too.
        /// </summary>
        private float timeToShot, maxTimeToShot = 2.2f;
        private float timeToShot2, maxTimeToShot2 = 3.8f;
        private Difficulty difficulty;
        /// <summary>
        /// Grunt timer. After each grunt the limit is redrawn with rand.Next(2, 6), a whole number
        /// of seconds from 2 to 5.
        /// </summary>
        private float timeToGrunt = 0, maxTimeToGrunt = 2.0f;
        private int levNumber = 1;
        /// <summary>
        /// Reused builder for the POISONED! and BLEEDS! pop-up texts.
        /// </summary>
        StringBuilder strEffect = new StringBuilder();
        public Vector2 Position { get { return position; } set { position = value; } }

        /// <summary>
        /// Left foot point used by HandleCollisions, 70 pixels right of position and dim below it.
        /// Both branches give the same point, so direction does not move it.
        /// </summary>
        public Vector2 LeftFoot { get {
                               if (direction == 1) return new Vector2(position.X + 70, position.Y + dim);
                                else return new Vector2(position.X + 70, position.Y + dim);
            }
        }
        /// <summary>
        /// Right foot, 56 pixels right of the left foot. The two feet bound the horizontal span
        /// used in the ground search.
        /// </summary>
        public Vector2 RightFoot
        {
            get
            {
                if (direction == 1)
                    return new Vector2(position.X + 70 + 56, position.Y + dim);
                 else return new Vector2(position.X + 70 + 56, position.Y + dim);
            }
        }
        /// <summary>
        /// Fixed height. HandleCollisions uses it to place position 190 pixels above the ground
        /// line under the feet.
        /// </summary>
        public int Height { get { return 190; } }
        /// <summary>
        /// Body box. It stops player shots in UpdateBulletCollision and flags contact with the
        /// player in Update. During wind-up and charge its top sits at Y-50 instead of Y-100, 50
        /// pixels lower.
        /// </summary>
        public Rectangle CollisionBoxToHit
        {
            get {
                if (isCharging || isGoingToCharge)
                    return new Rectangle((int)position.X - 70, (int)position.Y - 50, 110, 300);
                return new Rectangle((int)position.X - 70, (int)position.Y - 100, 110, 300);
            }
        }
        /// <summary>
        /// Box that takes damage, 100 by 50. isCharging is tested first, so the third branch is
        /// reached only by isGoingToCharge. Facing 1 starts the box 50 left of position, any other
        /// facing 150 left. Example: charging at (27000, -1250) facing -1 gives (26850, -1285, 100,
        /// 50); the default branch gives (26900, -1350).
        /// </summary>
        public override Rectangle CollisionBox
        {
            get {
                if(isCharging) 
                    return new Rectangle((int)position.X - ((facing == 1)?50:150), (int)position.Y-35, 100, 50);
                else if (isLanding)
                    return new Rectangle((int)position.X - ((facing == 1) ? 50 : 150), (int)position.Y - 5, 100, 50);
                else if(isCharging || isGoingToCharge)
                    return new Rectangle((int)position.X - ((facing==1)?50:150), (int)position.Y -50, 100, 50);
                return new Rectangle((int)position.X - 100, (int)position.Y - 100, 100, 50);
            }

        }
        /// <summary>
        /// Head points. RightHead adds the current animation's frame width, so it changes with
        /// whatever animation sprite is playing.
        /// </summary>
        public Vector2 LeftHead{get {
            return new Vector2(position.X, position.Y); }}
        public Vector2 RightHead {
            get {
                return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y);
            }
        }
        /// <summary>
        /// Set to MaxBlinkFreezeTime when a freeze starts, and run down in Update alongside
        /// freezeTime.
        /// </summary>
        private float blinkFreezeTimer;
        /// <summary>
        /// Scratch rectangle reused when testing each projectile against the player.
        /// </summary>
        Rectangle bulletHitBox = new Rectangle();
        Vector2 posHitDie = new Vector2();
        /// <summary>
        /// Death sequence length. Dies scatters hit bursts for 3 seconds, then plays the death
        /// animation.
        /// </summary>
        float timeToDie, maxTimeToDie = 3.0f;
        float timeToPutHitDieAnim, maxTimeToPutHitDieAnim = 0.5f;
        /// <summary>
        /// Impact animation of the killing hit, reused by Dies for the scattered bursts.
        /// </summary>
        Animation hitDieAnim;
        Vector2 posOcchi = Vector2.Zero;
        /// <summary>
        /// Fills both free lists with 30 inactive weapons each. fireBallAnimation and
        /// fuocoGrandeAnimation are not loaded yet at this point; Shoot and the level 1 branches of
        /// UpdateWeapons assign the animations again whenever a pooled weapon is launched.
        /// </summary>
        public CinghialeBoss()
            : base()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;           
            offBullet = new List<Weapon>();
            offFireBullet = new List<Weapon>();
            Bullet = new List<Weapon>();
            FireBullet = new List<Weapon>();
            for (int i = 0; i < 30; i++)
            {
                offBullet.Add(new Weapon(new Vector2(0, 0), fireBallAnimation, fireBallAnimation, fireBallAnimation));
                offBullet[offBullet.Count - 1].isActive = false;
            }
            for (int i = 0; i < 30; i++)
            {
                offFireBullet.Add(new Weapon(Vector2.Zero, fuocoGrandeAnimation, fuocoGrandeAnimation, fuocoGrandeAnimation));
                offFireBullet[offFireBullet.Count - 1].isActive = false;
            }
        }
        /// <summary>
        /// Must run before startUp and Update. LoadAnimations runs first, then the boss textures
        /// and sounds load, and last the ground tiles are copied into groundLocal for
        /// HandleCollisions.
        /// </summary>
        public void LoadContent(ContentManager cm , List<GroundTile>groundTo)
        {
            LoadAnimations(cm);
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Wait"), 0.15f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Walk"), 0.1f, true);
            runAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Charge"), 0.1f, true);
            preReadyChargeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Inter"), 0.065f, false);
            readyChargeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Ready_Charge"), 0.085f, true);
            backOffAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Takeoff"), 0.085f, false);
            landAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Landing"), 0.060f, false);          
            fireBallDissolveAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/fireBallBossBoom"), 0.05f, true);
            fireBallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Cinghiale/fireBallboss"), 0.05f, true);
            fuocoGrandeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fiamme/fiammeGrandi"), 0.1f, true);
            fuocoPiccoloAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fiamme/fiammePiccole"), 0.1f, true);
            fuocoMedioAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fiamme/fiammeMedie"), 0.1f, true);
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();
            dropFireBallSound = cm.Load<SoundEffect>("Sounds/Enemies/CinghialeBoss/fireBallDrop");
            dropFireBallSoundInstance = dropFireBallSound.CreateInstance();
            snortSound = cm.Load<SoundEffect>("Sounds/Enemies/CinghialeBoss/snort");
            snortSoundInstance = snortSound.CreateInstance();
            chargeSound = cm.Load<SoundEffect>("Sounds/Enemies/CinghialeBoss/charge");
            chargeSoundInstance = chargeSound.CreateInstance();
            backoffSound = cm.Load<SoundEffect>("Sounds/Enemies/CinghialeBoss/backOff");
            backoffSoundInstance = backoffSound.CreateInstance();
            landingSound = cm.Load<SoundEffect>("Sounds/Enemies/CinghialeBoss/landing");
            landingSoundInstance = landingSound.CreateInstance();
            gruntSound = cm.Load<SoundEffect>("Sounds/Enemies/CinghialeBoss/grunt");
            gruntSoundInstance = gruntSound.CreateInstance();
            heavyStepSoundInstance = WeaponAudioManager.CommonBossStepSoundInstance;        
            fuocoGrandeSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/fuocoNemico");
            fuocoGrandeSoundInstance = fuocoGrandeSound.CreateInstance();
            deathAnimation = new Animation(cm.Load <Texture2D>("Graphics/Enemies/Boss_Cinghiale/Boss_Cinghiale_Morte"),0.1f,false); 
            groundLocal = groundTo.ToArray();
        }
        public override void Unloadcontent(Microsoft.Xna.Framework.Game game)
        {
        }
        /// <summary>
        /// Resets the boss for a level. Level 6 places it as a non-boss at a fixed spot; elsewhere
        /// is1080 picks a start X 200 pixels further right. The boss starts facing left, in
        /// isWaitingForKandar, with the idle animation and all status effects cleared.
        /// </summary>
        public void startUp(int level, Difficulty diff, bool is1080)
        {
            StartUp();
            difficulty = diff;
            isBoss = true;
            isDead = false;
            levNumber = level;
            isEnemyActive = true;
            timeToDie = 0;timeToPutHitDieAnim = 0;
            isDying = false;
            if (levNumber == 6)
            {
                isBoss = false;
                position = new Vector2(4218f, -1910f);
                maxTimeToShot = 1.2f;
            }
            else
            {
                if(is1080)
                position = new Vector2(28000f, -1250f);
                else position = new Vector2(27800f, -1250f);
            }
            // Checked after the level 6 branch, so Hard and above always end with 0.95 seconds
            // between shots.
            if (difficulty >= Difficulty.Hard)
                maxTimeToShot = 0.95f;
            facing = -1;
            direction = -1;
            // Hit points are set in order, and later rules override earlier ones: 370, 450 on
            // Hard, 200 on level 6 (250 on Hard). Easy comes last, so it gives 200 on any level.
            hitPoints = 370;
            if (difficulty >= Difficulty.Hard)
                hitPoints = 450;
            if (level == 6)
            {
                hitPoints = 200;
                if (difficulty >= Difficulty.Hard)
                    hitPoints = 250;
            }
            if (difficulty == Difficulty.Easy)
                hitPoints = 200;
            isHitting = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isLanding = false;
            isWaitingForKandar = true;
            isCharging = false;
            isBackOffing = false;
            timeBeforeCharge = 0f;
            vFrz = -4; sFrz = -1;
            sprite.PlayAnimation(idleAnimation);           
            timeToShot = 0.0f;
            timeBeforeCharge = 0f;
            isCharging = false;
            isGoingToCharge = false;
            // Every live projectile is deactivated. Fireballs go back to offBullet, while the
            // inactive fires are only taken out of FireBullet.
            foreach (Weapon b in Bullet)
            {
                b.isActive = false;
            }
            foreach (Weapon b in FireBullet)
            {
                b.isActive = false;
            }
            for(int i= Bullet.Count-1; i >= 0;i--)
            {
                if (P(Bullet[i]))
                {
                    offBullet.Add(Bullet[i]);
                    Bullet.RemoveAt(i);
                }
            }
            for (int i = FireBullet.Count - 1; i >= 0; i--)
            {
                if (P1(FireBullet[i]))
                {
                    FireBullet.RemoveAt(i);
                }
            }
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isOnGround = false;
        }
        /// <summary>
        /// Both predicates select inactive weapons. They drive the backward removal loops, which
        /// run from the end so RemoveAt never shifts an item not yet visited.
        /// </summary>
        Predicate<Weapon> P = delegate(Weapon item)
        {
            return !item.isActive;
        };
        Predicate<Weapon> P1 = delegate (Weapon item)
        {
            return !item.isActive;
        };

        /// <summary>
        /// Patrols at 100 pixels per second, halved when poisoned, and turns after about 250
        /// frames. Nothing moves while winded. At 60 frames per second each step is about 1.67
        /// pixels, so a leg covers roughly 417 pixels.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (!isWinded)
            {
                if (maxMoves > 250)
                {
                    direction *= -1;
                    maxMoves = 0;
                    sprite.FrameIndex += 1;
                }
                maxMoves++;
                velocity.X = (100 * (float)gameTime.ElapsedGameTime.TotalSeconds);
                if (isPoisoned)
                    Velocity.X/= 2;
                position.X += velocity.X * direction;
                sprite.PlayAnimation(walkAnimation);

            }
        }
        /// <summary>
        /// Only switches the body to hitAnimation; no damage is dealt here.
        /// </summary>
        public override void Attack()
        {            
            sprite.PlayAnimation(hitAnimation);
        }
        /// <summary>
        /// Applies a familiar's hit when its box overlaps CollisionBox. It adds the impact
        /// animation and a red pop-up showing ten times the damage, so damage 3 shows -30. Ignored
        /// once dying.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying)
                return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0);
                sHit.Clear();
                sHit.Append("-" + damage * 10);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y - 25), 5f, Color.Red, true, 1, true);
                if (hitPoints <= 0 && isActive && !isDying)
                {
                    // At zero hit points the death sequence starts. All projectiles are
                    // deactivated and copied to the free lists, then removed from the live lists.
                    // Every one was just deactivated, so both live lists end empty.
                    isDying = true;
                    hitDieAnim = hitAnimation;
                    foreach (Weapon b in Bullet)
                    {
                        b.isActive = false;
                    }
                    foreach (Weapon b in FireBullet)
                    {
                        b.isActive = false;
                    }
                    
                    for (int i = 0; i < Bullet.Count; i++)
                    {
                        if (!Bullet[i].isActive)
                            offBullet.Add(Bullet[i]);
                    }
                    for (int i = 0; i < FireBullet.Count; i++)
                    {
                        if (!FireBullet[i].isActive)
                            offFireBullet.Add(FireBullet[i]);
                    }
                    for (int i = Bullet.Count - 1; i >= 0; i--)
                    {
                        if (P(Bullet[i]))
                        {
                            Bullet.RemoveAt(i);
                        }
                    }
                    for (int i = FireBullet.Count - 1; i >= 0; i--)
                    {
                        if (P1(FireBullet[i]))
                        {
                            FireBullet.RemoveAt(i);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Tests every player weapon against two boxes. CollisionBox takes damage and status
        /// effects; CollisionBoxToHit stops shots and shows a miss. Does nothing while waiting for
        /// the player or dying. isFlamed is cleared first, so it stays true only for frames in
        /// which a flaming weapon lands.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isFlamed = false;
            if (isWaitingForKandar)
                return;
            if (isDying) return;
            isGettinHit = false;
            foreach (Weapon b in lb)
            {
                // A weapon that is not enemy-passable is spent on its first hit.
                if (b.HitBox.Intersects(CollisionBox))
                {
                    if (!b.isEnemyPassable)
                        b.isActive = false;
                    isGettinHit = true;
                    float d = b.damage;
                    // armourKind 3 doubles the damage before it is subtracted and scored.
                    if (b.armourKind == 3)
                        d *= 2;
                    hitPoints -= d;
                    cine.Add(b.bulletHitAnimation, new Vector2(b.Position.X, b.Position.Y), b.sprite, facing, 1f, Color.White, 0);
                    if (b.isEnemyPassable)
                    {
                        if (b.hitPassableSoundInstance != null)
                            audio.PlaySound(b.hitPassableSoundInstance);
                    }
                    else b.PlayHitSound(audio);
                    if (d > 0)
                    {
                        // d is cast to int before multiplying. So d = 2.5 scores 20 points, or 40
                        // with hasQuadrifoglio, and the pop-up shows -20.
                        kandar.scorePoints += (int)d * 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        sHit.Clear(); sHit.Append("-" + (int)d * 10);
                        txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                    }
                    // deathColor tints the boss while hit. Later checks overwrite earlier ones, so
                    // Cyan from armourWear 3 beats Red from flame, which beats LightBlue from
                    // electric.
                    deathColor = Color.White;
                    if (b.mustElectric)
                        deathColor = Color.LightBlue;
                    // The POISONED! text appears only on the hit that first poisons; later poison
                    // hits change nothing.
                    if (b.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Violet, true, b.facing, true);
                        }
                        isPoisoned = true;
                        
                    }
                    if (b.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (b.mustBleed)
                    {
                        if (!isBleeding)
                        {
                            strEffect.Clear();
                            strEffect.Append("BLEEDS!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing, true);
                        }
                        isBleeding = true;
                    }
                    if (kandar.armourWear == 3)
                        deathColor = Color.Cyan;

                    // Killing blow. Adds a 1000-point bonus (doubled with hasQuadrifoglio) and
                    // keeps this weapon's hit animation for Dies. All projectiles are cleared the
                    // same way as in UpdateFamiglioCollision.
                    if (hitPoints <= 0 && isActive)
                    {
                        kandar.scorePoints += 1000 * (kandar.hasQuadrifoglio ? 2 : 1);
                        isDying = true;
                        hitDieAnim = b.bulletHitAnimation;
                        foreach (Weapon t in Bullet)
                        {
                            t.isActive = false;
                        }
                        foreach (Weapon p in FireBullet)
                        {
                            p.isActive = false;
                        }
                      
                        for (int i = 0; i < Bullet.Count; i++)
                        {
                            if (!Bullet[i].isActive)
                                offBullet.Add(Bullet[i]);
                        }
                        for (int i = 0; i < FireBullet.Count; i++)
                        {
                            if (!FireBullet[i].isActive)
                                offFireBullet.Add(FireBullet[i]);
                           
                        }
                        for (int i = Bullet.Count - 1; i >= 0; i--)
                        {
                            if (P(Bullet[i]))
                            {
                                Bullet.RemoveAt(i);
                            }
                        }
                        for (int i = FireBullet.Count - 1; i >= 0; i--)
                        {
                            if (P1(FireBullet[i]))
                            {
                                FireBullet.RemoveAt(i);
                            }
                        }
                    }
                    // A freeze starts only when not already frozen, so repeated freeze hits do not
                    // extend it.
                    if (b.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                    }
                }
                if (b.HitBox.Intersects(CollisionBoxToHit))
                {
                    // A weapon is stopped here unless it is both enemy-passable and
                    // block-passable, and SlashingWaveNormalStyle is never stopped. The miss
                    // animation is skipped only for weapons that are both magic and
                    // enemy-passable.
                    if (!b.isEnemyPassable || !b.isEnemyBlockPassable)
                        if (b.name != (int)weapon_list.SlashingWaveNormalStyle)
                        b.isActive = false;
                    if (!b.isMagicWeapon || !b.isEnemyPassable)
                        cine.Add(b.bulletMissAnimation, new Vector2(b.Position.X, b.Position.Y), b.sprite, facing, b.scale, Color.White, 0);
                    if(!b.isEnemyPassable)
                        b.PlayMissSound(audio);

                }
            }
        }

        public override void ShutSounds()
        {
        }
        /// <summary>
        /// Wind-up. Plays the pre-ready animation, then switches to the looping ready pose once it
        /// passes frame 2, while timeBeforeCharge counts up. After 1.8 seconds it clears
        /// isGoingToCharge, sets isCharging and zeroes chargeMove, so Charge starts counting from
        /// zero.
        /// </summary>
        public void ReadyToCharge(GameTime gameTime)
        {
            if (sprite.Animation != readyChargeAnimation)
            {
                sprite.PlayAnimation(preReadyChargeAnimation);
                if (sprite.FrameIndex > 2)
                    sprite.PlayAnimation(readyChargeAnimation);
            }
            timeBeforeCharge += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timeBeforeCharge > maxTimeBeforeCharge)
            {
                isGoingToCharge = false;
                timeBeforeCharge = 0;
                isCharging = true;
                chargeMove = 0;
            }
        }

        /// <summary>
        /// Leap after a charge. On level 1 the boss moves right at 1150 pixels per second up to X
        /// 28000; elsewhere at 1100 up to X 4800. It rises by chargeMove pixels per second, and
        /// chargeMove drops by 20 per frame on level 1 or 9 elsewhere, so the rise slows and turns
        /// into a fall.
        /// </summary>
        public void BackOff(GameTime gameTime)
        {
            float t = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (levNumber == 1)
            {
                if (position.X < 28000f)
                    position.X += 1150 * t;
            }
            else if (position.X < 4800f)
                position.X += 1100 * t;
            position.Y -= chargeMove * t;
            if(levNumber ==1)
            chargeMove -= 20;
            else chargeMove -= 9;
        }
        /// <summary>
        /// Runs left for up to 75 calls. It ends early on level 1 once X is below 26700, or on
        /// level 6 below 2070. Each frame moves TotalMilliseconds / 1.3 pixels, halved when winded:
        /// at 16.67 ms that is about 12.8 pixels, near 770 pixels per second.
        /// </summary>
        public void Charge(GameTime gameTime)
        {
            chargeMove++;
            if (chargeMove > maxChargeMove || (levNumber == 1 && Position.X < 26700f || levNumber == 6 && Position.X < 2070f))
            {
                // Ending the charge sets the leap speed BackOff will use and lifts the boss 30
                // pixels, so the next ground test does not catch it at once.
                chargeMove = 700;
                if (levNumber == 6)
                    chargeMove = 400;
                isCharging = false;
                isBackOffing = true;
                timeToShot = 0;
                position.X += 20;
                position.Y -= 30;
            }
            else
            {
                sprite.PlayAnimation(runAnimation);
                float speedMultiplier = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                position.X -= speedMultiplier / 1.3f / (isWinded ? 2 : 1);
            }
        }

        /// <summary>
        /// Per-frame entry point. While isWaitingForKandar the boss only falls onto the ground.
        /// Otherwise it bursts fireballs, moves projectiles, then either runs Dies or handles hits,
        /// freezing, the charge cycle, shooting, walking and ground contact. On level 6 the boss
        /// switches itself off once the player is more than 1000 pixels right of it and 300 above.
        /// </summary>
        public override void Update(GameTime gameTime,List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar,Cinemation cine, TextPointDraw txtToDraw , AudioManager audio)
        {
            if (levNumber == 6 && kandar.Position.X > Position.X + 1000 && kandar.Position.Y < Position.Y - 300)
            {
                isActive = false;
                isEnemyActive = false;
                isDead = true;
            }
           
            // Waiting: falls 10 pixels per frame until HandleCollisions finds ground. On level 6 Y
            // is held at -1910, and the boss wakes when the player is within 400 pixels across and
            // 200 up or down.
            if(isWaitingForKandar)
            {
                isWinded = false;
                HandleCollisions(grounds);
                if (!isOnGround)
                    position.Y += 10;
                if (levNumber == 6)
                {
                    if (Position.Y > -1910)
                        position.Y = -1910;
                    if (Math.Abs(position.X - kandar.Position.X) < (400) && Math.Abs(position.Y - kandar.Position.Y) < (200))
                        isWaitingForKandar = false;
                }
                    
            }
            else
            {
                // While winded every live fireball bursts. The wind wears off after
                // maxTimeToBeWinded seconds.
                if (isWinded)
                {
                    foreach (Weapon t in Bullet)
                    {
                        if (t.isActive)
                        {
                            t.isActive = false;
                            cine.Add(t.bulletHitAnimation, t.HitBoxPosition, t.sprite, direction, t.scale, Color.White, 0);
                        }
                    }
                    timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeToBeWinded > maxTimeToBeWinded)
                    {
                        timeToBeWinded = 0;
                        isWinded = false;
                    }
                }
                foreach (Weapon b in lb)
                {
                    // These player weapons destroy fireballs they touch: SlashingWave only with
                    // armourKind other than 4, 5, 7 and 8, plus Lance, Axe, Fire and ids 40 and
                    // 643. While winded the check passes for any weapon in the list.
                    if(isWinded||b.name == (int)weapon_list.SlashingWave && b.armourKind != 7 && b.armourKind != 5 &&b.armourKind != 4 && b.armourKind!= 8 || b.name == (int)weapon_list.Lance||b.name == (int)weapon_list.Axe || b.name == (int)weapon_list.Fire || b.name == 40 || b.name == 643)
                    {
                        foreach (Weapon t in Bullet)
                        {
                            if (isWinded||t.HitBox.Intersects(b.HitBox) && t.isActive)
                            {
                                t.isActive = false;
                                cine.Add(t.bulletHitAnimation, t.HitBoxPosition, t.sprite, direction, t.scale, Color.White, 0);
                            }
                        }
                    }
                }
                UpdateWeapons(gameTime, cine, kandar, audio);
                if (isDying)
                {
                    Dies(cine, audio, gameTime);
                }
                else
                {
                    isGettinHit = false;
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                    // Freeze. During the last .75 / .5625, about 1.33 seconds, the boss shakes by
                    // vFrz. freezeTime and blinkFreezeTimer run down to zero, and the freeze ends
                    // when freezeTime reaches zero.
                    if (isFreezed)
                    {
                        if (freezeTime < .75f / .5625f)
                        {
                            if (sFrz <= 0)
                            {
                                vFrz *= -1;
                                position.X += vFrz;
                            }
                            sFrz *= -1;
                        }

                        if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        if (freezeTime <= 0)
                            isFreezed = false;
                    }
                    if (!isFreezed)
                    {
                        // Landing takes the whole frame and returns early. That also skips the
                        // fall-off check and HandleCollisions until Land clears isLanding.
                        if (isLanding)
                        {
                            audio.PlaySound(landingSoundInstance);
                            Land();
                            return;
                        }
                        // Aim point: X is the centre of the player's head plus 10; Y is halfway
                        // between head and feet, raised by 50. Example: head X 100 and 140, head Y
                        // -1300 and foot Y -1140 give (130, -1270).
                        dest.X = (kandar.LeftHead.X + kandar.RightHead.X) / 2;
                        dest.Y = (kandar.LeftHead.Y + kandar.LeftFoot.Y) / 2;
                        dest.X += 10;
                        dest.Y -= 50;
                        // Poison pauses the charge, shot and grunt timers. Instead, bubbles appear
                        // at random spots in CollisionBoxToHit on about one frame in 15 when the
                        // body is on frame 0.
                        if (!isPoisoned)
                        {
                            timeOverallToCharge += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (timeOverallToCharge >= maxTimeOverallToCharge)
                            {
                                isGoingToCharge = true;
                                timeOverallToCharge = 0;
                            }
                            timeToShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            timeToGrunt += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (timeToGrunt >= maxTimeToGrunt)
                            {
                                timeToGrunt = 0;
                                maxTimeToGrunt = rand.Next(2, 6);
                                audio.PlaySound(gruntSoundInstance);
                            }
                            // A shot fires only on level 1 once the player is past X 26000, or at
                            // any time on level 6, and never during wind-up or charge. The timer
                            // restarts either way.
                            if (timeToShot >= maxTimeToShot)
                            {
                                if ((levNumber == 1 && kandar.Position.X > 26000f || levNumber == 6) && !isCharging && !isGoingToCharge)
                                {
                                    audio.PlaySound(dropFireBallSoundInstance);
                                    Shoot(gameTime, dest, cine);
                                }
                                timeToShot = 0;
                                spriteOcchi.FrameIndex = 0;
                            }
                        }
                        else
                        {
                            timeToShot = 0;
                            if (sprite.FrameIndex == 0 && rand.Next(15) == 0)
                            {
                                spriteTesta.PlayAnimation(Art.PoisonAnimation);
                                cine.Add(spriteTesta.Animation, new Vector2(rand.Next(CollisionBoxToHit.X, CollisionBoxToHit.X + CollisionBoxToHit.Width - 10), rand.Next(CollisionBoxToHit.Y, CollisionBoxToHit.Y + CollisionBoxToHit.Height - 10)), spriteTesta, (rand.Next(2) == 1) ? 1 : -1, 1, Color.White, 0);
                            }
                        }
                        // Contact with the body, any fireball or any fire only raises the player's
                        // isGettingHit flag.
                        if (CollisionBoxToHit.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                            kandar.isGettingHit = true;
                        foreach (Weapon b in Bullet)
                        {
                            bulletHitBox = b.HitBox;
                            if (bulletHitBox.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                                kandar.isGettingHit = true;
                        }
                        foreach (Weapon b in FireBullet)
                        {
                            bulletHitBox = b.HitBox;
                            if (bulletHitBox.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                                kandar.isGettingHit = true;
                        }
                        // The charge steps can chain in one frame. The frame in which
                        // ReadyToCharge sets isCharging also runs the first Charge step, and the
                        // frame that ends a charge also runs the first BackOff step.
                        if (isGoingToCharge)
                        {
                            audio.PlaySound(snortSoundInstance);
                            ReadyToCharge(gameTime);
                        }
                        if (isCharging)
                        {
                            audio.PlaySound(chargeSoundInstance);
                            Charge(gameTime);
                        }                            
                        if (isBackOffing)
                        {
                            audio.PlaySound(backoffSoundInstance);
                            BackOff(gameTime);
                        }
                        if (isBackOffing || !isOnGround)
                        {
                            sprite.PlayAnimation(backOffAnimation);
                        }
                        // Gravity of 10 pixels per frame while airborne; during BackOff it adds to
                        // the downward arc.
                        if (!isOnGround)
                            position.Y += 10;
                        else
                        {

                            // Walks only when no other state is active, and plays the heavy step
                            // on frames 0, 4 and 11.
                            if (!isBackOffing && !isLanding && !isBlocking && !isHitting && !isFreezed && !isCharging && !isGoingToCharge)
                            {
                                Walk(gameTime);
                                if (sprite.FrameIndex == 0 || sprite.FrameIndex == 4 || sprite.FrameIndex == 11)
                                    audio.PlaySound(heavyStepSoundInstance);
                            }
                            // Once the player is past the threshold (X 27200 on level 1, 2720 on
                            // level 6) and at least 300 pixels away, a grounded boss turns to walk
                            // left.
                            if ((levNumber == 1 && kandar.Position.X > 27200f || levNumber == 6 && kandar.Position.X > 2720f) && Math.Abs(kandar.Position.X - Position.X) >= 300 && isOnGround && direction != -1)
                                direction = -1;
                        }
                    }                                       
                    if (position.Y > 1000)
                        isActive = false;
                    // While backing off, ground is tested only once chargeMove is at or below
                    // zero, so the boss cannot snap back to ground while still rising.
                    if (!isBackOffing || (isBackOffing && chargeMove <= 0))
                        HandleCollisions(grounds);                    
                }

            }
        }
        /// <summary>
        /// Holds the landing animation until frame 11, then clears isLanding so Update resumes
        /// normal behaviour.
        /// </summary>
        public void Land()
        {
            sprite.PlayAnimation(landAnimation);
            if (sprite.FrameIndex >= 11)
                isLanding = false;
        }
        /// <summary>
        /// Launches the first pooled fireball if it is inactive; with an empty pool nothing fires.
        /// It starts 150 left of and 40 above position.
        /// </summary>
        public void Shoot(GameTime gameTime, Vector2 dest, Cinemation cine)
        {
            if (offBullet.Count > 0 && !offBullet[0].isActive)
            {
                offBullet[0].marginLeft = -25;
                offBullet[0].marginRight = 50;
                offBullet[0].marginTop = -24;
                offBullet[0].marginBottom = 48;
                offBullet[0].bulletAnimation = fireBallAnimation;
                offBullet[0].bulletHitAnimation = fireBallAnimation;
                offBullet[0].bulletMissAnimation = fireBallAnimation;
                startBullet.X = Position.X - 150;
                startBullet.Y = Position.Y - 40;
                offBullet[0].StartUp(startBullet);
                offBullet[0].speed = 0.8f;
                offBullet[0].isRotatingFollowingAim = true;
                // dest becomes an offset from the top-left of CollisionBox; the offset's signs
                // give the directions, and it is scaled by -2.5 on X and 2.5 on Y. Example: box at
                // (26900, -1350) and dest (26400, -1200) give offset (-500, 150), directions -1
                // and 1, and (1250, 375) for loadTraiettoria.
                dest.X -= CollisionBox.X;
                dest.Y -= CollisionBox.Y;
                if (dest.X < 0)
                    offBullet[0].directionX = -1;
                else
                    offBullet[0].directionX = 1;
                if (dest.Y < 0)
                    offBullet[0].directionY = -1;
                else
                    offBullet[0].directionY = 1;
                dest.X *= -2.5f;
                dest.Y *= 2.5f;
                offBullet[0].loadTraiettoria(dest, offBullet[0].directionX, 0);
                offBullet[0].isActive = true;
                offBullet[0].sprite.PlayAnimation(fireBallAnimation);
                offBullet[0].Shoot(startBullet, offBullet[0].directionX, 0);               
                // One Move step happens right away, then the fireball changes lists from offBullet
                // to Bullet.
                offBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

                Bullet.Add(offBullet[0]);
                offBullet.RemoveAt(0);
            }
        }
        /// <summary>
        /// Moves each fireball and turns it into a fire when it enters a landing zone. Spent
        /// fireballs go back to offBullet. Fires age through three sizes, and expired ones go back
        /// to offFireBullet. Fireballs touching the active black demon familiar burst and flag it
        /// as slashing.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime,Cinemation cine, Player kandar , AudioManager audio)
        {
            for (int i = 0; i < Bullet.Count; i++)
            {
                
                Bullet[i].Move(gameTime.ElapsedGameTime.Milliseconds , cine);
                if(kandar.FamiglioBlackDemon.isActive)
                {
                    if(Bullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                    {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        Bullet[i].isActive = false;
                        cine.Add(Bullet[i].bulletHitAnimation, Bullet[i].HitBoxPosition, Bullet[i].sprite, direction, Bullet[i].scale, Color.White, 0);
                    }
                }
                if (Bullet[i].isActive)
                {
                    // Level 1 ignition zones are tested in this order, and only the first match
                    // applies. The two narrow bands spawn a fire at Y -1300; the wide band from X
                    // 26000 to 28000 spawns one at Y -1200. With offFireBullet empty no fire
                    // appears, but the fireball is still spent.
                    if (levNumber == 1 && Bullet[i].Position.X >= 27181 && Bullet[i].Position.X <= 27300 && Bullet[i].Position.Y >= -1200 && Bullet[i].Position.Y <= -1180)
                    {
                        Bullet[i].isActive = false;
                        posFire.X = Bullet[i].Position.X;
                        posFire.Y = -1300;
                        if (offFireBullet.Count > 0)
                        {
                            audio.PlaySound(fuocoGrandeSoundInstance);
                            FireBullet.Add(offFireBullet[0]);
                            FireBullet[FireBullet.Count - 1].isActive = true;
                            FireBullet[FireBullet.Count - 1].sprite.PlayAnimation(fuocoGrandeAnimation);
                            FireBullet[FireBullet.Count - 1].bulletAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].bulletHitAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].bulletMissAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].Position = posFire;
                            FireBullet[FireBullet.Count - 1].StartUp(posFire);
                            // A fire stays in place (speed 0) for 2 seconds.
                            FireBullet[FireBullet.Count - 1].timeToLive = 2;
                            FireBullet[FireBullet.Count - 1].speed = 0;
                            FireBullet[FireBullet.Count - 1].marginLeft = -50;
                            FireBullet[FireBullet.Count - 1].marginTop = 20;
                            FireBullet[FireBullet.Count - 1].marginRight = 100;
                            FireBullet[FireBullet.Count - 1].marginBottom = 100;
                            offFireBullet.Remove(offFireBullet[0]);
                        }
                    }
                    else if (levNumber == 1 && Bullet[i].Position.X >= 26749 && Bullet[i].Position.X <= 26960 && Bullet[i].Position.Y >= -1190 && Bullet[i].Position.Y <= -1180)
                    {
                        Bullet[i].isActive = false;
                        posFire.X = Bullet[i].Position.X;
                        posFire.Y = -1300;
                        if (offFireBullet.Count > 0)
                        {
                            audio.PlaySound(fuocoGrandeSoundInstance);
                            FireBullet.Add(offFireBullet[0]);
                            FireBullet[FireBullet.Count - 1].isActive = true;
                            FireBullet[FireBullet.Count - 1].sprite.PlayAnimation(fuocoGrandeAnimation);
                            FireBullet[FireBullet.Count - 1].bulletAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].bulletHitAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].bulletMissAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].Position = posFire;
                            FireBullet[FireBullet.Count - 1].StartUp(posFire);
                            FireBullet[FireBullet.Count - 1].timeToLive = 2;
                            FireBullet[FireBullet.Count - 1].speed = 0;
                            FireBullet[FireBullet.Count - 1].marginLeft = -50;
                            FireBullet[FireBullet.Count - 1].marginTop = 20;
                            FireBullet[FireBullet.Count - 1].marginRight = 100;
                            FireBullet[FireBullet.Count - 1].marginBottom = 100;
                            offFireBullet.Remove(offFireBullet[0]);
                        }
                    }
                    else if (levNumber == 1 && Bullet[i].Position.X >= 26000 && Bullet[i].Position.X <= 28000 && Bullet[i].Position.Y >= -1130 && Bullet[i].Position.Y <= -1100)
                    {
                        Bullet[i].isActive = false;
                        posFire.X = Bullet[i].Position.X;
                        posFire.Y = -1200;
                        if (offFireBullet.Count > 0)
                        {
                            audio.PlaySound(fuocoGrandeSoundInstance);
                            FireBullet.Add(offFireBullet[0]);
                            FireBullet[FireBullet.Count - 1].isActive = true;
                            FireBullet[FireBullet.Count - 1].sprite.PlayAnimation(fuocoGrandeAnimation);
                            FireBullet[FireBullet.Count - 1].bulletAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].bulletHitAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].bulletMissAnimation = fuocoGrandeAnimation;
                            FireBullet[FireBullet.Count - 1].Position = posFire;
                            FireBullet[FireBullet.Count - 1].StartUp(posFire);
                            FireBullet[FireBullet.Count - 1].timeToLive = 2;
                            FireBullet[FireBullet.Count - 1].speed = 0;
                            FireBullet[FireBullet.Count - 1].marginLeft = -50;
                            FireBullet[FireBullet.Count - 1].marginTop = 20;
                            FireBullet[FireBullet.Count - 1].marginRight = 100;
                            FireBullet[FireBullet.Count - 1].marginBottom = 100;
                            offFireBullet.Remove(offFireBullet[0]);
                        }
                    }
                    // Level 6 uses one large zone and builds a new fire weapon instead of taking
                    // one from offFireBullet. It still goes into offFireBullet when it expires.
                    if (levNumber == 6)
                    {
                        if (Bullet[i].Position.X >= 0 && Bullet[i].Position.X <= 7600 - 300 && Bullet[i].Position.Y >= -1720 && Bullet[i].Position.Y <= -780)
                        {
                            audio.PlaySound(fuocoGrandeSoundInstance);
                            Bullet[i].isActive = false;
                            posFire.X = Bullet[i].Position.X;
                            posFire.Y = -1850;
                            FireBullet.Add(new Weapon(posFire,fuocoGrandeAnimation,fuocoGrandeAnimation,fuocoGrandeAnimation));
                            FireBullet[FireBullet.Count - 1].sprite.PlayAnimation(fuocoGrandeAnimation);
                            FireBullet[FireBullet.Count - 1].timeToLive = 2;
                            FireBullet[FireBullet.Count - 1].speed = 0;
                            FireBullet[FireBullet.Count - 1].marginLeft = -50;
                            FireBullet[FireBullet.Count - 1].marginTop = 20;
                            FireBullet[FireBullet.Count - 1].marginRight = 100;
                            FireBullet[FireBullet.Count - 1].marginBottom = 100;
                        }
                    }
                }
                // Spent fireballs are copied to the free list here and removed from Bullet by the
                // backward loop below, in the same call.
                if (!Bullet[i].isActive)
                    offBullet.Add(Bullet[i]);
                
            }

            // Fire size follows the remaining life: above 1.5 seconds large, from 1.5 down past
            // 0.75 medium, at 0.75 or less small. With the 2-second life that is 0.5 seconds
            // large, 0.75 medium and 0.75 small before it goes out.
            for (int i = 0; i < FireBullet.Count; i++)
            {
                if (FireBullet[i].timeToLive > 0)
                {
                    FireBullet[i].timeToLive -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (FireBullet[i].timeToLive <= 0)
                    {
                        FireBullet[i].isActive = false;
                        continue;
                    }
                }
                if (FireBullet[i].timeToLive <= 0.75f)
                {
                    FireBullet[i].sprite.PlayAnimation(fuocoPiccoloAnimation);
                    FireBullet[FireBullet.Count - 1].marginLeft = -50;
                    FireBullet[FireBullet.Count - 1].marginTop = 20;
                    FireBullet[FireBullet.Count - 1].marginRight = 100;
                    FireBullet[FireBullet.Count - 1].marginBottom = 100;
                }
                else if (FireBullet[i].timeToLive <= 1.5f)
                {
                    FireBullet[i].sprite.PlayAnimation(fuocoMedioAnimation);
                    FireBullet[FireBullet.Count - 1].marginLeft = -50;
                    FireBullet[FireBullet.Count - 1].marginTop = 20;
                    FireBullet[FireBullet.Count - 1].marginRight = 100;
                    FireBullet[FireBullet.Count - 1].marginBottom = 100;
                }
            }
            // Each spent fireball leaves a dissolve animation at its hit box before it is removed.
            for (int i = 0; i < Bullet.Count; i++)
            {
                if (!Bullet[i].isActive)
                    cine.Add(fireBallDissolveAnimation, Bullet[i].HitBoxPosition, sprite, 1, 1, Color.White, 0);
            }
            for (int i = Bullet.Count - 1; i >= 0; i--)
            {
                if (P(Bullet[i]))
                {
                    Bullet.RemoveAt(i);
                }
            }
            for (int i = FireBullet.Count - 1; i >= 0; i--)
            {
                if (P1(FireBullet[i]))
                {                    
                    offFireBullet.Add(FireBullet[i]);
                    FireBullet.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// One generator shared by every instance for grunts, poison bubbles, death bursts and
        /// flicker.
        /// </summary>
        static Random rand = new Random();
        /// <summary>
        /// Reports a ready weapon to the right of the boss within 170 pixels and below it within
        /// 250. If the boss moves the same way as the weapon, it turns around first. Returns true
        /// whether or not it turns.
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
            if (b.isActiveAndReady() && position.X < b.Position.X && Math.Abs(position.X - b.Position.X) <= 170 && b.Position.Y > position.Y && Math.Abs(b.Position.Y - position.Y) <= 250)
            {
                if (direction == b.directionX)
                {
                    direction *= -1;
                    facing = direction;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// For maxTimeToDie seconds it scatters hitDieAnim with the death-hit sound, X from 190
        /// left to 39 right of position and Y from 170 above to 149 below. After that it plays the
        /// death animation at scale 1.5 and marks the boss dead.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            isGettinHit = false;
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim < maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;
                    posHitDie.X = position.X - 240 + rand.Next(50, 280);
                    posHitDie.Y = position.Y - 180 + rand.Next(10, 330);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1f, Color.White, 0);                    
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                // The death animation gets position before the 120-pixel lift below. isBossBeaten
                // is set on level 1 only. Remaining projectiles are deactivated and the
                // BEAST_TAMER achievement is set.
                cine.Add(deathAnimation, position, sprite, facing, 1.5f, Color.White, 0);
                position.Y -= 120;
                isActive = false;
                isDead = true;
                if (levNumber == 1) isBossBeaten = true;
                timeToDie = 0;

                foreach (Weapon b in Bullet)
                {
                    b.isActive = false;
                }
                foreach (Weapon b in FireBullet)
                {
                    b.isActive = false;
                }
                SteamAchievs.SetAchiev("BEAST_TAMER");
            }

        }
        /// <summary>
        /// True when sprite is on the last frame of chosenAnimation, judged by frame count only.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Snaps the feet onto a ground line. Returns at once when already grounded while waiting.
        /// Otherwise it clears isOnGround and searches groundLocal, not the ground parameter.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
			if(isOnGround && isWaitingForKandar) return;
            isOnGround = false;
            // A tile qualifies if its start lies between the feet, it spans both feet, or its end
            // lies between the feet.
            var tileStandingOnEnumerable = groundLocal
                 .Where(u => ((u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) || (
              u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X) ||
               (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X)));
            
            float m;
            foreach (GroundTile tile in tileStandingOnEnumerable)
            {
                // The line height at LeftFoot.X is pointA.Y plus the slope times the distance from
                // pointA, rounded. The foot counts as on the line within 15 pixels above or below.
                m = (tile.pointB.Y - tile.pointA.Y) / (tile.pointB.X - tile.pointA.X);
                if ((LeftFoot.Y >= Math.Round(tile.pointA.Y + m * (LeftFoot.X - tile.pointA.X)) && LeftFoot.Y <= Math.Round(tile.pointA.Y + m * (LeftFoot.X - tile.pointA.X)) + 15 || (LeftFoot.Y <= Math.Round(tile.pointA.Y + m * (LeftFoot.X - tile.pointA.X)) && LeftFoot.Y >= Math.Round(tile.pointA.Y + m * (LeftFoot.X - tile.pointA.X)) - 15)))
                {
                    // Horizontal fit, any one of three cases: the left foot hangs before a gentle
                    // tile (slope magnitude at most 0.5) while the right foot is on it; the left
                    // foot is on it and the right foot is past its end; or both feet are on it.
                    if (LeftFoot.X < tile.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > tile.pointA.X && RightFoot.X <= tile.pointB.X || LeftFoot.X >= tile.pointA.X && LeftFoot.X <= tile.pointB.X && RightFoot.X >= tile.pointB.X || (LeftFoot.X >= tile.pointA.X && RightFoot.X <= tile.pointB.X))
                    {
                        // Example: a flat tile at Y -1060 with LeftFoot.Y at -1058 passes the
                        // 15-pixel test and sets position.Y to -1060 - 190 = -1250. A landing
                        // while backing off switches to isLanding, and the first matching tile
                        // ends the search.
                        Velocity = new Vector2(velocity.X, 0);
                        Position = new Vector2(Position.X, tile.pointA.Y + m * (LeftFoot.X - tile.pointA.X) - Height);
                        if (tile.pointA.Y == tile.pointB.Y)
                            position.Y = tile.pointA.Y - Height;
                        isOnGround = true;
                        if (isBackOffing)
                            isLanding = true;
                        isBackOffing = false;
                        break;
                    }
                }
            }

        }
        /// <summary>
        /// True while either live list holds any weapon, whether or not it is still active.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            if (Bullet.Count > 0 || FireBullet.Count > 0)
                return true;
            return false;
        }
        /// <summary>
        /// During the last half second before a shot is due (from 1.7 seconds with the 2.2 limit),
        /// the body is drawn again in this pass. That happens only while grounded and not charging,
        /// winding up or poisoned, mirrored for direction 1 unless dying. Then all fireballs and
        /// fires are drawn.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (timeToShot >= maxTimeToShot - 0.5f && !isCharging && !isGoingToCharge && isOnGround && !isPoisoned)
            {
                if (direction == 1 && !isDying)
                {
                    sprite.DrawInverseAnimation(gameTime, sb, position, 0, 1.3f, flip, Color.White, false);
                }
                else sprite.Draw(gameTime, sb, position, 0, 1.3f, flip, Color.White, false);
            }
            foreach (Weapon wp in Bullet)
            {
                wp.Draw(sb, gameTime, isGameAnimatingSprites);
            }
            foreach (Weapon wp in FireBullet)
            {
                wp.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }
        /// <summary>
        /// Draws the body with a tint chosen from its state. When frozen it is cyan and held on its
        /// frame. Otherwise a flattened dark shadow goes first, then the projectiles, then the
        /// body. A facing of 0 keeps the previous flip.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null) return;

            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;
            Color colorToUse = Color.White;
            if (isGettinHit || isFreezed || isFlamed)
                colorToUse = deathColor;
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0, 1.3f, flip, Color.Cyan, isGameAnimatingSprites);
            }
            else
            {
                // Shadow: when grounded and not leaping, the current frame is drawn in translucent
                // black at (-550, +200), rotated -1.55 radians and scaled 0.15 by 1.9. The source
                // rectangle uses the texture height as frame width, so it treats frames as
                // squares.
                if (!isBackOffing && isOnGround)
                {
                    colorToUse = new Color(0, 0, 0, 188);
                    sprite.Animation.mustAnimate = false;
                    Rectangle rec = new Rectangle(sprite.FrameIndex * sprite.Animation.Texture.Height, 0, sprite.Animation.Texture.Height, sprite.Animation.Texture.Height);
                    sb.Draw(sprite.Animation.Texture, new Vector2(position.X - 550, position.Y + 200), rec, colorToUse, -1.55f, new Vector2(0, 0), new Vector2(0.15f, 1.9f), flip, 0);
                }
                colorToUse = Color.White;
                sprite.Animation.mustAnimate = true;
                foreach (Weapon wp in Bullet)
                {
                    wp.Draw(sb, gameTime, isGameAnimatingSprites);
                }
                foreach (Weapon wp in FireBullet)
                {
                    wp.Draw(sb, gameTime, isGameAnimatingSprites);
                }
                // While dying, drawing of the body stops on about one call in four, which makes it
                // flicker.
                if (isDying)
                {
                    sprite.Animation.mustAnimate = false;
                    colorToUse = deathColor;
                    if (rand.Next(4) == 1)
                        return;
                }
                // Poison rolls new red and blue values within a violet range on each draw. Burning
                // adds 18 to burnColor.G on each draw.
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    deathColor.R = (byte)rand.Next(120, 155);
                    deathColor.B = (byte)rand.Next(180, 245);
                    colorToUse = deathColor;
                }
                if (isBurning)
                {
                    burnColor.G += 18;
                    deathColor = burnColor;
                    colorToUse = deathColor;
                }
                // The walk facing right is drawn with DrawInverseAnimation; every other case uses
                // Draw.
                if (direction == 1 && sprite.Animation == walkAnimation)
                {
                    sprite.DrawInverseAnimation(gameTime, sb, position, 0, 1.3f, flip, colorToUse, isGameAnimatingSprites);
                }
                else sprite.Draw(gameTime, sb, position, 0, 1.3f, flip, colorToUse, isGameAnimatingSprites);
            }
        }
    }
}
