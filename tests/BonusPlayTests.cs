using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Cast_Of_The_Seven_Godsends.Tests.GameFixture;

namespace Cast_Of_The_Seven_Godsends.Tests
{
    // The bonuses of level 1 as a player meets them through Main (Play Game, then the keys of the settings held frame by frame).
    [Collection("Game")]
    public class BonusPlayTests
    {
        /// <summary>
        /// The one GameFixture shared by every test class in the "Game" collection; each test
        /// starts its own level through PlayLevelOne.
        /// </summary>
        GameFixture fx;

        public BonusPlayTests(GameFixture fx)
        {
            this.fx = fx;
        }

        // Frames drawn one by one as the game runs, until the condition holds (Kandar's sprites, so his armour-wearing and magic
        // animations, advance only as they are drawn; fx.Step draws every 30th frame).
        void DrawnFramesUntil(Func<bool> done, int max = 150)
        {
            for (int i = 0; i < max && !done(); i++)
                fx.Step(1);
        }

        // Drops an icon as LevelBonusManager.AddBonus does (from its own pools), just over Kandar's head, and lets Main run while it falls onto him.
        void Take(Main main, Func<LevelBonusManager, Bonus> icon, int frames = 20)
        {
            fx.Run(() =>
            {
                Bonus b = icon(main.levelBonus);
                b.isActive = true;
                // The icon is centred over Kandar's hit box and starts 100 px above his position,
                // so it lands on him within the default 20 frames.
                b.Position = new Vector2(main.player.HitBox.Center.X - Bonus.Size / 2, main.player.Position.Y - 100);
                // An icon becomes something Main updates, falls and hands to Kandar only once it
                // is on this list.
                Field<List<Bonus>>(main.levelBonus, "iconeBonus").Add(b);
            });
            fx.Step(frames);
            // Taking armour plays the armour-wearing animation, which advances only on drawn
            // frames; the next Take or assertion waits for it to end.
            DrawnFramesUntil(() => !main.player.isWearingArmour);
        }

        static Bonus Armour(LevelBonusManager b, int armour)
        {
            // Always slot 0 of the pool, restarted by StartUp, so each Take must finish before the
            // next icon is built.
            BonusArmature icon = Field<BonusArmature[]>(b, "bonusArmature")[0];
            icon.StartUp(armour, Vector2.Zero);
            return icon;
        }

        static Bonus Weapon(LevelBonusManager b, int weapon)
        {
            BonusArmi icon = Field<BonusArmi[]>(b, "bonusArmi")[0];
            icon.StartUp(weapon, Vector2.Zero);
            return icon;
        }

        [Fact]
        public void WalkingToASphereSpawnsItAndDuckingShotsOpenItForAWeaponIcon()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player kandar = main.player;
            // The index picks this one sphere from the level's list; the other tests use other
            // indices for other spheres.
            SferaBonus sphere = main.levelBonus.sfereBonus[10];     // trigger (4120, 482), a small sphere holding a weapon
            fx.Run(() => kandar.Position = new Vector2(3850, 480));
            fx.Step(30);
            // Standing still short of the trigger must not spawn it; only the walk right below
            // does.
            Assert.False(sphere.hasSpawned);

            fx.Step(25, Keys.Right);
            Assert.True(sphere.hasSpawned && sphere.isActive);
            fx.Step(30);
            Assert.True(sphere.isOnGround);

            // A small sphere sits low: Kandar ducks to hit it.
            for (int i = 0; i < 12 && sphere.isActive; i++)
            {
                // The shot key is down for one frame and then up for 15, so each pass is a fresh
                // press while Kandar stays ducked.
                fx.Step(1, Keys.Down, GameScreen.ShotKey);
                fx.Step(15, Keys.Down);
            }
            Assert.False(sphere.isActive);
            Bonus icon = Assert.Single(Field<List<Bonus>>(main.levelBonus, "iconeBonus"), b => b is BonusArmi);
            int weapon = kandar.weaponToLaunch;
            // The icon must hold a weapon other than the current one, or the change checked below
            // could not be seen.
            Assert.NotEqual(weapon, icon.effectValue);

            // Kandar walks right into the icon, for at most one second.
            for (int i = 0; i < 60 && kandar.weaponToLaunch == weapon; i++)
                fx.Step(1, Keys.Right);
            Assert.Equal(icon.effectValue, kandar.weaponToLaunch);
            Assert.False(icon.isActive);
        }

        [Fact]
        public void TakenIconsChangeWeaponArmourPointsLivesAndFamiliars()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player k = main.player;

            // Each weapon differs from the one before it, so every assertion sees a change.
            foreach (int weapon in new[] { 2, 3, 1 })
            {
                Take(main, b => Weapon(b, weapon));
                Assert.Equal(weapon, k.weaponToLaunch);
            }
            foreach (int armour in new[] { 1, 2, 3 })
            {
                Take(main, b => Armour(b, armour));
                Assert.Equal(armour, k.armourWear);
                // Taking armour fills its hit points to the maximum.
                Assert.Equal(k.maxHPArmor, k.HPArmor);
                Assert.False(k.isWearingArmour);
            }

            int points = k.scorePoints, lives = k.lives;
            // The effects asserted here: kind 1 adds 2000 points and kind 2 one life.
            Take(main, b => Vari(b, k, 1, Vector2.Zero));
            Assert.Equal(points + 2000, k.scorePoints);
            Take(main, b => Vari(b, k, 2, Vector2.Zero));
            Assert.Equal(lives + 1, k.lives);
            Take(main, b => Vari(b, k, 4, Vector2.Zero));
            Assert.True(k.FamiglioDraghetto.isActive);
            // The same kind 4 now gives the second familiar, because Vari passes StartUp whether
            // Draghetto is already active.
            Take(main, b => Vari(b, k, 4, Vector2.Zero));
            Assert.True(k.FamiglioGazza.isActive);
        }

        [Fact]
        public void HoldingShotInPiagheOrFuocoChargesTheMagicAndReleasingCastsIt()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player k = main.player;

            // armour 2 with the spear: BLOOD TSUNAMI (20); armour 3 with the blade: FIRE DRAGON (30)
            foreach (int[] c in new[] { new[] { 2, 1, 20 }, new[] { 3, 2, 30 } })
            {
                Take(main, b => Weapon(b, c[1]));
                Take(main, b => Armour(b, c[0]));
                // Charge grows by one unit every 10 frames: with a maxManaCharge of 4 that is 45
                // frames, 5 more than needed for a full charge.
                fx.Step((int)(k.maxManaCharge * 10) + 5, GameScreen.ShotKey);
                // Compared to one decimal place, since the charge is a float.
                Assert.Equal(k.maxManaCharge, k.manaCharged, 1);
                // This frame has no keys down: releasing the shot casts the charged magic.
                fx.Step(1);
                Assert.True(k.isMagicExecuting);
                // The magic weapon only shows up once frames are drawn, so they are stepped one at
                // a time.
                DrawnFramesUntil(() => k.weapons.Any(w => w.isActive && w.isMagicWeapon), 60);
                Assert.All(k.weapons.Where(w => w.isActive), w => Assert.Equal(c[2], w.name));
                // Two seconds are long enough for the magic to finish.
                fx.Step(120);
                Assert.False(k.isMagicExecuting);
            }
        }

        [Fact]
        public void WithThePrismHoldingShotCyclesTheArmoursAndReleasingWearsOne()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player k = main.player;
            Take(main, b => Armour(b, 1));
            // Armour 101 gives the magic marble rather than wearing armour.
            Take(main, b => Armour(b, 101));
            Assert.True(k.hasMagicMarble);

            // 4 of charge (40 frames), then the prism moves from Piaghe to Fuoco every 0.65 s
            fx.Step(40 + 50, GameScreen.ShotKey);
            Assert.Equal(1, k.switchRuna);
            fx.Step(1);
            // Releasing the key wears the armour the prism points at and uses up the marble.
            Assert.Equal(3, k.armourWear);
            Assert.False(k.hasMagicMarble);
        }

        [Fact]
        public void DraghettoFiresWithKandarsShotAndGazzaBringsASphere()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player k = main.player;
            Take(main, b => Vari(b, k, 4, Vector2.Zero));
            Assert.True(k.FamiglioDraghetto.isActive);

            fx.Step(5, GameScreen.ShotKey);
            Assert.Contains(k.weapons, w => w.isActive && w.name == 1);
            // Draghetto's shot, weapon 100, fires together with Kandar's weapon 1.
            Assert.Contains(k.FamiglioDraghetto.weapons, w => w.isActive && w.name == 100);

            // Gazza flies off every 2 s and comes back with a small sphere, which falls by Kandar
            Take(main, b => Vari(b, k, 4, Vector2.Zero));
            Assert.True(k.FamiglioGazza.isActive);
            Assert.Empty(main.levelBonus.sferePiccolaMonsterBonus);
            // Four seconds leave time for at least one flight, the return and the fall of the
            // sphere.
            fx.Step(4 * 60);
            Assert.NotEmpty(main.levelBonus.sferePiccolaMonsterBonus);
            SferaBonus sphere = main.levelBonus.sferePiccolaMonsterBonus[0];
            Assert.True(sphere.isOnGround);
            Assert.InRange(sphere.position.X, k.Position.X - 300, k.Position.X + 300);
        }

        [Fact]
        public void TheHudFollowsTheWeaponAndPointsRiseAboveKandar()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player k = main.player;
            StatusBar bar = Field<StatusBar>(main, "statusBar");
            Take(main, b => Weapon(b, 2));
            // Weapon 2 switches the HUD weapon picture to the same texture object, not a copy of
            // it.
            Assert.Same(Field<Texture2D>(bar, "lamarotanteTexture"), Field<Texture2D>(bar, "armaTexture"));
            // The bar sits 10 px above the bottom of a 720 px view, relative to the camera.
            Assert.Equal(main.cameraPosition.Y + 720 - Field<Animation>(bar, "barAnimation").Texture.Height - 10, bar.Position.Y);

            TextPointDraw txt = Field<TextPointDraw>(main, "txt");
            // Only 10 frames, so the "+500" text is still on the list when it is read.
            Take(main, b => Vari(b, k, 5, Vector2.Zero, true), 10);
            textToDraw points = Assert.Single(txt.lstTxtToDraw, t => t.text.ToString() == "+500");
            Assert.InRange(points.postion.Y, k.Position.Y - 150, k.Position.Y + 64);
            float y = points.postion.Y;
            fx.Step(10);
            // The points text moves up, to a smaller Y, as frames pass.
            Assert.True(points.postion.Y < y);
        }
    
        // Jumps (with the keys given held) until the sphere appears or the jumps run out.
        bool JumpUntilSpawned(Player k, SferaBonus sphere, int jumps, params Keys[] keys)
        {
            for (int i = 0; i < jumps && !sphere.hasSpawned; i++)
            {
                // The jump key is held for 16 frames, then the other keys are held until he lands,
                // for at most 40 frames.
                fx.Step(16, keys.Concat(new[] { GameScreen.JumpKey }).ToArray());
                for (int f = 0; f < 40 && !k.IsOnGround && !sphere.hasSpawned; f++)
                    fx.Step(1, keys);
            }
            return sphere.hasSpawned;
        }

        [Fact]
        public void KandarReachesTheSpheresAboveTheGroundByLedgesAndTheOneUnderTheStairsByWalking()
        {
            Main main = fx.PlayLevelOne(Difficulty.Easy);
            Player k = main.player;
            SferaBonus[] spheres = main.levelBonus.sfereBonus;
            // Two seconds of invincibility keep enemy hits from throwing off the jumps.
            fx.Run(() => k.SetInvincibilityOn(120, 1));     // the monsters on the way are not what this test is about

            // (10080, 280): three ledges, jumping while running right
            fx.Run(() => k.Position = new Vector2(9300, 500));
            fx.Step(20);
            Assert.True(JumpUntilSpawned(k, spheres[3], 6, Keys.Right));

            // (11900, 29) and (12200, 100): five ledges to a long one
            fx.Run(() => k.Position = new Vector2(10900, 480));
            fx.Step(20);
            Assert.True(JumpUntilSpawned(k, spheres[4], 10, Keys.Right));
            // Sphere 8 comes after sphere 4 on the same long ledge, so he keeps walking right for
            // at most one second.
            for (int i = 0; i < 60 && !spheres[8].hasSpawned; i++)
                fx.Step(1, Keys.Right);
            Assert.True(spheres[8].hasSpawned);

            // (15479, 312): on the way up to the stairs
            fx.Run(() => k.Position = new Vector2(15250, 250));
            fx.Step(10);
            // Dropped in short of the trigger, the sphere must not spawn until he walks on.
            Assert.False(spheres[5].hasSpawned);
            fx.Step(20, Keys.Right);
            Assert.True(spheres[5].hasSpawned);

            // (21681, -2488): up the tower of ledges, jumping straight up
            fx.Run(() => k.Position = new Vector2(21640, -1600));
            fx.Step(20);
            // No direction keys are held, so he jumps straight up, with 14 tries for the tower.
            Assert.True(JumpUntilSpawned(k, spheres[12], 14));
        }
    }
}
