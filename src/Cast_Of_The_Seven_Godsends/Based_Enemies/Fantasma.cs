using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /*! 
     *  @brief Identifica il nemico 'bosco'.
     *  Esso si crea nel bosco passata una certa distanza dal protagonista. Non attacca, semplicemente si avvicina ed effettua degli "urli" di spavento.
     */
    
    class Fantasma : Enemy {

        #region Private properties
        private float accelerY;
        private Animation walkAnimation;
        private Animation deathAnimation;
        private AnimationPlayer sprite;
        float oldY;
        int maxMovesX, maxMovesY;
        SpriteEffects flip;
        bool isAttacking;
        bool isShooting;
        private static Random n = new Random();
        public Weapon impShot;
        float vFrz, sFrz;
        SoundEffect screamSound; SoundEffectInstance screamSoundInstance;
        int directionY = 1;
        float rotation = 0f;
        float scale = 1.2f;
        float startY = 0f;
        float accelY = 0f;
        float dirFloatY = -1f;
        Color normal=Color.White;
        byte alpha = 0;

        #endregion

        #region Public properties
        /// <summary>
        /// Restituisce o imposta la posizione del nemico sulla mappa
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Box intorno al nemico per il rilevamento delle collisioni con arma, balografa, etc..
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                // The top-left corner is 40 px above and to the left of position, so the 90x110
                // box reaches 50 px to the right and 70 px below it.
                return new Rectangle((int)position.X - 40, (int)position.Y - 40, 90, 110);
            }
        }

        #endregion

        #region Inherited methods
        /// <summary>
        /// Istanzia la classe Fantasma
        /// </summary>
        public Fantasma()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;
        }

        /// <summary>
        /// Nessun effetto sonoro da spegnere
        /// </summary>
        public override void ShutSounds()
        {}

        /// <summary>
        /// Carica i materiali necessari ad un Nemico Fantasma
        /// </summary>
        /// <param name="cm">Il Gestore dei contenuti</param>
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager cm)
        {
            // Marks the enemy as loaded; the constructor leaves it false.
            isInCycle = true;

            LoadAnimations(cm);

            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fantasma/Fantasma"), 0.4f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Fantasma/Fantasma_Death"), 0.08f,true);
            screamSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/Ghost");
            // One instance is reused for every scream of this ghost.
            screamSoundInstance = screamSound.CreateInstance();

        }

        public override void Unloadcontent(Game game)
        {
        }

        /// <summary>
        /// Resets every status flag and re-rolls position, speed and vertical direction, so the
        /// same instance can be spawned again near pos.
        /// </summary>
        public void StartUp(GameTime gt, Vector2 pos)
        {
            StartUp();
            
            isGettinHit = false;
            isEnemyActive = true;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            mustReleaseBonus = false;

            // Spawns within 2200 px of pos horizontally (upper bound exclusive). Vertically it is
            // either 500 to 1000 px above pos or 500 to 1000 px below, with equal odds.
            position.X = n.Next((int)pos.X - 2200, (int)pos.X + 2200);
            facing = -1;
            direction = -1;
            if (n.Next(2) == 1)
                position.Y = n.Next((int)pos.Y - 1000, (int)pos.Y - 500);
            else
                position.Y = n.Next((int)pos.Y + 500, (int)pos.Y + 1000); 

            hitPoints = 1;
            if (n.Next(2) == 1)
                directionY = -1;
            speed = n.Next(80, 350);
            zorder = 1;
            rotation = 0f;
            scale = 1.2f;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

        }

        /// <summary>
        /// In funzione dei negativi decrementati dall'arma Famiglio, applica il danno al nemico nel caso ci sia stata effettiva sovrapposizione.
        /// </summary>
        /// <param name="CollisionCheckBox">Rettangolo del Famiglio</param>
        /// <param name="damage">Punti vita da sottrarre al nemico</param>
        /// <param name="hitAnimation">Animazione da generare in caso di hit</param>
        /// <param name="fsprite">Sprite del Famiglio</param>
        /// <param name="hitSoundI">Suono di effetto Hit</param>
        /// <param name="audio">Auido manager con il gestore degli effetti</param>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite,
            Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // A dying ghost ignores further Famiglio hits.
            if (isDying)
                return;

            if (CollisionCheckBox.Intersects(this.CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0f);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1,true);

                audio.PlaySound(hitSoundI);

                // Same guard: the death animation is added only on the first lethal hit.
                if (hitPoints <= 0 && isActive)
                {
                    isActive = false;
                    cine.Add(deathAnimation, position, sprite, facing, 1.0f, deathColor, 0f);
                }
            }
        }

        /// <summary>
        /// In funzione dei negativi decrementati dall'arma dell'eroe, applica il danno al nemico nel caso ci sia stata effettiva sovrapposizione.
        /// </summary>
        /// <param name="lb">Lista Armi</param>
        /// <param name="grounds">Lista terreni</param>
        /// <param name="kandar">Eroe Kandar</param>
        /// <param name="cine">Clase per animazioni</param>
        /// <param name="txtToDraw">Classe per testo da stampare</param>
        /// <param name="audio">Auido manager con il gestore degli effetti</param>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            foreach (Weapon b in lb)
            {
                if (checkForHit(b))
                {
                    // A freezing shot always removes 1 point whatever its damage. With hitPoints
                    // set to 1 in StartUp, any hit of at least 1 kills.
                    hitPoints -= b.mustFreeze ? 1f : b.damage;

                    if (b.damage > 0)
                    {
                        // The shown number is the damage truncated, then multiplied by 10. For
                        // example, 2.7 becomes 2, shown as "-20".
                        sHit.Clear(); sHit.Append("-" + ((int)b.damage * 10)); txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + (b.directionX * 100), b.Position.Y - 20), 5f, Color.Red, true, b.facing,true);
                    }

                    if (!b.isEnemyPassable)
                    {
                        b.isActive = false;
                    }

                    cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1.2f, Color.White, 0f);

                    if (b.isEnemyPassable)
                    {
                        if (b.hitPassableSoundInstance != null)
                            audio.PlaySound(b.hitPassableSoundInstance);
                    }
                    else
                        b.PlayHitSound(audio);

                    deathColor = Color.White;
                    // A cyan tint when armourWear is 3; Draw also uses this colour while the ghost
                    // is hit or frozen.
                    if (kandar.armourWear == 3)
                        deathColor = Color.Cyan;

                    // The isActive check makes the score, death animation and bonus happen only
                    // once, even if several shots land in the same frame.
                    if (this.hitPoints <= 0 && isActive)
                    {
                        // 10 points, or 20 if the hero has the quadrifoglio.
                        kandar.scorePoints += 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        isActive = false;
                        cine.Add(deathAnimation, position, sprite, facing, 1.2f, deathColor, 0f);
                        mustReleaseBonus = true;
                        bonusFactor = 25;
                    }

                }
            }
        }

        /// <summary>
        /// Aggiorna le variabili interne
        /// </summary>
        /// <param name="gameTime">Elemento 'time' per durata del frame</param>
        /// <param name="lb">Lista Armi</param>
        /// <param name="groundsWalls">Lista muri per il supporto alla gestione delle collisioni e SideCollision</param>
        /// <param name="kandar">L'Eroe per la gestione delle collisioni e separare Enemy da Boss</param>
        /// <param name="audio">Gestore degli effetti audio</param>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar,
            Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Speed is drawn again every frame in the range 80 to 249, so the value chosen in
            // StartUp only lasts until the first Update.
            speed = n.Next(80, 250);
            if (this.isBlackHoled)
            {
                this.isGettinHit = false;
                // Moves along the straight line through the ghost and the black hole, with slope m
                // and intercept q. X steps 10 px toward the hole and Y is recomputed on that line.
                float m = (kandar.blackHolePos.Y - this.Position.Y) / (kandar.blackHolePos.X - this.Position.X);
                float q = ((0 - this.Position.X) * m) + this.Position.Y;
                int z = -1; if (kandar.blackHolePos.X > this.Position.X) z = 1;

                this.position.X += 10*z;
                this.position.Y = (m * this.Position.X) + q;
                // Once the ghost has reached or passed the hole on X, it snaps onto the hole so it
                // cannot overshoot.
                if ((kandar.blackHolePos.X - this.position.X) * z <= 0) this.position = kandar.blackHolePos;

                // Removed when within 80 px vertically and 50 px horizontally of the hole.
                if (Math.Abs(kandar.blackHolePos.Y - this.Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - this.Position.X) < 50)
                    this.isActive = false;
            }
            else if (this.isWinded)
            {
                // Wind pushes 20 px per frame in the facing direction and 10 px upward. The ghost
                // is removed once 1500 px from the hero horizontally.
                position.X += (20 * facing);
                position.Y -= 10;

                if (Math.Abs(kandar.Position.X - position.X) > 1500)
                    isActive = false;
            }
            else
            {
                // Dropped when the hero is more than 2000 px to its right, or when it is more than
                // 600 px below the hero (Y grows downward).
                if (kandar.Position.X - this.position.X > 2000 || this.position.Y - kandar.Position.Y > 600)
                    isActive = false;

                // Screams when the top-left corners of the two boxes are within 100 px
                // horizontally and 50 px vertically.
                if (Math.Abs(kandar.HitBox.X - this.CollisionBox.X) < 100 && Math.Abs(kandar.HitBox.Y - this.CollisionBox.Y) < 50)
                    audio.PlaySound(screamSoundInstance);

                // Touching the hero hurts him unless the ghost is frozen.
                if (CollisionBox.Intersects(kandar.HitBox) && !this.isFreezed)
                    kandar.isGettingHit = true;

                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                // Absolute limit: anything below Y 1000 is removed regardless of the hero.
                if (position.Y > 1000)
                    isActive = false;

                if (!isFreezed)
                {
                    sprite.PlayAnimation(walkAnimation);
                }

                // This test and the next leave a gap around the hero, so the ghost stops moving
                // horizontally while it overlaps him.
                if (kandar.LeftFoot.X + kandar.HitBox.Width - 10 < this.CollisionBox.X)
                {
                    this.position.X -= this.speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    direction = -1;
                    facing = -1;
                }

                if (kandar.LeftFoot.X - 30 > this.CollisionBox.X + this.CollisionBox.Width)
                {
                    position.X += this.speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    direction = 1;
                    facing = 1;
                }

                // Descends only while above the hero's head, more than 100 px away horizontally
                // and no lower than Y 85. It rises only when more than 80 px below the head.
                if (position.Y < kandar.LeftHead.Y && Math.Abs(position.X - kandar.LeftHead.X) > 100 && position.Y <= 85)
                {
                    position.Y += speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else if (position.Y > kandar.LeftHead.Y + 80 && Math.Abs(position.X - kandar.LeftHead.X) > 100)
                {
                    position.Y -= speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                // Floating bob: accelY grows by half the frame time plus 0.15 each frame, so at 60
                // fps (about 0.158 per frame) it passes 3 after roughly 19 frames. It then
                // restarts from startY and the bob direction flips, giving a vertical offset of at
                // most 1.5 px per frame.
                accelY += (((float)gameTime.ElapsedGameTime.TotalSeconds) / 2.0f) + 0.15f;
                if (accelY > 3) { accelY = startY; dirFloatY *= -1; }
                position.Y += (-dirFloatY * accelY) / 2;

            }
            
        }

        /// <summary>
        /// Verifica che ci sia un colpo dell'arma e che non sia solo beccata durante la mobility (per armi multihit tipo Flamethrower)
        /// </summary>
        /// <param name="b">L'arma in oggetto</param>
        /// <returns>Vero se colpito effettivamente</returns>
        public bool checkForHit(Weapon b)
        {
            if (b.isActiveAndReady() && b.HitBox.Intersects(this.CollisionBox))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Identifica se un proiettile colpisce il protagonista.
        /// </summary>
        /// <param name="player">Il protagonista</param>
        /// <param name="shot">Il proiettile</param>
        /// <returns>Vero se il protagonista è colpito</returns>
        public bool spitterHits(Player player, Weapon shot)
        {
            // True when the shot lies between 50 px below the hero's top and his bottom, and
            // within 50 px of him horizontally.
            if (shot.Position.Y > player.Position.Y + 50 && shot.Position.Y < player.Position.Y + player.Height
                && Math.Abs(player.Position.X - shot.Position.X) <= 50)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Il movimento del Fantasma è gestito in Update.
        /// </summary>
        /// <param name="gameTime">Elemento 'time' per durata del frame.</param>
        public override void Walk(GameTime gameTime)
        {
        }

        /// <summary>
        /// Il Fantasma non ha attacco in corpo a corpo.
        /// </summary>
        public override void Attack()
        {
        }

        /// <summary>
        /// Identifica se l'animazione attuale va interrotta in quanto sia stata visualizzata tutta
        /// </summary>
        /// <param name="chosenAnimation">L'animazione scelta per l'aggiornamento</param>
        /// <returns>Vero se deve essere stoppata</returns>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            // True once the frame index reaches the last four frames. For example, with 10 frames
            // it is true from index 6.
            if (!(sprite.FrameIndex < chosenAnimation.FrameCount - 4))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disegna il nemico Fantasma con il suo attuale sprite grafico.
        /// </summary>
        /// <param name="sb">SpriteBatch di XNA</param>
        /// <param name="gameTime">Elemento 'time' per durata del frame</param>
        /// <param name="cameraPosition">Posizione attuale - scroll - della camera</param>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition,bool isGameAnimatingSprites)
        {
            Draw(sb, gameTime, cameraPosition, isGameAnimatingSprites);
            Draw(sb, gameTime, cameraPosition, isGameAnimatingSprites);
        }

        public override bool hasAdditiveWeapons()
        { return true; }

        /// <summary>
        /// Disegna il nemico Fantasma
        /// </summary>
        /// <param name="sb">SpriteBatch di XNA</param>
        /// <param name="gameTime">Elemento 'time' per durata del frame</param>
        /// <param name="cameraPosition">Posizione attuale - scroll - della camera</param>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null)
                return;

            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            Color ncolor = normal;
            if (isGettinHit || isFreezed) ncolor=deathColor;

            if (isFreezed)
            {
                // A frozen ghost holds its frame and is drawn unrotated at scale 1.2.
                sprite.Animation.mustAnimate = false;
                this.sprite.Draw(gameTime, sb, position, 0f, 1.2f, flip, ncolor, isGameAnimatingSprites);
            }
            else
            {
                // Animation is switched back on every frame because the frozen branch turns it off
                // on the same animation.
                sprite.Animation.mustAnimate = true;

                if (isBlackHoled)
                {
                    // Shrinks by 0.005 per frame, so from 1.2 it takes about 240 frames to vanish.
                    // Rotation grows by one radian per frame.
                    if (scale > 0)
                        scale -= 0.005f;
                    rotation += 1;
                    this.sprite.Draw(gameTime, sb, position, rotation, scale, flip, ncolor, isGameAnimatingSprites);
                }
                else
                {
                    if (isWinded)
                        rotation += 1;

                    this.sprite.Draw(gameTime, sb, position, rotation, 1.2f, flip, ncolor, isGameAnimatingSprites);
                }
            }
        }
        #endregion
    }
}
