/*
 * Places and draws a status bar that follows the camera, along with an icon for each item the
 * Player holds. LoadContent loads every texture and animation from a ContentManager and must run
 * before the other methods, because they all read the fields it sets. Each frame, Update
 * recomputes every icon position from the camera position and picks the bar animation and the
 * armaTexture icon; DrawShadow and Draw then render to a SpriteBatch at those positions.
 * DrawShadow draws a dark icon for each item that is absent, and Draw draws the bar, a charge
 * glow, gem pips and a lit icon for each item held. Draw also writes blink counters back into the
 * Player it receives, so it changes game state as well as drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// One AnimationPlayer, spriteStatus, is shared by the bar and both glow layers; Draw points it
    /// at each animation in turn just before drawing it.
    /// </summary>
    class StatusBar
    {
          
        /// <summary>
        /// Holds the bar animation currently in use. Update switches it between normalBarAnimation
        /// and superBarAnimation, and reads its texture height to place the bar vertically.
        /// </summary>
        private Animation barAnimation;
        private Animation normalBarAnimation;
        private Animation superBarAnimation;
        public Animation hpVitaAnimation;
        public Animation offHpVitaAnimation;

        /// <summary>
        /// Never owns a texture of its own: it always refers to one of the five icon textures
        /// below. It starts as brandistoccoTexture and Update repoints it.
        /// </summary>
        private Texture2D armaTexture;
        
        private Texture2D brandistoccoTexture;
        private Texture2D lamarotanteTexture;
        private Texture2D spadaTexture;
        private Texture2D sfera1Texture;
        private Texture2D sfera2Texture;

        private Texture2D txtBronzeShield;
        private Texture2D txtSilverShield;
        private Texture2D txtGoldShield;

        private Texture2D txtRedRing;
        private Texture2D txtGreenRing;
        private Texture2D txtCyanRing;
        
        private Texture2D txtTalismano;
        private Texture2D txtTalismanoGlow;
        private Texture2D txtCintura;
        private Texture2D txtQuadriFoglio;
        private Texture2D txtGiroscopio;
        private Texture2D txtCornucopia;

        /// <summary>
        /// Only one dark shield texture exists, and DrawShadow uses it as the single placeholder
        /// when none of the three shields is held.
        /// </summary>
        private Texture2D txtBronzeShieldDark;
        
        private Texture2D txtRedRingDark;
        private Texture2D txtGreenRingDark;
        private Texture2D txtCyanRingDark;
        
        private Texture2D txtCinturaDark;
        private Texture2D txtQuadriFoglioDark;
        private Texture2D txtGiroscopioDark;
        private Texture2D txtCornucopiaDark;

        private Animation glowQuadrante;
        private Animation glowQuadranteSfera;
        private Texture2D txtGemmaChargeOff;
        private Texture2D txtGemmaChargeOn;
        /// <summary>
        /// Only X is ever changed, in Draw, so that the pip row keeps a fixed overall width.
        /// </summary>
        private Vector2 scalaGemma = new Vector2(1,1);

        /// <summary>
        /// Adds up seconds while the charge glow is showing and wraps to zero once it passes
        /// maxTimeBeforeDrawGlowQuad. The sphere layer is drawn only while the counter is above
        /// 0.15, which is the last 0.05 s of each 0.2 s cycle.
        /// </summary>
        private float timeBeforeDrawGlowQuad = 0;
        private float maxTimeBeforeDrawGlowQuad = 0.2f;

        private AnimationPlayer spriteStatus;

        public Vector2 Position;
        public Vector2 PosWeapon;

        public Vector2 PosCornucopia;

        public Vector2 PosGoldShield;
        public Vector2 PosBronzeShield;
        public Vector2 posGemma;
        public Vector2 PosSilverShield;
        public Vector2 PosTalismano;

        public Vector2 PosRedAnello;
        public Vector2 PosGreenAnello;
        public Vector2 PosCyanAnello;

        public Vector2 PosCintura;
        public Vector2 PosGiroScopio;
        public Vector2 PosQuadrifoglio;

        /// <summary>
        /// source is the 64x64 region used for every icon draw. sourceGemma is the 6-pixel-wide
        /// strip used for each pip, and that 6 matches the 6 * scalaGemma.X step in Draw.
        /// </summary>
        private Rectangle source = new Rectangle(0, 0, 64, 64);
        private Rectangle sourceGemma = new Rectangle(0, 0, 6, 32);
        
        /// <summary>
        /// weapColor (alpha 200) dims the weapon icon and the unlit talismano; bonusColor is fully
        /// opaque and is used for the lit item icons.
        /// </summary>
        private Color weapColor = new Color(255, 255, 255, 200);
        private Color bonusColor = new Color(255, 255, 255, 255);
        private Color shadowColor = new Color(50, 50, 50, 150);

        public void LoadContent(ContentManager cm)
        {
            barAnimation = new Animation(cm.Load<Texture2D>("Graphics/Cruscotto/Gui1"), 0.05f, true);
            // Keeps a second reference to the first bar animation, so Update can switch back to it
            // after superBarAnimation has been chosen.
            normalBarAnimation = barAnimation;
            superBarAnimation = new Animation(cm.Load<Texture2D>("Graphics/Cruscotto/Gui2"), 0.05f, true);
            hpVitaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Cruscotto/Focolaio_Vita"), 0.09f, true);
            offHpVitaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Cruscotto/FocolareVitaSpento"), 0.09f, true);

            glowQuadrante = new Animation(cm.Load<Texture2D>("Graphics/Cruscotto/GuiHalo"), 0.05f, true);
            glowQuadranteSfera = new Animation(cm.Load<Texture2D>("Graphics/Cruscotto/GuiHaloSphere"), 0.05f, true);
            txtGemmaChargeOff = cm.Load<Texture2D>("Graphics/Cruscotto/GemmaOff");
            txtGemmaChargeOn = cm.Load<Texture2D>("Graphics/Cruscotto/GemmaOn");

            brandistoccoTexture = cm.Load<Texture2D>("Graphics/Bonus/Icona_Arma_Brandistocco");
            lamarotanteTexture = cm.Load<Texture2D>("Graphics/Bonus/Icona_Arma_LamaRotante");
            spadaTexture = cm.Load<Texture2D>("Graphics/Bonus/Icona_Arma_Spada");
            sfera1Texture = cm.Load<Texture2D>("Graphics/Bonus/Sfera_Armature");
            sfera2Texture = cm.Load<Texture2D>("Graphics/Bonus/Sfera_Armature2");
            
            txtBronzeShield = cm.Load<Texture2D>("Graphics/Bonus/ScudoBronzoIcona");
            txtSilverShield = cm.Load<Texture2D>("Graphics/Bonus/ScudoArgentoIcona");
            txtGoldShield = cm.Load<Texture2D>("Graphics/Bonus/ScudoOroIcona");

            txtCintura = cm.Load<Texture2D>("Graphics/Bonus/CinturaIcona");
            txtQuadriFoglio = cm.Load<Texture2D>("Graphics/Bonus/QuadrifoglioIcona");
            txtGiroscopio = cm.Load<Texture2D>("Graphics/Bonus/powerExtenderIcon");
            txtCornucopia = cm.Load<Texture2D>("Graphics/Bonus/Cornucopia");
            txtTalismano = cm.Load<Texture2D>("Graphics/Bonus/TalsmanoMagieIcona");
            txtTalismanoGlow = cm.Load<Texture2D>("Graphics/Bonus/TalsmanoMagieIconaGlow");

            txtRedRing = cm.Load<Texture2D>("Graphics/Bonus/MaglioIcon");
            txtGreenRing = cm.Load<Texture2D>("Graphics/Bonus/ElmoIcona");
            txtCyanRing = cm.Load<Texture2D>("Graphics/Bonus/StivaliIcona");

            txtBronzeShieldDark = cm.Load<Texture2D>("Graphics/Bonus/ScudoDark");

            txtCinturaDark = cm.Load<Texture2D>("Graphics/Bonus/CinturaIconaDark");
            txtQuadriFoglioDark = cm.Load<Texture2D>("Graphics/Bonus/QuadrifoglioIconaDark");
            txtGiroscopioDark = cm.Load<Texture2D>("Graphics/Bonus/powerExtenderIconDark");
            txtCornucopiaDark = cm.Load<Texture2D>("Graphics/Bonus/CornucopiaDark");

            txtRedRingDark = cm.Load<Texture2D>("Graphics/Bonus/MaglioIconDark");
            txtGreenRingDark = cm.Load<Texture2D>("Graphics/Bonus/ElmoIconaDark");
            txtCyanRingDark = cm.Load<Texture2D>("Graphics/Bonus/StivaliIconaDark");
            
            // Gives Draw a weapon icon to use even before the first Update has chosen one.
            armaTexture = brandistoccoTexture;
            
            spriteStatus = new AnimationPlayer();
            Position = new Vector2(0, 0);
            PosWeapon = new Vector2(0, 0);
            // Starts the shared player on the bar animation, so it has an animation before the
            // first Draw.
            spriteStatus.PlayAnimation(barAnimation);
        }
        
        /// <summary>
        /// Disposes and clears only the weapon and sfera icon textures, together with the
        /// armaTexture reference. Every other texture loaded above is left as it is.
        /// </summary>
        public void UnloadContent()
        {
            brandistoccoTexture.Dispose();
            lamarotanteTexture.Dispose();
            spadaTexture.Dispose();
            sfera1Texture.Dispose();
            sfera2Texture.Dispose();
            armaTexture.Dispose();

            brandistoccoTexture = null;
            lamarotanteTexture = null;
            spadaTexture = null;
            sfera1Texture = null;
            sfera2Texture = null;
            armaTexture = null;
        }

        /// <summary>
        /// marble values 1 and 2 take priority over Arma when the icon is chosen, and super selects
        /// the bar animation. Position.Y depends on the bar texture's height.
        /// </summary>
        public void Update(GameTime gameTime, int Arma, int marble, Vector2 cameraPosition, bool super, Viewport viewport)
        {
            // Example: with the camera at (0,0), X is 1280 / 2.8 ≈ 457.14 and Y is 710 minus the
            // bar texture height. The height comes from the barAnimation chosen in the previous
            // Update, because the switch happens at the end of this method.
            Position.X = cameraPosition.X + 1280 / 2.8f;
            Position.Y = cameraPosition.Y + 720f - barAnimation.Texture.Height - 10;

            PosWeapon.X = Position.X + 172f;
            PosWeapon.Y = Position.Y + 10;

            // Lifts the weapon icon by 2 pixels while either sfera is shown.
            if (marble > 0) PosWeapon.Y = Position.Y + 8;


            // Rebuilt from Position every frame. Draw moves its X while laying out pips and
            // restores it afterwards.
            posGemma = Position; posGemma.X += 25f; posGemma.Y += 25f;

            // Every icon but the quadrifoglio is chained from PosWeapon, so moving the bar moves
            // them all together. Example with Position.X 457.14: weapon 629.14, talismano 459.14,
            // cornucopia 389.14, shields 819.14, red 864.14, green 914.14, cyan 964.14, cintura
            // 1064.14, giroscopio 1134.14.
            PosTalismano.X = PosWeapon.X - 170;
            PosTalismano.Y = PosWeapon.Y - 5;

            PosCornucopia.X = PosTalismano.X - 70;
            PosCornucopia.Y = PosTalismano.Y;

            PosBronzeShield.X = PosWeapon.X + 190;
            PosBronzeShield.Y = PosWeapon.Y;

            // The silver and gold shields share the bronze slot, so a held shield always appears
            // in the same place as the dark placeholder.
            PosSilverShield.X = PosBronzeShield.X;
            PosSilverShield.Y = PosBronzeShield.Y;

            PosGoldShield.X = PosBronzeShield.X;
            PosGoldShield.Y = PosBronzeShield.Y;

            // Each ring is offset vertically from the one before it (-5, then -10, then +4), so
            // the Y values depend on this order of assignment.
            PosRedAnello.X = PosBronzeShield.X + 45;
            PosRedAnello.Y = PosBronzeShield.Y - 5;

            PosGreenAnello.X = PosRedAnello.X + 50;
            PosGreenAnello.Y = PosRedAnello.Y - 10;

            PosCyanAnello.X = PosGreenAnello.X + 50;
            PosCyanAnello.Y = PosGreenAnello.Y + 4;
            
            PosCintura.X = PosCyanAnello.X + 100;
            PosCintura.Y = PosCyanAnello.Y -5;
           
            PosGiroScopio.X = PosCintura.X + 70;
            PosGiroScopio.Y = PosCintura.Y;

            // Anchored directly to the camera at offset (440, 12) rather than to the bar, so it
            // does not follow the bar's height.
            PosQuadrifoglio.X = cameraPosition.X + 440f;
            PosQuadrifoglio.Y = cameraPosition.Y + 12;

            // This clears mustAnimate on the animation chosen in the previous frame, before
            // barAnimation is reassigned below.
            barAnimation.mustAnimate = false;

            // If marble is neither 1 nor 2 and Arma matches none of the three Armi values,
            // armaTexture keeps the icon it already had.
            if (marble == 1) armaTexture = sfera1Texture;
            else if (marble == 2) armaTexture = sfera2Texture;
            else if (Arma == (int)Armi.BRANDISTOCCO) armaTexture = brandistoccoTexture;
            else if (Arma == (int)Armi.LAMAROTANTE) armaTexture = lamarotanteTexture;
            else if (Arma == (int)Armi.SPADA) armaTexture = spadaTexture;

            // Chosen last so that the next Update's Position.Y calculation uses this frame's
            // choice.
            barAnimation = normalBarAnimation;
            if (super) barAnimation = superBarAnimation;


        }
        
        /// <summary>
        /// Draws a dark icon for each item missing from kandar. A dark icon and a lit one are never
        /// both drawn for the same item, because Draw tests the opposite flags. No dark icon exists
        /// for the talismano or the weapon.
        /// </summary>
        public void DrawShadow(SpriteBatch spriteBatch, Player kandar)
        {
            if (!kandar.hasCornucopia) 
                spriteBatch.Draw(txtCornucopiaDark, PosCornucopia, source, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);

            // One dark icon covers all three shields, so it disappears as soon as any one of them
            // is held.
            if (!kandar.hasGoldShield && !kandar.hasSilverShield && !kandar.hasBronzeShield)
                spriteBatch.Draw(txtBronzeShieldDark, PosBronzeShield, source, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            
            if (!kandar.hasRedRing) 
                spriteBatch.Draw(txtRedRingDark, PosRedAnello, source, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            if (!kandar.hasCyanRing) 
                spriteBatch.Draw(txtCyanRingDark, PosCyanAnello, source, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            if (!kandar.hasGreenRing) 
                spriteBatch.Draw(txtGreenRingDark, PosGreenAnello, source, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            
            // Scaled by 1.25 to match the lit cintura icon drawn in Draw.
            if (!kandar.hasCintura) 
                spriteBatch.Draw(txtCinturaDark, PosCintura, source, Color.White, 0f, Vector2.Zero, 1.25f, SpriteEffects.None, 0);
            if (!kandar.hasGiroScopio) 
                spriteBatch.Draw(txtGiroscopioDark, PosGiroScopio, source, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            if (!kandar.hasQuadrifoglio) 
                spriteBatch.Draw(txtQuadriFoglioDark, PosQuadrifoglio, source, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws in layers: the bar, then the charge glow, the weapon, the pips, the talismano and
        /// finally each held item. Later draws cover earlier ones if they overlap.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites, Player kandar)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The player has to be pointed back at the bar every frame, because the glow block
            // below leaves it on a glow animation.
            spriteStatus.PlayAnimation(barAnimation);
            spriteStatus.DrawExactTexture(gameTime, spriteBatch, Position, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);

           // The glow appears when the charge is full or a magic marble is held.
           // timeBeforeDrawGlowQuad advances only while this is true, and keeps its value in
           // between.
           if (kandar.manaCharged >= kandar.maxManaCharge || kandar.hasMagicMarble)
           {
               spriteStatus.PlayAnimation(glowQuadrante);
               spriteStatus.DrawExactTexture(gameTime, spriteBatch, Position, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
               timeBeforeDrawGlowQuad += (float)gameTime.ElapsedGameTime.TotalSeconds;
               // Example: with frames of 0.07 s, the counter is 0.14 on frame 2, so no sphere is
               // drawn. On frame 3 it reaches 0.21, so the sphere is drawn and then the counter
               // resets, giving a sphere every third frame.
               if (timeBeforeDrawGlowQuad > maxTimeBeforeDrawGlowQuad - 0.05f)
               {
                   spriteStatus.PlayAnimation(glowQuadranteSfera);
                   spriteStatus.DrawExactTexture(gameTime, spriteBatch, Position, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
               }
               if (timeBeforeDrawGlowQuad > maxTimeBeforeDrawGlowQuad) timeBeforeDrawGlowQuad = 0;
           }

            // Drawn at 0.75 scale with alpha 200, using the icon picked in Update.
            spriteBatch.Draw(armaTexture, PosWeapon, source, weapColor, 0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

            // Pips are shown only while armourWear is above 1. Dark pips are drawn first for the
            // full capacity, and lit pips are then drawn over them from the same start.
            if (kandar.armourWear > 1)
            {
                float x = posGemma.X;
                // Scale is chosen so the row stays 6 * 17 = 102 pixels wide for a whole-number
                // maxManaCharge. Example: a maximum of 4 gives scale 4.25, so each pip is 25.5 px
                // wide and 4 pips make 102 px.
                scalaGemma.X = 17f / kandar.maxManaCharge;
                for (float i = 0; i < kandar.maxManaCharge; i++)
                {
                    spriteBatch.Draw(txtGemmaChargeOff, posGemma, sourceGemma, Color.White, 0f, Vector2.Zero, scalaGemma, SpriteEffects.None, 0);
                    posGemma.X += 6 * scalaGemma.X;
                }
                posGemma.X = x; scalaGemma.X = 17f / kandar.maxManaCharge;
                // The count is the truncated charge, so a manaCharged of 2.7 lights 2 pips.
                for (int i = 0; i < (int)kandar.manaCharged; i++)
                {
                    spriteBatch.Draw(txtGemmaChargeOn, posGemma, sourceGemma, Color.White, 0f, Vector2.Zero, scalaGemma, SpriteEffects.None, 0);
                    posGemma.X += 6 * scalaGemma.X;
                }
                // Restores the start X so the next frame lays the pips out from the same point,
                // even though Update also rebuilds posGemma.
                posGemma.X = x;
            }

            if (kandar.hasTalismano)
            {
                // Shown opaque with the glow texture above a charge of 2, and dimmed otherwise.
                if (kandar.manaCharged > 2f)
                    spriteBatch.Draw(txtTalismanoGlow, PosTalismano, source, bonusColor, 0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                else
                    spriteBatch.Draw(txtTalismano, PosTalismano, source, weapColor, 0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            }

            // Blink pattern, repeated for every item below: once the item's time exceeds its
            // maximum minus 2 seconds, the icon is drawn only on the frame where its draw counter
            // passes its draw limit, and that counter then resets. For example, a limit of 0.1 at
            // 60 frames per second gives a one-frame flash about every seventh frame.
            if (kandar.hasCornucopia)
            {
                if (kandar.timeCornucopia > kandar.maxTimeCornucopia - 2f)
                {
                    // Writes to the Player, so each Draw call advances the blink. Calling Draw
                    // twice in one frame would make it blink twice as fast.
                    kandar.timeToDrawCornucopia+=elapsed;
                    if (kandar.timeToDrawCornucopia > kandar.maxTimeToDrawCornucopia)
                    {
                        kandar.timeToDrawCornucopia = 0;
                        spriteBatch.Draw(txtCornucopia, PosCornucopia, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtCornucopia, PosCornucopia, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // The flash frame uses PosBronzeShield while the steady case uses PosGoldShield;
            // Update gives both the same value.
            if (kandar.hasGoldShield)
            {
                if (kandar.timeGoldShield > kandar.maxTimeGoldShield - 2f)
                {
                    kandar.timeToDrawGoldShield += elapsed;
                    if (kandar.timeToDrawGoldShield > kandar.maxTimeToDrawGoldShield)
                    {
                        kandar.timeToDrawGoldShield = 0;
                        spriteBatch.Draw(txtGoldShield, PosBronzeShield, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtGoldShield, PosGoldShield, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
            
            // Same blink pattern as the gold shield, drawn in the shared shield slot.
            if (kandar.hasSilverShield)
            {
                if (kandar.timeSilverShield > kandar.maxTimeSilverShield - 2f)
                {
                    kandar.timeToDrawSilverShield += elapsed;
                    if (kandar.timeToDrawSilverShield > kandar.maxTimeToDrawSilverShield)
                    {
                        kandar.timeToDrawSilverShield = 0;
                        spriteBatch.Draw(txtSilverShield, PosBronzeShield, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtSilverShield, PosBronzeShield, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // Drawn after gold and silver, so if more than one shield is held, bronze ends up on
            // top.
            if (kandar.hasBronzeShield)
            {
                if (kandar.timeBronzeShield > kandar.maxTimeBronzeShield - 2f)
                {
                    kandar.timeToDrawBronzeShield += elapsed;
                    if (kandar.timeToDrawBronzeShield > kandar.maxTimeToDrawBronzeShield)
                    {
                        kandar.timeToDrawBronzeShield = 0;
                        spriteBatch.Draw(txtBronzeShield, PosBronzeShield, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtBronzeShield, PosBronzeShield, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
            
            // The red ring's blink is driven by the timeBonusShoot timer pair rather than a timer
            // named after the ring.
            if (kandar.hasRedRing)
            {
                if (kandar.timeBonusShoot > kandar.maxTimeBonusShoot - 2f)
                {
                    kandar.timeToDrawRedRing += elapsed;
                    if (kandar.timeToDrawRedRing > kandar.maxTimeToDrawRedRing)
                    {
                        kandar.timeToDrawRedRing = 0;
                        spriteBatch.Draw(txtRedRing, PosRedAnello, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtRedRing, PosRedAnello, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // The cyan ring's blink is driven by the timeBonusSpeed timer pair.
            if (kandar.hasCyanRing)
            {
                if (kandar.timeBonusSpeed > kandar.maxTimeBonusSpeed - 2f)
                {
                    kandar.timeToDrawCyanRing += elapsed;
                    if (kandar.timeToDrawCyanRing > kandar.maxTimeToDrawCyanRing)
                    {
                        kandar.timeToDrawCyanRing = 0;
                        spriteBatch.Draw(txtCyanRing, PosCyanAnello, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtCyanRing, PosCyanAnello, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
            
            // The green ring's blink is driven by the timeBonusJump timer pair.
            if (kandar.hasGreenRing)
            {
                if (kandar.timeBonusJump > kandar.maxTimeBonusJump - 2f)
                {
                    kandar.timeToDrawGreenRing += elapsed;
                    if (kandar.timeToDrawGreenRing > kandar.maxTimeToDrawGreenRing)
                    {
                        kandar.timeToDrawGreenRing = 0;
                        spriteBatch.Draw(txtGreenRing, PosGreenAnello, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtGreenRing, PosGreenAnello, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }


            // Same blink pattern as the other items, at full scale in the slot after the cintura.
            if (kandar.hasGiroScopio)
            {
                if (kandar.timeGiroscopio > kandar.maxTimeGiroScopio - 2f)
                {
                    kandar.timeToDrawGiroScopio += elapsed;
                    if (kandar.timeToDrawGiroScopio > kandar.maxTimeToDrawGiroScopio)
                    {
                        kandar.timeToDrawGiroScopio = 0;
                        spriteBatch.Draw(txtGiroscopio, PosGiroScopio, source, bonusColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtGiroscopio, PosGiroScopio, source, bonusColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }


            // Drawn at 1.25 scale in both cases, matching the dark icon drawn in DrawShadow.
            if (kandar.hasCintura)
            {
                if (kandar.timeCintura > kandar.maxTimeCintura - 2f)
                {
                    kandar.timeToDrawCintura += elapsed;
                    if (kandar.timeToDrawCintura > kandar.maxTimeToDrawCintura)
                    {
                        kandar.timeToDrawCintura = 0;
                        spriteBatch.Draw(txtCintura, PosCintura, source, bonusColor, 0f, Vector2.Zero, 1.25f, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtCintura, PosCintura, source, bonusColor, 0f, Vector2.Zero, 1.25f, SpriteEffects.None, 0);
            }


            // Drawn at the camera-anchored PosQuadrifoglio, apart from the bar's chain of icons.
            if (kandar.hasQuadrifoglio)
            {
                if (kandar.timeQuadrifoglio > kandar.maxTimeQuadrifoglio - 2f)
                {
                    kandar.timeToDrawQuadrifoglio += elapsed;
                    if (kandar.timeToDrawQuadrifoglio > kandar.maxTimeToDrawQuadrifoglio)
                    {
                        kandar.timeToDrawQuadrifoglio = 0;
                        spriteBatch.Draw(txtQuadriFoglio, PosQuadrifoglio, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                else
                    spriteBatch.Draw(txtQuadriFoglio, PosQuadrifoglio, source, bonusColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
        }


    }
}
