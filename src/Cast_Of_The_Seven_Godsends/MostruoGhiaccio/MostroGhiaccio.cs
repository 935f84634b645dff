/*
 * An enemy that spawns at a random spawn point near the player and fires a rotating shot at them.
 * LoadContent has to run before startUp, because startUp chooses from the spawn-point table that
 * LoadContent builds. startUp sets the surface value (stabd), which then drives the collision box,
 * the muzzle point, the drawing rotation and the facing rule. Each frame, Update runs the spawn
 * animation, moves the shot and checks what it hits, handles the black-hole pull, the freeze shake
 * and the shot timer, and then despawns the enemy once the player is out of range. Draw paints the
 * sprite with a tint for its current status and draws the active shot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Enemy driven entirely by the per-frame calls to Update and Draw. Its shot is a single reused
    /// Weapon, so at most one ice shot exists per instance.
    /// </summary>
    class MostroGhiaccio : Enemy
    {
        /// <summary>
        /// One generator shared by every instance. It picks the spawn point, the throwing chance,
        /// the shot delay and the poison tint colours.
        /// </summary>
        static Random n = new Random((int)DateTime.Now.Ticks);


        //ANIMATIONS
        public Animation idleAnimation;
        /// <summary>
        /// The idle and hit animations load the same texture with different frame times, and the
        /// hit animation does not loop.
        /// </summary>
        public Animation hitAnimation;
        public Animation bornAnimation;
        public Animation deathAnimation;
        /// <summary>
        /// Main sprite player. checkForStopAnimation reads its frame index to decide when a hit
        /// ends.
        /// </summary>
        public AnimationPlayer sprite;
        public Animation shadowAnimation;
        /// <summary>
        /// Bullet animation. LoadContent also hands it to iceShot.bulletAnimation.
        /// </summary>
        public Animation bulletGhiaccioAnimation;
        private AnimationPlayer shadowSprite;
        /// <summary>
        /// Its frame index is reset at the start of every shot.
        /// </summary>
        private AnimationPlayer shotSprite;
        //WEAPONS
        public Weapon iceShot;                  //ICESHOT WEAPON
        //BOOLEANS
        private bool isShooting;             //if the enemy is attacking
        //FIGHTING VARIABLES
        private float spd = 0.0f;
        /// <summary>
        /// Shadow position, worked out in Draw from the position and direction.
        /// </summary>
        private Vector2 shadowPos = Vector2.Zero;  //shadow position movement
        /// <summary>
        /// Set once per startUp with a 40% chance. When false, the enemy never fires during that
        /// life.
        /// </summary>
        private bool canThrow = true;       //if the enemy is allowed to use his weapon combos
        /// <summary>
        /// Counts down in seconds. A shot fires once it drops below zero.
        /// </summary>
        private float timeBeforeShot;        //seconds to wait before shotting again
        /// <summary>
        /// Delay between shots. startUp replaces this value according to difficulty.
        /// </summary>
        private float minTimeBeforeShot = 0.5f;     //min time to wait before next shot
        SpriteEffects flip;
        /// <summary>
        /// Vertical offset from position to the feet. It matches the Height of 150.
        /// </summary>
        private int dim = 150;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private int maxMoves;
        //side effects
        float vFrz = -4f, sFrz = -1f;
        /// <summary>
        /// These lists are filled by LoadContent from embedded text resources, one per trajectory
        /// file.
        /// </summary>
        public List<Vector2> traiettoriaTroll = new List<Vector2>();
        public List<Vector2> traiettoriaTrollLunga = new List<Vector2>();
        public List<Vector2> traiettoriaTrollMedia = new List<Vector2>();
        public List<Vector2> traiettoriaTrollMedia2 = new List<Vector2>();
        public List<Vector2> traiettoriaTrollBassa = new List<Vector2>();
        private float rotation;
        private float scale;
        /// <summary>
        /// Surface value 0 to 3, copied from the chosen spawn point. It selects the CollisionBox
        /// layout, the muzzle offset, the facing rule and the spawn rotation.
        /// </summary>
        int stabd = 0;
        //CONSTRUCTOR
        public MostroGhiaccio()
        {
            // The sprite player is created here, but its animations come only after LoadContent.
            sprite = new AnimationPlayer();
            isInCycle = false;
            // The animation fields are still unloaded at this point. LoadContent later assigns the
            // real bullet, hit and miss animations to iceShot.
            iceShot = new Weapon(new Vector2(0, 0), bulletGhiaccioAnimation, bulletGhiaccioAnimation, bulletGhiaccioAnimation);
            iceShot.isActive = false;
            // Shoot overwrites these margins with -8/16 every time it fires.
            iceShot.marginLeft = 18;
            iceShot.marginRight = 44;
            iceShot.marginTop = 15;
            iceShot.marginBottom = 44;

        }
        /// <summary>
        /// Wraps the inherited position field. HandleCollisions writes to it through this property.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Point the shot starts from. It is the collision box's top edge shifted right by 50, or
        /// 80 lower when stabd is 3. For example, with stabd 3 the box is at (X-120, Y-120), so the
        /// shot starts at (X-70, Y-40).
        /// </summary>
        private Vector2 slimePos
        {
            get
            {
                if (stabd == 3)
                    return new Vector2(CollisionBox.X + 50, CollisionBox.Y + 80);

                return new Vector2(CollisionBox.X + 50, CollisionBox.Y);
            }
        }
        //the position of the left foot of Golem
        public Vector2 LeftFoot
        {
            // Both branches give the same point, 30 right of position and dim (150) below it.
            // HandleCollisions and the shadow placement use this point.
            get { if (direction == 1) return new Vector2(position.X + 30 , position.Y + dim); else return new Vector2(position.X + 30, position.Y + dim); }
        }
        public Vector2 RightFoot
        {
            // Sits 56 right of LeftFoot, so the two feet span 56 pixels.
            get { if (direction == 1) return new Vector2(position.X + 30 + 56, position.Y + dim); else return new Vector2(position.X + 30 + 56, position.Y + dim); }
        }


        //the height if Golem
        public int Height { get { return 150; } }
        //the bounding box of Golem's body
        public override Rectangle CollisionBox
        {
            // Each surface value has its own box around position. For example, stabd 0 at
            // (1000,500) gives the box (1040,540,70,105). stabd 1 puts the box 100 above position,
            // stabd 2 puts it 150 to the left, and any other value, including 3, puts it up and to
            // the left.
            get
            {
                if (stabd == 0) return new Rectangle((int)position.X + 40, (int)position.Y + 40, 70, 105);
                if (stabd == 1) return new Rectangle((int)position.X + 10, (int)position.Y - 100, 130, 50);
                if (stabd == 2) return new Rectangle((int)position.X - 150, (int)position.Y + 45, 130, 70);
                return new Rectangle((int)position.X - 120, (int)position.Y - 120, 90, 105);
            }
        }

        //positions of the slime's head and shooting point
        public Vector2 LeftHead
        {
            // Not used by the other code shown here.
            get { return new Vector2(position.X, position.Y); }
        }
        public Vector2 RightHead
        {
            // Reads sprite.Animation, so it needs an animation to be playing first.
            get { return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y); }
        }
        //LOADGRAPHICS
        //private class per gli spawnpoint
        private class spawnPoint
        {
            /// <summary>
            /// A spawn entry holds a world X and Y, a length that gives the random spread along the
            /// surface, and the surface value copied into stabd.
            /// </summary>
            public float pX; public float pY; public float len; public int stand;
            /// <summary>
            /// Fields are assigned in argument order, and the last one becomes stand.
            /// </summary>
            public spawnPoint(float X, float Y, float length, int s)
            {
                pX = X; pY = Y; len = length; stand = s;
            }
        }
        /// <summary>
        /// Built in LoadContent. Some entries appear twice, which doubles their chance of being
        /// picked.
        /// </summary>
        private spawnPoint[] spawnPoints;
        public void LoadContent(ContentManager cm)
        {
            // The base animations load first. The enemy-specific textures below are loaded after
            // that.
            LoadAnimations(cm);

            // Every texture comes from the content pipeline, so a missing asset makes Load throw
            // before the enemy can be used.
            shadowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Ombra"), 0.15f, true);
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/IceMonsterDrop"), 0.22f, true);
            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/IceMonsterDrop"), 0.15f, false);
            bornAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/IceMonsterBorn"), 0.1f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/IceMonsterDeath"), 0.1f, false);
            // The bullet animation loops, while the hit and miss animations play once.
            bulletGhiaccioAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/AttaccoMostroghiaccioAttack"), 0.15f, true);
            // Here the weapon built in the constructor gets its real animations.
            iceShot.bulletAnimation = bulletGhiaccioAnimation;
            iceShot.bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/AttaccoMostroghiaccioHit"), 0.15f, false);
            iceShot.bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/AttaccoMostroghiaccioHit"), 0.15f, false);

            //Variabili per le traiettorie
            traiettoriaTroll = loadWeaponTraiettoria("trTroll.txt", cm);
            traiettoriaTrollLunga = loadWeaponTraiettoria("trTrollLunga.txt", cm);
            traiettoriaTrollMedia = loadWeaponTraiettoria("trTrollMedia.txt", cm);
            traiettoriaTrollMedia2 = loadWeaponTraiettoria("trTrollMedia2.txt", cm);
            // Each trajectory file is read from an embedded resource. The ContentManager is passed
            // along but not used by the loader.
            traiettoriaTrollBassa = loadWeaponTraiettoria("trTrollBassa.txt", cm);

            //Variabili per i punti di spawn
            spawnPoints = new spawnPoint[] {
                //Acidochapo a soffitto
                new spawnPoint(22401,4438,108,0),
                new spawnPoint(22953,4352,29,0),
                new spawnPoint(22083,4140,319,0),
                new spawnPoint(22045,3961,28,0),
                new spawnPoint(22666,3663,502,0),
                new spawnPoint(22904,3587,100,0),
                new spawnPoint(23230,3515,500,0),
                new spawnPoint(23320,4424,1350,0),
                new spawnPoint(23320,4424,1350,0),
                new spawnPoint(24499,3664,450,0),
                new spawnPoint(25101,3398,60,0),
                new spawnPoint(25230,4579,650,0),

                //MostroGhiaccio a parete sx
                new spawnPoint(23303,4005,100,1),
                new spawnPoint(23224,3523,100,1),
                new spawnPoint(25101,3398,50,1),
                new spawnPoint(26174,4273,50,1),
                new spawnPoint(25970,4432,50,1),
                new spawnPoint(23244,3806,50,1),

                //MostroGhiaccio a parete dx
                new spawnPoint(25013,3669,50,2),
                new spawnPoint(25537,3938,50,2),
                new spawnPoint(25935,4080,50,2),

                //MostroGhiaccio a pavimento
                new spawnPoint(23420,4112,600,3),
                new spawnPoint(23420,4112,600,3),
                new spawnPoint(25285,423,1350,3),
                new spawnPoint(25285,423,1350,3),
                new spawnPoint(23266,3135,1900,3),
                new spawnPoint(25500,4238,500,3),
                new spawnPoint(25500,4238,500,3),
            };
        }

        /// <summary>
        /// Left empty, so this enemy has no sounds of its own to stop.
        /// </summary>
        public override void ShutSounds()
        {
            
        }

        //Loading traiettorie arco
        public List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm)
        {
            // Reads one point per line from an embedded resource into a list, in file order. An
            // empty resource gives an empty list.
            List<Vector2> btr = new List<Vector2>();
            // The resource name is the default namespace plus the "traiettorie" folder plus the
            // file name. If no resource has that name the stream is null and the StreamReader
            // constructor throws.
            TextReader tr = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));
            string tmp = " ";
            // Reads until ReadLine returns null at the end of the stream.
            while ((tmp = tr.ReadLine()) != null)
            {
                // Each line must be "x,y". Extra fields after the second are ignored, and a line
                // with no comma throws an IndexOutOfRangeException.
                string[] split = tmp.Split(',');
                // float.Parse uses the current culture's number format. For example, "12.5,-3"
                // becomes (12.5, -3) where the decimal point is '.'.
                float x1 = float.Parse(split[0]);
                float y1 = float.Parse(split[1]);
                Vector2 pb = new Vector2(x1, y1);
                btr.Add(pb);
            }
            // Closing the reader also closes the resource stream beneath it.
            tr.Close();
            tr.Dispose();
            return btr;
        }

        //Startup
        public void startUp(Difficulty difficulty, Vector2 kandarPos)
        {
            //Spawnpoint

            StartUp();
            // Resets everything left over from an earlier life, so one instance can be reused for
            // each spawn.
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isInCycle = true;
            mustReleaseBonus = true;
            bonusFactor = 20;
            rotation = 0;
            scale = 1;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            // n.Next(10) returns 0 to 9, and only 0 to 3 pass, which gives the 40% chance of
            // throwing.
            if (n.Next(10) < 4) canThrow = true; else canThrow = false;
            isOnGround = false;
            // Default Y, which is kept only when no spawn point is found.
            position.Y = 4250;
            isSpawning = true;

            // Advances the shared generator once before the spawn choice.
            n.Next();
            // Keeps only spawn points strictly within 1400 horizontally and 400 vertically of the
            // player. With the player at (23000,4200), the point (22401,4438) passes: it is 599
            // and 238 away.
            var spawnList = spawnPoints.Where(u => u.pX > kandarPos.X - 1400 && u.pX < kandarPos.X + 1400 && u.pY > kandarPos.Y - 400 && u.pY < kandarPos.Y + 400).ToArray();

            // When nothing is in range, the enemy is made inactive but the rest of the reset still
            // runs.
            if (spawnList.Length > 0)
            {
                // Next's upper bound is exclusive, so every candidate can be picked and the index
                // stays in range.
                var tmpspawn = spawnList[n.Next(0, spawnList.Length)];
                stabd = tmpspawn.stand;
                // Each surface value places position differently around the spawn point, and 135
                // (Height minus 15) is the offset from the surface.
                if (tmpspawn.stand == 0)
                {
                    // X is spread over [pX, pX+len), and Y sits 135 above pY. For example, pY 4438
                    // gives Y 4303.
                    position.X = n.Next((int)tmpspawn.pX, (int)tmpspawn.pX + (int)tmpspawn.len);
                    position.Y = tmpspawn.pY - Height + 15;
                    rotation = 0;
                }
                else if (tmpspawn.stand == 1)
                {
                    // Y is spread over len, starting 100 below pY, and X sits 135 left of pX, with
                    // the sprite rotated -1.5 radians.
                    position.Y = n.Next((int)tmpspawn.pY + 100, (int)tmpspawn.pY + 100 + (int)tmpspawn.len);
                    position.X = tmpspawn.pX - Height + 15;
                    rotation = -1.5f;
                }
                else if (tmpspawn.stand == 2)
                {
                    // Same spread without the 100 offset. X sits 135 right of pX, and the rotation
                    // is +1.5 radians.
                    position.Y = n.Next((int)tmpspawn.pY, (int)tmpspawn.pY + (int)tmpspawn.len);
                    position.X = tmpspawn.pX + Height - 15;
                    rotation = 1.5f;
                }
                else if (tmpspawn.stand == 3)
                {
                    // X is spread like surface 0, but Y sits 135 below pY and the sprite is turned
                    // by 3 radians.
                    position.X = n.Next((int)tmpspawn.pX, (int)tmpspawn.pX + (int)tmpspawn.len);
                    position.Y = tmpspawn.pY + Height - 15;
                    rotation = 3f;
                }
            }
            else
            {
                // Update and Draw are still called by the owner, but isActive false marks the
                // enemy for removal.
                isActive = false;
            }

            // Starts facing left. Update then sets the facing every frame from the player's side.
            facing = -1;
            direction = -1;
            // Twenty hit points. The damage text shows ten times the damage dealt.
            hitPoints = 20;
            isHitting = false;
            isFreezed = false;
            isGettinHit = false;
            iceShot.isActive = false;
            vFrz = -4;
            sFrz = -1;


            //Setting struging speed increment for higher difficulty levels
            spd = 8f;
            minTimeBeforeShot = n.Next(2, 4);
            // Easy gives speed 10 with a 1.5 s delay. Hard gives speed 15 with a 0.3 s delay.
            switch (difficulty)
            {
                //Easy
                case Difficulty.Easy:
                    spd = 10f;
                    minTimeBeforeShot = 1.5f;
                    break;

                //Hard
                case Difficulty.Hard:
                    spd = 15f;
                    minTimeBeforeShot = 0.3f;
                    break;
            }

            // The first shot waits one full delay after spawning.
            timeBeforeShot = minTimeBeforeShot;
        }
        public override void Walk(GameTime gameTime)
        {
            // Restarts nothing if the idle animation is already set, as far as the sprite player
            // keeps the current animation.
            sprite.PlayAnimation(idleAnimation);
        }

        private void Spawn()
        {

        }

        public override void Attack()
        {

        }

        public override void Unloadcontent(Game game)
        {
        }

        public void Attack(GameTime gameTime, Vector2 dest, Cinemation cine)
        {
            // Shoot sets the timer to zero on success, so a caller that does not reset the timer
            // afterwards gets back-to-back shots. Update resets it after calling this.
            timeBeforeShot = minTimeBeforeShot;
            Shoot(gameTime, dest, cine);
        }


        public void Shoot(GameTime gameTime, Vector2 dest, Cinemation cine)
        {
            // Only one shot can be in flight, so a call while the shot is active does nothing.
            if (iceShot.isActive) return;
            // Changes the frame index of the separate shot sprite player. That player has to exist
            // by the time this runs.
            shotSprite.FrameIndex = 0;
            // The shot starts at slimePos, which depends on the surface value.
            iceShot.StartUp(slimePos);
            iceShot.isRotatingFollowingAim = false;
            iceShot.speed = spd;
            // The target is turned into an offset from the collision box's top-left corner, and
            // that offset is scaled below.
            dest.X = dest.X - CollisionBox.X;
            dest.Y = dest.Y - CollisionBox.Y;
            iceShot.scale = 1.01f;
            iceShot.color = Color.LightSeaGreen;
            // These tighter margins replace the constructor's margins for every shot.
            iceShot.marginLeft = -8;
            iceShot.marginRight = 16;
            iceShot.marginTop = -8;
            iceShot.marginBottom = 16;
            iceShot.isRotatingPerSe = true;
            iceShot.isRotatingFollowingAim = false;
            iceShot.rotationDegree = 0.7f;
            iceShot.rotation = 0.7f;
            // Horizontal direction follows facing, and vertical direction starts at zero. The
            // trajectory below gives the vertical motion.
            iceShot.directionX = facing;
            iceShot.directionY = 0;
            // X is scaled by 10 and by facing, and Y by 10. For example, a target (500,300) with
            // the box at (400,250) and facing -1 gives (-1000,500).
            dest.X *= (10 * facing);
            dest.Y *= 10;
            // The scaled offset and the facing go to the weapon, which builds its path from them.
            iceShot.loadTraiettoria(dest, facing, 0);
            iceShot.isActive = true;
            iceShot.sprite.PlayAnimation(iceShot.bulletAnimation);
            // The shot is fired and then moved once, so it advances on the frame it is created.
            iceShot.Shoot(slimePos, direction, 1);
            iceShot.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
            // Firing finishes within this call, so isShooting never stays true after Shoot
            // returns.
            isShooting = false;
            // The timer is cleared here. Attack and Update then set it back to the full delay.
            timeBeforeShot = 0;
        }


        #region FamiglioBlackDemon
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // The familiar's box is tested against this enemy's collision box, and each call with
            // an overlap deals damage again.
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                // Unlike weapon hits, damage here gets no armour modifier, no minimum and no
                // score.
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), sprite, facing, 1, Color.White, 0);
                sHit.Clear();
                // The number shown is ten times the damage. For example, 2 shows "-20".
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                // The isActive check keeps the death animation from being added again once the
                // enemy is already dead.
                if (hitPoints <= 0 && isActive)
                {
                    deathColor = Color.White;
                    cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, deathColor, rotation);
                    isActive = false;
                    iceShot.isActive = false;
                }
            }
        }
        #endregion

        #region weapon collision detection and response

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // An enemy that is still spawning cannot be hurt.
            if (isSpawning) return;
            // Cleared at the start of every pass, so isFlamed reflects only hits from the current
            // frame.
            isFlamed = false;
            foreach (Weapon w in lb)
            {
                // A hit counts whenever checkForBlock returns true, which is on any overlap with
                // an active weapon.
                if (checkForBlock(w))
                {
                    // Weapons that can pass through enemies stay alive and may hit others. All
                    // other weapons are used up.
                    if (!w.isEnemyPassable)
                        w.isActive = false;

                    isGettinHit = true;
                    
                    // Armour kind 5 doubles the damage and kind 3 halves it, and the result is
                    // raised to at least 1. For example, 1.5 with kind 3 gives 0.75, which becomes
                    // 1.
                    float damage = w.damage;

                    if (w.armourKind == 5) damage *= 2;
                    if (w.armourKind == 3) damage /= 2;

                    if (damage < 1) damage = 1;
                    // Hit points go down by the fractional damage, while score and text use the
                    // damage truncated to an int.
                    hitPoints -= damage;
                    cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, w.scale, w.color, 0);
                    if (w.isEnemyPassable)
                    {
                        if (w.hitPassableSoundInstance != null)
                            audio.PlaySound(w.hitPassableSoundInstance);
                    }
                    else w.PlayHitSound(audio);

                    if (damage > 0)
                    {
                        // The score is the truncated damage times 10, and doubled when the player
                        // has the quadrifoglio flag. For example, damage 2.7 gives 20, or 40 with
                        // it.
                        kandar.scorePoints += (int)damage * 10 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                        sHit.Clear();
                        sHit.Append("-" + ((int)damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(w.Position.X + w.directionX * 100, w.Position.Y - 20), 5, Color.Red, true, w.facing, true);
                    }

                    // Death tint: white by default, cyan for armour wear 3, and red once a flame
                    // or burn weapon hits, since later checks override earlier ones.
                    deathColor = Color.White;
                    if (kandar.armourWear == 3)
                        deathColor = Color.Cyan;
                    if (w.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    if (w.mustBurn)
                    {
                        // The "BURNING!" text shows only when burning first starts, not on later
                        // hits.
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40), 20, Color.Red, true, w.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    // The kill bonus is 30, or 60 with the quadrifoglio flag, and is paid once
                    // because the enemy is made inactive at the same time.
                    if (hitPoints <= 0 && isActive)
                    {
                        // Adds the death animation at the current rotation and ends the shot too,
                        // so nothing stays in flight.
                        kandar.scorePoints += 30 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                        cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, deathColor, rotation);
                        isActive = false;
                        iceShot.isActive = false;
                    }
                }
            }
        }

        //Gestione delle collisioni con questo tiro quando colpisce il player
        public bool spitterHits(Player player, Weapon shot)
        {
            // Counts a hit if the shot overlaps either the player's body box or the head box.
            if (shot.HitBox.Intersects(player.HitBox) || shot.HitBox.Intersects(player.HeadHitBox)) return true;
            else return false;
        }
        #endregion
        #region update routine

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {

            // The enemy does nothing at all while the player's X is below 10000.
            if (kandar.Position.X < 10000) return;

            // While winded, the enemy drifts 20 px sideways in its facing direction and 10 px up
            // each frame. Its shot is cancelled, and it is removed once more than 1500 px from the
            // player horizontally.
            if (isWinded)
            {
                position.X += 20 * facing;
                position.Y -= 10f;
                iceShot.isActive = false;
                if (Math.Abs(kandar.Position.X - position.X) > 1500) isActive = false;
            }
            else
            {
                // While spawning, the born animation plays and the enemy cannot be hurt.
                if (isSpawning)
                {
                    sprite.PlayAnimation(bornAnimation);
                    // Spawning ends once the born animation reaches frame 7.
                    if (sprite.FrameIndex == 7) isSpawning = false;
                    // If the player overlaps the enemy during the first two frames, the spawn is
                    // cancelled with no bonus. This stops an enemy from appearing on top of the
                    // player.
                    if (sprite.FrameIndex < 2 && kandar.HitBox.Intersects(CollisionBox))
                    {
                        mustReleaseBonus = false;
                        isActive = false;
                        return;
                    }
                }
                else
                {
                    //iceShot management
                    if (iceShot.isActive && iceShot.bulletAnimation != null)
                    {
                        // The shot moves first, and then its three possible collisions are
                        // checked. Each later check is skipped once an earlier one has ended the
                        // shot.
                        if (iceShot.isActive)
                        {
                            iceShot.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                            // The player's familiar cuts the shot apart and is flagged as having
                            // slashed a bullet.
                            if (kandar.FamiglioBlackDemon.isActive)
                            {
                                if (iceShot.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                                {
                                    kandar.FamiglioBlackDemon.isSlashingBullets = true;
                                    iceShot.isActive = false;
                                    cine.Add(iceShot.bulletHitAnimation, iceShot.HitBoxPosition, iceShot.sprite, direction, iceShot.scale, Color.White, 0);
                                }
                            }

                            // The shot only hits a player who is not already in the getting-hit
                            // state. Otherwise it passes through and keeps flying.
                            if (iceShot.isActive)
                                if (spitterHits(kandar, iceShot))
                                {
                                    if (!kandar.isGettingHit)
                                    {
                                        iceShot.isActive = false;
                                        // Snaps the shot's position to its hit box so the hit
                                        // animation appears where it touched.
                                        iceShot.position.X = iceShot.HitBox.X;
                                        iceShot.position.Y = iceShot.HitBox.Y;
                                        kandar.isGettingHit = true;
                                        cine.Add(iceShot.bulletHitAnimation, iceShot.Position, iceShot.sprite, direction, 1, iceShot.color, 0);
                                    }
                                }

                            //The shot hits a weapon thrown
                            if (iceShot.isActive)
                            foreach (Weapon w in lb)
                            {
                                // A listed set of player weapon names, plus name 5 when its armour
                                // kind is not 4, 5, 7 or 8, can cancel the shot on contact. Vento
                                // Spazza cancels it whatever it touches.
                                if ((kandar.isMagiaVentoSpazzaExecuted) || (w.name == 5 && w.armourKind != 7 && w.armourKind != 5 && w.armourKind != 4 && w.armourKind != 8) || (w.name == 35 || w.name == 33 || w.name == 32 || w.name == 40 || w.name == 643))
                                    if (kandar.isMagiaVentoSpazzaExecuted || (iceShot.HitBox.Intersects(w.HitBox) && iceShot.isActive))
                                    {
                                        iceShot.isActive = false;
                                        cine.Add(iceShot.bulletHitAnimation, iceShot.HitBoxPosition, iceShot.sprite, direction, iceShot.scale, Color.White, 0);
                                    }
                            }

                        }
                    }


                    #region blackhole
                    // The black hole pulls the enemy in a straight line and skips all other
                    // behaviour for the frame.
                    if (isBlackHoled)
                    {
                        isGettinHit = false;
                        // k and j are the slope and intercept of the line through the enemy and
                        // the hole, recomputed each frame from the current position.
                        float k = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                        float j = (-position.X * k + position.Y);
                        // h is the horizontal step direction toward the hole.
                        int h = -1;
                        if (kandar.blackHolePos.X > position.X)
                            h = 1;

                        // Moves 10 px along X and puts Y back on the line. For example, (0,0)
                        // toward (100,50) gives k 0.5 and j 0, so the next position is (10,5).
                        position.X += 10 * h;
                        position.Y = (k * position.X + j);
                        // Once the step reaches or passes the hole in X, the enemy snaps onto it
                        // so it does not overshoot.
                        if ((kandar.blackHolePos.X - position.X) * h <= 0) position = kandar.blackHolePos;

                        // The enemy is removed once it is within 80 px vertically and 50 px
                        // horizontally of the hole.
                        if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50) isEnemyActive = false;
                        return;
                    }
                    #endregion
            
                    {
                        //Player urto nemico
                        if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed && !kandar.isGettingHit)
                            kandar.isGettingHit = true;

                        // Runs on a separate shadow sprite player, which must exist before Update
                        // runs.
                        shadowSprite.PlayAnimation(shadowAnimation);

                        // Sets the facing rule for each surface value, with the default facing
                        // being left.
                        direction = -1;
                        // On surface 0, the enemy turns right only when the player is past the
                        // right edge of the collision box.
                        if (stabd == 0)
                        {
                            if (kandar.Position.X > CollisionBox.X + CollisionBox.Width)
                                direction = 1;
                            facing = direction;
                        }
                        // Surface 3 is drawn turned by 3 radians, so its direction is reversed: -1
                        // when the player is to the right, +1 otherwise.
                        if (stabd == 3)
                        {
                            if (kandar.Position.X > CollisionBox.X + CollisionBox.Width)
                                direction = -1;
                            else direction = 1;
                            facing = direction;
                        }
                        // On surface 1, the test is vertical: direction is +1 when the player's
                        // feet are above the top of the box.
                        if (stabd == 1)
                        {
                            if (kandar.Position.Y + kandar.Height < CollisionBox.Y)
                                direction = 1;
                            facing = direction;
                        }
                        // Surface 2 reverses the surface 1 rule: -1 when the player's feet are
                        // above the box, +1 otherwise.
                        if (stabd == 2)
                        {
                            if (kandar.Position.Y + kandar.Height < CollisionBox.Y)
                                direction = -1;
                            else direction = 1;
                            facing = direction;
                        }
                        #region frozen

                        // Uses vFrz and sFrz, the shake state reset in startUp. sFrz flips sign
                        // every frame, and on the frames where it was at or below zero vFrz flips
                        // and is added to X. Starting from -4 and -1, X moves +4, then holds, then
                        // moves -4, so the enemy shakes in place.
                        if (isFreezed)
                        {
                            // The shake runs only in the last third of the freeze. For example,
                            // with a maximum of 3 s it starts once less than 1 s is left.
                            if (freezeTime < MaxFreezeTime / 3.0)
                            {
                                if (sFrz <= 0)
                                {
                                    vFrz *= -1;
                                    position.X += vFrz;
                                }
                                sFrz *= -1;
                            }

                            // Counts down by the frame time and never goes below zero. The enemy
                            // thaws when the count reaches zero.
                            if (freezeTime > 0)
                                freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);

                            blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                            if (freezeTime <= 0) isFreezed = false;
                        }

                        #endregion
                        #region attack managementew

                        // A frozen enemy neither counts down to a shot nor hurts the player on
                        // contact.
                        if (!isFreezed)
                        {
                            // The countdown pauses while the enemy is hitting, shooting or
                            // poisoned, so poison delays shots.
                            if (canThrow)
                            {
                                //Attack section
                                //timeBeforeShot is reset after each shot, once elapsed if conditions are valid MostroGhiaccio fires
                                if (!isShooting && !isHitting && !isPoisoned) timeBeforeShot -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                                // A shot fires only after the delay has passed and while no
                                // earlier shot is still flying.
                                if (timeBeforeShot < 0 && !isHitting && !isBlocking && !isShooting && !iceShot.isActive)
                                {
                                    // isHitting blocks both the countdown and walking until the
                                    // hit animation finishes.
                                    isHitting = true;
                                    Attack(gameTime, new Vector2(kandar.HitBox.X + 25, kandar.HitBox.Y + 45), cine);
                                    // The aim point is 25 right and 45 below the top-left of the
                                    // player's hit box.
                                    timeBeforeShot = minTimeBeforeShot;
                                }
                            }

                            // Touching the enemy puts the player in the getting-hit state.
                            if (CollisionBox.Intersects(kandar.HitBox))
                                kandar.isGettingHit = true;
                        }


                        #endregion
                        // isGettinHit is cleared before the collision pass, so it stays true only
                        // on frames with a new hit and Draw uses the hit tint only then.
                        isGettinHit = false;
                        UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                        // isHitting clears once the sprite frame reaches the last index of
                        // hitAnimation.
                        if (isHitting) isHitting = !checkForStopAnimation(hitAnimation);

                        // An enemy that falls below Y 10000 is removed, and its bonus flag is left
                        // as it was.
                        if (position.Y > 10000) isActive = false;

                        // An enemy more than 800 px away horizontally, or more than 500 px below
                        // the player, is removed with no bonus.
                        if (Math.Abs(position.X - kandar.Position.X) > 800 || position.Y - kandar.Position.Y > 500)
                        {
                            mustReleaseBonus = false;
                            iceShot.isActive = false;
                            isActive = false;
                        }

                        // Walking only sets the idle animation, so it can run again below without
                        // effect beyond replaying idle.
                        if (!isBlocking && !isShooting && !isHitting && !isFreezed)
                            Walk(gameTime);

                        if (!isOnGround)
                        {
                        }
                        else
                        {
                            if (!isBlocking && !isShooting && !isHitting && !isFreezed)
                                Walk(gameTime);
                        }

                        // Past X 27312 the player has left this enemy's area, and every instance
                        // removes itself with no bonus.
                        if (kandar.Position.X > 27312)
                        {
                            mustReleaseBonus = false;
                            iceShot.isActive = false;
                            isActive = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on any overlap with an active, ready weapon. As a side effect, an enemy
        /// facing the same way the weapon travels turns round to face it.
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
            if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox))
            {
                // directionX matching direction means the weapon came from behind.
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
        /// Compares with the current sprite's frame index, so it only means something when the
        /// playing animation has as many frames as chosenAnimation.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            return false;
        }

        //analyses whether a ground has to be considered for positioning MostroGhiaccio
        public void HandleCollisions(GroundTile[] ground)
        {
            // Keeps tiles whose span overlaps the feet: the start lies under the feet, the tile
            // covers both feet, or the end lies under the feet.
            var d = ground.Where(u =>
            (u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) ||
            (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X) ||
            (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X));

            // Handles the first matching tile and then breaks out of the loop, so tile order
            // decides between overlapping grounds.
            foreach (GroundTile g in d)
            {
                //Only consider those in a [-25+25] vertical range from leftfoot
                var k = (g.pointB.Y - g.pointA.Y) / (g.pointB.X - g.pointA.X);
                // The left foot must be within 25 px above or below the ground height at its X,
                // with that height rounded. For example, a tile from (0,400) to (200,500) with k
                // 0.5 at foot X 100 has height 450, so feet from 425 to 475 pass.
                if ((LeftFoot.Y >= (float)Math.Round((g.pointA.Y + k * (LeftFoot.X - g.pointA.X))) && LeftFoot.Y <= (float)Math.Round((g.pointA.Y + k * (LeftFoot.X - g.pointA.X))) + (float)25)
                    ||
                    (LeftFoot.Y <= (float)Math.Round((g.pointA.Y + k * (LeftFoot.X - g.pointA.X))) && LeftFoot.Y >= (float)Math.Round((g.pointA.Y + k * (LeftFoot.X - g.pointA.X))) - 25))
                {
                    //Check if Golem is stepping only one ground pointA/pointB couple
                    if ((LeftFoot.X < g.pointA.X && Math.Abs(k) <= 0.5f && RightFoot.X > g.pointA.X && RightFoot.X <= g.pointB.X) || (LeftFoot.X >= g.pointA.X && LeftFoot.X <= g.pointB.X && RightFoot.X >= g.pointB.X) || (LeftFoot.X >= g.pointA.X && RightFoot.X <= g.pointB.X) == false)
                    {

                        //Interpolate ground to position Golem
                        Velocity = new Vector2(velocity.X, 0);
                        // Puts the enemy on the ground height at the left foot, minus Height. In
                        // the example above that gives 450 - 150 = 300.
                        Position = new Vector2(Position.X, g.pointA.Y + k * (LeftFoot.X - g.pointA.X) - Height);
                        // On a flat tile the enemy is set exactly at pointA.Y - Height, which
                        // avoids the interpolation.
                        if (g.pointA.Y == g.pointB.Y) position.Y = g.pointA.Y - Height;
                        isOnGround = true;
                        break;
                    }
                }
            }
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        /// <summary>
        /// Returns false, so the owner need not call DrawAdditiveWeapon.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;

        }
        #endregion

        #region drawing
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing is drawn until an animation has been played at least once.
            if (sprite.Animation == null) return;
            //Setting flip , changed for the idle animation of this character
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            // The base tint is Azure. The hit and frozen tints replace it with deathColor.
            Color tmpColor = Color.Azure;
            if (isGettinHit || isFreezed)
                tmpColor = deathColor;

            // A frozen enemy is drawn on a still frame with the freeze tint.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, rotation, flip, tmpColor, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled)
                {
                    // Each draw while black-holed shrinks the scale by 0.005 and spins the sprite
                    // 1 radian, so the enemy twists and vanishes as it is pulled in.
                    if(scale>0) scale-=0.005f;
                    rotation += 1;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, tmpColor, isGameAnimatingSprites);
                    return;
                }
                //Blinking effect for flamed enemy
                if (isFlamed)
                    tmpColor = Color.Red;

                //Blinking effect for burning enemy
                if (isBurning)
                {
                    // The green channel goes up by 18 each draw and, as a byte, wraps back round.
                    // This makes the burning tint pulse.
                    burnColor.G += 18;
                    deathColor = burnColor;
                    tmpColor = deathColor;
                }

                //Blinking effect for poisoned enemy
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    // The red and blue channels are re-rolled each draw within fixed ranges, so a
                    // poisoned enemy flickers violet.
                    deathColor.R = (byte)n.Next(120, 155);
                    deathColor.B = (byte)n.Next(180, 245);
                    tmpColor = deathColor;
                }

                //Calculate the shadow drawing position
                shadowPos.X = position.X + 30 + -20 * direction;
                // The shadow sits 60 above the feet, which is position.Y + 90, and 50 or 10 right
                // of position depending on direction.
                shadowPos.Y = (LeftFoot.Y) - 60;

                // A winded enemy spins 1 radian per draw about the point (75,75).
                if (isWinded)
                {
                    rotation += 1;
                    sprite.Draw(gameTime, sb, position, new Vector2(75, 75), rotation, 1f, flip, tmpColor, isGameAnimatingSprites);
                }

                else sprite.Draw(gameTime, sb, position, rotation, flip, tmpColor, isGameAnimatingSprites);


                //Draw the shot if active
                if (iceShot.isActive && iceShot.bulletAnimation != null)
                {

                    // The shot swaps between LightSeaGreen and White on every draw, so it blinks.
                    // This toggling also sets the tint used by the player-hit animation in Update.
                    if (iceShot.color == Color.LightSeaGreen)
                        iceShot.color = Color.White;
                    else iceShot.color = Color.LightSeaGreen;
                    iceShot.sprite.PlayAnimation(iceShot.bulletAnimation);
                    iceShot.Draw(sb, gameTime, isGameAnimatingSprites);
                }
            }
        }

        #endregion
    }
}
