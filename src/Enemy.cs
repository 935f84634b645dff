/*
 * Abstract base for the game's enemies: it holds state every enemy shares (position and motion,
 * hit points, status flags, and timers for bleeding, poison, burning, freezing and wind) and
 * declares the per-frame update, collision, drawing and unload methods each concrete enemy must
 * supply. StartUp puts an enemy back into a fresh, active state by zeroing its effect timers and
 * clearing its status flags. Subclasses can override hitForce and hasHitForce; by default an enemy
 * reports no force.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


namespace Cast_Of_The_Seven_Godsends
{
    abstract class Enemy
    {
        public const float MaxFreezeTime = 4f;
        public const float MaxPoisonTime = 4f;

        /// <summary>
        /// These four builders hold the text of hit, critical, fatal and effect messages. The
        /// number given is only an initial capacity, so longer text still fits because the builder
        /// grows.
        /// </summary>
        public StringBuilder sHit = new StringBuilder(5);
        public StringBuilder sCritical = new StringBuilder(30);
        public StringBuilder sFatal = new StringBuilder(30);
        /// <summary>
        /// Unlike the other three, this one starts with text already in it rather than empty.
        /// </summary>
        public StringBuilder strEffect = new StringBuilder("POISONED!");

        public Vector2 position;
        public Vector2 Velocity;
        public Vector2 velocity;
        public float speed;
        /// <summary>
        /// Counts up against MaxBlinkFreezeTime, which defaults to 0.15 seconds and, unlike the
        /// constants above, can be changed per instance.
        /// </summary>
        public float blinkFreezeTimer = 0f;
        public float MaxBlinkFreezeTime = 0.15f;
        public float hitPoints;
        public float freezeTime;
        public int facing;
        public int direction;
        public int zorder;
        public bool isBoss;
        public bool isMidBoss;
        public bool isBossBeaten;
        public bool isImp;
        public bool isDrake;
        public bool isInCycle;
        public bool isSpawning;
        public bool mustReleaseBonus = false;
        public bool isEnemyActive = true;
        public bool isOnGround;
        public bool isActive;
        public bool isWalking;
        public bool isHitting;
        public bool isBlocking;
        public bool isFalling;
        public bool isGettinHit;
        public bool isFreezed;
        public bool isFlamed;
        public bool isPoisoned;
        public bool isBurning;
        public bool isWinded;
        public bool isBlackHoled;
        public bool isBleeding;
        public bool isDying;
        public bool isDead;
        public bool isCausingShakeCamera;
        public bool isWaitingForKandar;

        public Color deathColor = Color.White;
        public Color burnColor = Color.Orange;

        public bool isOstacolo = false;

        // Timer for Hits Effects
        public float maxTimeToBleed = 3f;
        /// <summary>
        /// These limits are mutable. StartUp sets bleeding to 5 and poison to 6, so the 3-second
        /// initial values for those two last only until the first StartUp call. Burning is set back
        /// to its same value of 3.
        /// </summary>
        public float maxTimeToPoison = 3f;
        public float maxTimeToBurning = 3f;
        /// <summary>
        /// The short 0.15 and 0.05 limits pair with the timeToSingle counters below, which StartUp
        /// zeros.
        /// </summary>
        public float maxTimeToSingleBloodGosh = 0.15f;
        public float maxTimeToSinglePoisonCloud = 0.15f;
        public float maxTimeToSingleBurn = 0.15f;
        public float maxTimeToSingleFreeze = 0.05f;
        public float maxTimeToBeWinded = 2f;

        public float timeToBleed;
        public float timeToPoison;
        public float timeToBurning;
        public float timeToSingleBloodGosh;
        public float timeToSinglePoisonCloud;
        public float timeToSingleBurn;
        public float timeToSingleFreeze;
        public float timeToBeWinded;
        /// <summary>
        /// Set back to 0 by StartUp.
        /// </summary>
        public int bonusFactor = 0;

        public bool canBeChased = true;

        /// <summary>
        /// Read-only and abstract, so each enemy computes its own box, for example from its
        /// position and current frame.
        /// </summary>
        public abstract Rectangle CollisionBox { get;}
        
        public abstract void Walk(GameTime gameTime);

        public abstract void Attack();

        #region PublicMethods

        /// <summary>
        /// The ground arrays and player are passed by ref, so an override can replace the caller's
        /// arrays or Player reference, not just change their contents.
        /// </summary>
        public abstract void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio);

        public abstract void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio);

        public abstract void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSound, AudioManager audio);

        public abstract void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites);

        public abstract void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites);

        public void LoadAnimations(ContentManager cm)
        {
        }

        /// <summary>
        /// The reset order does not matter because no statement reads a field another one writes.
        /// StartUp leaves hitPoints, position, velocity, facing and the boss flags as they are, so
        /// a subclass must set those itself. StartUp also clears isImp and isDrake, so a subclass
        /// that depends on either flag must set it again after calling StartUp.
        /// </summary>
        public void StartUp()
        {
            bonusFactor = 0;
            timeToBleed = 0f;
            maxTimeToBleed = 5f;
            timeToPoison = 0f;
            maxTimeToPoison = 6f;
            timeToBurning = 0f;
            maxTimeToBurning = 3f;
            timeToSingleBloodGosh = 0f;
            timeToSinglePoisonCloud = 0f;
            timeToSingleBurn = 0f;
            timeToSingleFreeze = 0f;
            timeToBeWinded = 0f;
            isEnemyActive = true;

            isActive = true;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isPoisoned = false;
            isBurning = false;
            isWinded = false;
            isBlackHoled = false;
            isBleeding = false;
            isDying = false;
            isDead = false;
            isImp = false;
            isDrake = false;
 
            canBeChased = true;

        }

        public abstract void Unloadcontent(Game game);

        public abstract bool hasAdditiveWeapons();
        public abstract void ShutSounds();
        /// <summary>
        /// The default means no force. An override of hasHitForce should be kept consistent with
        /// its override of hitForce.
        /// </summary>
        public virtual bool hasHitForce() { return false; }
        public virtual float hitForce() { return 0f; }

        #endregion
        
    }
}
