using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A lantern standing in the level: a checkpoint. Kandar reaching it lights it (isOn), which saves its
    /// levelPosition as the level position he restarts from. Until then it can be shot to pieces for a bonus
    /// (LevelBonusManager drops it), unless it is gold: the last lantern of a sub-level, or one already broken
    /// and set up again on a restart, can only be lit.
    /// </summary>
    class Lanterna
    {
        public const float MaxHP = 6f;

        public Vector2 position;
        public float levelPosition;
        public bool isActive, isOn, isBroken, isGold;
        public float HP;

        public AnimationPlayer sprite;
        Animation offAnimation, onAnimation, breakAnimation;
        SoundEffect lightSound, crashSound;

        public Rectangle boundBox
        {
            get { return new Rectangle((int)position.X + 32, (int)position.Y + 16, 64, 112); }
        }

        public void LoadContent(ContentManager cm)
        {
            offAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Lanterna"), 0.1f, true);
            onAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/LanternaAccesa"), 0.1f, true);
            breakAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Piccola_Esplosione"), 0.05f, false);
            lightSound = cm.Load<SoundEffect>("Sounds/Bonus/GeneralBonus");
            crashSound = cm.Load<SoundEffect>("Sounds/Bonus/Sfera_piccola_crash");
            sprite = new AnimationPlayer();
            sprite.PlayAnimation(offAnimation);
        }

        /// <summary>Sets the lantern up unlit and whole; a lantern that cannot be broken is gold.</summary>
        public void Init(bool canBeBroken)
        {
            isActive = true;
            isOn = false;
            isBroken = false;
            isGold = !canBeBroken;
            HP = MaxHP;
            sprite.PlayAnimation(offAnimation);
        }

        /// <summary>
        /// damage 0: lights the lantern when Kandar reaches it and saves its level position;
        /// damage > 0: a shot of Kandar hit it.
        /// </summary>
        public void Update(Player kandar, ref float levelPos, Cinemation cine, AudioManager audio, float damage)
        {
            if (damage > 0)
            {
                if (isGold) return;
                HP -= damage;
                if (HP <= 0)
                {
                    isBroken = true;
                    cine.Add(breakAnimation, position, Vector2.Zero, sprite, 1, 1f, Color.White, 0f);
                    audio.PlaySound(crashSound);
                }
                return;
            }

            if (kandar.IsAlive && kandar.HitBox.Intersects(boundBox))
            {
                isOn = true;
                if (levelPosition > levelPos)
                    levelPos = levelPosition;
                sprite.PlayAnimation(onAnimation);
                audio.PlaySound(lightSound);
            }
        }

        public void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            sprite.PlayAnimation(isOn ? onAnimation : offAnimation);
            sprite.Draw(gameTime, sb, position, 0f, SpriteEffects.None, isGold ? Color.Gold : Color.White, isGameAnimatingSprites);
        }
    }
}
