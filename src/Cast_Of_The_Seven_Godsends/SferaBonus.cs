// Sphere! What a lovely suprise
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;




namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Breakable sphere bonus in two sizes, chosen by isGreat. The expected order is LoadContent
    /// once, then Init, Spawn, repeated Update calls with damage, and Draw every frame.
    /// </summary>
    class SferaBonus
    {
        public Boolean isGreat = false;
        public Boolean containsWeapon = false;

        /// <summary>
        /// LoadContent and Spawn both reset this to -1.
        /// </summary>
        public int indexSegment = -1;
        public float xDistFromSeg = 0;

        public Vector2 position, posToSpawn;
        /// <summary>
        /// The great sphere is 190 tall and the small one 110.
        /// </summary>
        public int Height
        {
            get
            {
                if (isGreat) return 190; else return 110;
            }
        }
        /// <summary>
        /// Both boxes are offsets from position. For example, a small sphere at (100,200) gives the
        /// box (135,240,60,60), and a great one gives (185,270,80,120).
        /// </summary>
        public Rectangle boundBox
        {
            get
            {
                if (isGreat) return boundBoxGreat; else return boundBoxSmall;
            }
        }
        public Rectangle boundBoxSmall
        {
            get
            {
                return new Rectangle((int)position.X + 35, (int)position.Y + 40, 60, 60);
            }
        }
        public Rectangle boundBoxGreat
        {
            get
            {
                return new Rectangle((int)position.X + 85, (int)position.Y + 70, 80, 120);
            }
        }
        private SoundEffect crash1Sound, crash2Sound, spawnSound;
        private SoundEffectInstance crash1SoundInstance, crash2SoundInstance;

        public bool isRandomStuff, isActive, isOnGround, hasSpawned;

        /// <summary>
        /// Holds (int)HP / 4. The value 4 means intact, 3 to 1 select break frames, and 0 or below
        /// means destroyed.
        /// </summary>
        public int status;
        public float HP;

        private Animation stareAnimation, breakAnimation, explAnimation,
                          miniStareAnimation, miniBreakAnimation, miniExplAnimation,
                          greatStareAnimation, greatBreakAnimation, greatExplAnimation;
        public AnimationPlayer sprite;

        /// <summary>
        /// Loads the animations for both sizes, so getAnimations can switch sizes without
        /// reloading. This must run before Init, because getAnimations writes mustAnimate on
        /// breakAnimation.
        /// </summary>
        public void LoadContent(ContentManager cm)
        {
            indexSegment = -1;
            xDistFromSeg = 0;

            miniStareAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Piccola"), 0.05f, true);
            miniBreakAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Piccola_Rottura"), 0.05f, false);
            miniExplAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Piccola_Esplosione"), 0.05f, false);

            greatStareAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Grande"), 0.05f, true);
            greatBreakAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Grande_Rottura"), 0.01f, false);
            greatExplAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Grande_Esplosione"), 0.05f, false);

            crash1Sound = cm.Load<SoundEffect>("Sounds/Bonus/Sfera_crash");
            crash2Sound = cm.Load<SoundEffect>("Sounds/Bonus/Sfera_piccola_crash");
            spawnSound = cm.Load<SoundEffect>("Sounds/Bonus/SferaGrossaAppare");
            // Crash sounds are played through these instances, and the spawn sound through the
            // SoundEffect itself.
            crash1SoundInstance = crash1Sound.CreateInstance();
            crash2SoundInstance = crash2Sound.CreateInstance();

            sprite = new AnimationPlayer();
            getAnimations();
            sprite.PlayAnimation(stareAnimation);

        }
        /// <summary>
        /// HP 16 matches status 4, since 16 / 4 = 4. Re-running getAnimations picks up any change
        /// made to isGreat since loading.
        /// </summary>
        public void Init()
        {
            isActive = false;
            hasSpawned = false;
            status = 4;
            HP = 16;
            getAnimations();
            isOnGround = false;
        }

        public void getAnimations()
        {
            if (isGreat)
            {
                stareAnimation = greatStareAnimation;
                breakAnimation = greatBreakAnimation;
                explAnimation = greatExplAnimation;
            }
            else
            {
                stareAnimation = miniStareAnimation;
                breakAnimation = miniBreakAnimation;
                explAnimation = miniExplAnimation;
            }

            // checkStatusPlay sets this animation's frame directly from status, so mustAnimate is
            // turned off.
            breakAnimation.mustAnimate = false;
        }

        public void Spawn(AudioManager audio)
        {
            isActive = true;
            hasSpawned = true;
            isOnGround = false;
            indexSegment = -1;
            // Only the great sphere plays a sound when it spawns.
            if (isGreat) audio.PlaySound(spawnSound);
        }

        public void CheckCollisions(Bullet b)
        {
        }
        /// <summary>
        /// Damage builds up across calls. HP is cast to int before the division, so HP 11 gives
        /// status 2 and HP 3.5 gives 3 / 4 = 0. The sphere therefore breaks once HP drops below 4,
        /// not at 0. On breaking, it goes inactive, an explosion is added to cine at position, and
        /// a crash sound plays that depends on the size.
        /// </summary>
        public void Update(Cinemation cine, AudioManager audio, float damage)
        {
            HP -= damage;

            status = (int)HP / 4;

            if (status <= 0)
            {
                isActive = false;
                isOnGround = false;
                cine.Add(explAnimation, position, Vector2.Zero, sprite, 1, 1f, Color.White, 0f);
                if (isGreat) audio.PlaySound(crash2SoundInstance);
                else audio.PlaySound(crash1SoundInstance);
            }
     
        }
        /// <summary>
        /// Re-selects the animation from status on every frame before drawing at position with a
        /// white tint.
        /// </summary>
        public void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            Color color = Color.White;
            checkStatusPlay();
            sprite.Draw(gameTime, sb, position, 0.0f, SpriteEffects.None, color, isGameAnimatingSprites);
        }
        /// <summary>
        /// Status 4 loops the stare animation. Statuses 3, 2 and 1 show break frames 0, 1 and 2.
        /// Any other status keeps the break animation on whatever frame it already had.
        /// </summary>
        public void checkStatusPlay()
        {
            if (status == 4)
            {
                sprite.PlayAnimation(stareAnimation);
            }
            else
            {
                sprite.Animation = breakAnimation;
                if (status == 3)
                    sprite.FrameIndex = 0;
                else if (status == 2)
                    sprite.FrameIndex = 1;
                else if (status == 1)
                    sprite.FrameIndex = 2;
            }
        }


    }
}
