using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class CharacterDialogScene
    {
        public bool[] charDialogPlayed;
        private float timeToShowLetter = 0;

        float timeToShow = 0;
        float maxTimeToShowLetter = (float)0.05;
        float maxTimeToShow = 40;
        float timeToWaitBeforeInteract = 0;
        float maxTimeToWaitBeforeInteract = (float)0.01;
        public int ID;

        public bool isOnAir = false;
        public bool completed = false;

        int cursor = 0;
        int bookMark = 0;
        Vector2 posImg;
        Vector2 posText;

        Color color = Color.Black;
        bool canPush = false;

        //Images
        public Texture2D dialogBox;
        public Texture2D kandarThumb;
        public Texture2D cinghialeThumb;
        public Texture2D iceGodThumb;
        public Texture2D fireGodThumb;
        public Texture2D windGodThumb;
        public Texture2D plagueGodThumb;
        public Texture2D elettroGodThumb;
        public Texture2D plantGodThumb;
        public Texture2D blackGodThumb;
        public Texture2D godThumb;

        List<imageAndLine> listDialogs = new List<imageAndLine>();
        imageAndLine lineToLoad = new imageAndLine();
        private struct imageAndLine
        {
            public Texture2D imgToShow;
            public string lineToShow;
        }

        public void LoadContent(ContentManager cm)
        {
            charDialogPlayed = new bool[1];
            charDialogPlayed[0] = false;

             dialogBox = cm.Load<Texture2D>("Graphics/ThumbFaces/Dialogbox");
             kandarThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/IconaKandarlife");
             cinghialeThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/IconaCinghialeBoss");
             iceGodThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/IceGodIcon");
             fireGodThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/FireGodIcon");
             windGodThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/WindGodIcon");
             plagueGodThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/PlagueGodIcon");
             plantGodThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/PlantGodIcon");
             elettroGodThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/EnergyGodIcon");
             blackGodThumb = cm.Load<Texture2D>("Graphics/ThumbFaces/BlackGodIcon");
        }
        public void LoadSpecificDialog(int scene, int armorWear, float timeBeforeInteract, float maxToShow)
        {
            listDialogs.Clear();
            ID = scene;
            cursor = 0;
            bookMark = 0;
            isOnAir = true;
            completed = false;
            color = Color.Black;
            maxTimeToWaitBeforeInteract = timeBeforeInteract;
            timeToShow = 0;
            maxTimeToShow = maxToShow;
            canPush = false;
            switch (scene)
            {
                case (int)DialogSceneNumber.DIO_DOPO_MAGO_LIVELLO_1:
                    GetGodThumb(armorWear);
                    lineToLoad.imgToShow = plantGodThumb;
                    lineToLoad.lineToShow = "You're a valiant fighter, \nKandar.";
                     listDialogs.Add(lineToLoad);

                      lineToLoad.imgToShow = fireGodThumb;
                     lineToLoad.lineToShow = "You can reach Lord Adomon's \ncastle in time to stop the \nrite and save us all.";
                     listDialogs.Add(lineToLoad);

                     lineToLoad.imgToShow = windGodThumb;
                     lineToLoad.lineToShow = "But to accomplish this \nmission, please consider to \nplay the full version \nof the game.";
                     listDialogs.Add(lineToLoad);

                     lineToLoad.imgToShow = elettroGodThumb;
                     lineToLoad.lineToShow = "This is just a little \npreview of the journey \nthat awaits you.";
                     listDialogs.Add(lineToLoad);

                     lineToLoad.imgToShow = plagueGodThumb;
                     lineToLoad.lineToShow = "There'll be seven magic \narmours, five basic weapons, \nseven stages, different \nendings, and much more ...";
                     listDialogs.Add(lineToLoad);

                     lineToLoad.imgToShow = iceGodThumb;
                     lineToLoad.lineToShow = "And don't be afraid. \nWe'll on your side. \nHope to see you again. \nThank you for playing!";
                     listDialogs.Add(lineToLoad);

                    break;
                case (int)DialogSceneNumber.DIO_DOPO_GOLEM_GHIACCIO:
                    GetGodThumb(armorWear);
                     lineToLoad.imgToShow = godThumb;
                     lineToLoad.lineToShow = "Excellent, Kandar. \nAlong on your way, you'll \nneed to reach the dragon's \ntemple over the clouds.";
                     listDialogs.Add(lineToLoad);

                     lineToLoad.imgToShow = godThumb;
                     lineToLoad.lineToShow = "We will let you climb \nthe sky.\nLet's go for it.";
                     listDialogs.Add(lineToLoad);

                     lineToLoad.imgToShow = kandarThumb;
                     lineToLoad.lineToShow = "I'm ready.";
                     listDialogs.Add(lineToLoad);
                    break;
                case (int)DialogSceneNumber.BLACK_ARMOR:
                    GetGodThumb(armorWear);
                     lineToLoad.imgToShow = blackGodThumb;
                     lineToLoad.lineToShow = "I knew you had make it \nto find me, Kandar. \nThis is the armor that i \nforged for you.";
                     listDialogs.Add(lineToLoad);
                     lineToLoad.imgToShow = kandarThumb;
                     lineToLoad.lineToShow = "What an impressive power \ni sense from this armor.";
                     listDialogs.Add(lineToLoad);

                     lineToLoad.imgToShow = blackGodThumb;
                     lineToLoad.lineToShow = "This is more than a simple \narmor. It's a portal. \nYou will soon understand \nhis real power.";
                     listDialogs.Add(lineToLoad);
                    break;
                case (int)DialogSceneNumber.BOSS_CINGHIALE:
                    lineToLoad.imgToShow = kandarThumb;
                    lineToLoad.lineToShow = "So the hills are burning \nbecause of you!";
                    listDialogs.Add(lineToLoad);
                    lineToLoad.imgToShow = cinghialeThumb;
                    lineToLoad.lineToShow = "Face it, Kandar. \nYou have no chances against \nour army.";
                    listDialogs.Add(lineToLoad);
                    lineToLoad.imgToShow = kandarThumb;
                    lineToLoad.lineToShow = "Why you took away my son?";
                    listDialogs.Add(lineToLoad);
                    lineToLoad.imgToShow = cinghialeThumb;
                    lineToLoad.lineToShow = "I'll never tell you.";
                    listDialogs.Add(lineToLoad);
                    lineToLoad.imgToShow = kandarThumb;
                    lineToLoad.lineToShow = "It's time to pay for what \nyou did, pighead.";
                    listDialogs.Add(lineToLoad);
                    break;
                case (int)DialogSceneNumber.BOSS_ANTIRAD_1:
                    break;
                case (int)DialogSceneNumber.BOSS_ANTIRAD_1_END:
                    break;
                case (int)DialogSceneNumber.BOSS_GHIACCIO:
                    break;
                case (int)DialogSceneNumber.BOSS_ANTIRAD_2:
                    break;
                case (int)DialogSceneNumber.BOSS_ANTIRAD_2_END:
                    break;
                case (int)DialogSceneNumber.BOSS_DRAGO:
                    break;
                case (int)DialogSceneNumber.DRAGO:
                    break;
                case (int)DialogSceneNumber.BOSS_ANTIRAD_3_END:
                    break;
                case (int)DialogSceneNumber.BOSS_SACERDOTE_BEFORE:
                    break;
                case (int)DialogSceneNumber.BOSS_SACERDOTE_END:
                    break;
                case (int)DialogSceneNumber.LORD_DAEMON:
                    break;
                case (int)DialogSceneNumber.BOSS_EMPEROR:
                    break;
            }
        }

        private void GetGodThumb(int armor)
        {
            switch (armor)
            {
                case (int)Armature.FUOCO:
                    godThumb = fireGodThumb;
                    break;
                case (int)Armature.PIAGHE:
                    godThumb = plagueGodThumb;
                    break;
                default:
                    GetGodThumb(n.Next(3, 9));
                    break;
            }
        }
        public void Update(GameTime gt, Keys shotKey)
        {
            if ((color.R + 5) < Color.White.R)
                color.R += 10;
            if ((color.G + 5) < Color.White.G)
                color.G += 10;
            if ((color.B + 5) < Color.White.B)
                color.B += 10;
            timeToWaitBeforeInteract += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToShow < maxTimeToShow)
                timeToShow += (float)gt.ElapsedGameTime.TotalSeconds;

            //Skeep dialog

            bool shotTouch = false;
            TouchCollection touchCollection = TouchPanel.GetState();
            foreach (TouchLocation tl in touchCollection)
            {
                if ((tl.State == TouchLocationState.Pressed) || (tl.State == TouchLocationState.Moved))
                    shotTouch = true;
            }

            if (!Keyboard.GetState().IsKeyDown(shotKey) && !GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Y))
                canPush = true;

            maxTimeToShowLetter = (float)0.05;

            //Passa al successivo
            if (timeToShow >= maxTimeToShow)
            {
                timeToShow = 0;
                cursor++;
                bookMark = 0;
                canPush = false;
                color = Color.Black;
                if (cursor == listDialogs.Count)
                    completed = true;
            }
            //Skippa alla parte successiva
            else
            {
                if ((shotTouch || Keyboard.GetState().IsKeyDown(shotKey) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Y)) && (canPush))
                {
                    if (listDialogs[cursor].lineToShow.Length < 28)
                        bookMark++;
                    else
                        bookMark = bookMark + 3;
                    if (bookMark >= listDialogs[cursor].lineToShow.Length)
                    {
                        bookMark = listDialogs[cursor].lineToShow.Length - 1;
                        timeToShow = maxTimeToShow;
                        timeToWaitBeforeInteract = 0;
                    }
                }
            }
        }


        static Random n = new Random();

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 pos, SpriteFont font)
        {
            #region Dialoghi Compatti
            spriteBatch.Draw(dialogBox, pos, color);
            #region Face
            //FACCIA  
            posImg = pos;
            posImg.X += 0;
            posImg.Y += 0;
            spriteBatch.Draw(listDialogs[cursor].imgToShow, posImg, color);
            #endregion

            #region Testo
            timeToShowLetter += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timeToShowLetter >= maxTimeToShowLetter)
            {
                if (bookMark < listDialogs[cursor].lineToShow.Length)
                    bookMark++;
                timeToShowLetter = 0;
                posText = pos;
                posText.X += 130;
                posText.Y += 20;
            }
            spriteBatch.DrawString(font, listDialogs[cursor].lineToShow.Substring(0, bookMark), posText, color);
            #endregion
            #endregion
        }
       
    }
}
