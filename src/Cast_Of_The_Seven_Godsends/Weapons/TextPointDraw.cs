/*
 * Floating text such as damage numbers, kept in a fixed pool of 50 reusable entries. Free entries
 * wait in lstOffTxtToDraw. Each Add method takes the first free entry, fills it and moves it to
 * lstTxtToDraw. Update ages, raises and fades live entries and returns expired ones to the free
 * list. DrawText renders each live entry twice for a shadow. Texts starting with '-' are throttled
 * by timers that only Update(GameTime) advances.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class TextPointDraw
    {
        /// <summary>
        /// Holds the last entry the constructor created; entries are changed in place through both
        /// lists, so one object moves between them rather than being copied.
        /// </summary>
        public textToDraw txtToDraw;
        public List<textToDraw> lstTxtToDraw;
        public List<textToDraw> lstOffTxtToDraw;

        /// <summary>
        /// Seconds since the last accepted text; timeToAdd is shared by every Add overload, and
        /// timeToAddRed by AddRedRingText.
        /// </summary>
        private float timeToAdd;
        private float timeToAddRed;
        private float timeToAddBleed;
        /// <summary>
        /// Minimum gap in seconds between two texts starting with '-'.
        /// </summary>
        private float maxTimeToAdd = 0.06f;
        private float maxTimeToAddRed = 0.06f;
        private float maxTimeToAddBleed = 0.06f;
        /// <summary>
        /// Scratch position for the second, offset draw of each text.
        /// </summary>
        private Vector2 posText = new Vector2();

        public TextPointDraw(SpriteFont font)
        {
            // Capacity is 150, but only 50 entries are ever created, so at most 50 texts are live
            // at once.
            lstTxtToDraw = new List<textToDraw>(150);
            lstOffTxtToDraw = new List<textToDraw>(150);

            // When all 50 are live, every Add method simply drops the new text.
            for (int i = 0; i < 50; i++)
            {
                txtToDraw = new textToDraw();

                txtToDraw.postion = new Vector2(0, 0);
                txtToDraw.font = font;
                txtToDraw.scale = 2f;
                txtToDraw.maxTime = 50;
                txtToDraw.time = 0;
                txtToDraw.color = Color.Yellow;
                txtToDraw.backColor = Color.Black;
                txtToDraw.isActive = true;
                txtToDraw.text = new StringBuilder();
                txtToDraw.isInFront = false;
                txtToDraw.speed = 5;
                txtToDraw.mustFadeColor = false;
                txtToDraw.mustMoveDiagonal = false;
                txtToDraw.facing = 1;
                lstOffTxtToDraw.Add(txtToDraw);
            }
        }

        /// <summary>
        /// Unlike the other Add methods, this one has no '-' throttle: any text is accepted while a
        /// free entry exists.
        /// </summary>
        public void AddBleedingText(StringBuilder output, float scale, Vector2 position, float maxTime, Color color, bool mustFadeColor, int facing)
        {
            if (lstOffTxtToDraw.Count > 0)
            {
                lstOffTxtToDraw[0].postion = position;
                // Lifetime is counted in Update calls, since time grows by 0.5 per call. With
                // maxTime 20 the limit is 24, reached after 48 calls, and the entry is recycled on
                // the 49th.
                lstOffTxtToDraw[0].maxTime = maxTime + 4;
                lstOffTxtToDraw[0].scale = scale;
                lstOffTxtToDraw[0].text.Clear();
                lstOffTxtToDraw[0].text.Append(output);
                lstOffTxtToDraw[0].mustFadeColor = mustFadeColor;
                lstOffTxtToDraw[0].mustMoveDiagonal = false;
                lstOffTxtToDraw[0].color = color;
                lstOffTxtToDraw[0].backColor = Color.Black;
                lstOffTxtToDraw[0].isActive = true;
                lstOffTxtToDraw[0].isInFront = false;
                lstOffTxtToDraw[0].speed = 7;
                lstOffTxtToDraw[0].facing = facing;
                // The entry is added to the live list before being removed from index 0 of the
                // free list; both refer to the same object.
                lstTxtToDraw.Add(lstOffTxtToDraw[0]);
                lstOffTxtToDraw.Remove(lstOffTxtToDraw[0]);
            }
        }

        public void AddRedRingText(StringBuilder output, float scale, Vector2 position, float maxTime, Color color, bool mustFadeColor, int facing)
        {
            // A '-' text is rejected if fewer than 0.06 s have passed since the last accepted
            // red-ring text. For example, two in one frame: the first resets the timer and the
            // second is dropped.
            if (output.Length != 0)
                if (output[0] == '-')
                    if (timeToAddRed < maxTimeToAddRed)
                        return;

            // The timer resets even when the pool is empty, and also for texts without '-', so any
            // accepted call delays the next '-' text.
            timeToAddRed = 0;

            if (lstOffTxtToDraw.Count > 0)
            {
                lstOffTxtToDraw[0].postion = position;
                lstOffTxtToDraw[0].maxTime = maxTime + 4;
                lstOffTxtToDraw[0].scale = scale;
                lstOffTxtToDraw[0].text.Clear();
                lstOffTxtToDraw[0].text.Append(output);
                lstOffTxtToDraw[0].mustFadeColor = mustFadeColor;
                lstOffTxtToDraw[0].mustMoveDiagonal = false;
                lstOffTxtToDraw[0].color = color;
                lstOffTxtToDraw[0].backColor = Color.Black;
                lstOffTxtToDraw[0].isActive = true;
                lstOffTxtToDraw[0].isInFront = false;
                lstOffTxtToDraw[0].speed = 7;
                lstOffTxtToDraw[0].facing = facing;
                lstTxtToDraw.Add(lstOffTxtToDraw[0]);
                lstOffTxtToDraw.Remove(lstOffTxtToDraw[0]);
            }
        }

        /// <summary>
        /// The main overload that the shorter ones forward to; its throttle uses timeToAdd, so a
        /// call through any overload can block a '-' text from another.
        /// </summary>
        public void Add(StringBuilder output, float scale, Vector2 position, float maxTime, Color color, bool mustFadeColor, int facing, bool mustMoveDiagonal)
        {
            if (output.Length != 0)
                if (output[0] == '-')
                    if (timeToAdd < maxTimeToAdd)
                        return;

            timeToAdd = 0;

            if (lstOffTxtToDraw.Count > 0)
            {
                lstOffTxtToDraw[0].postion = position;
                lstOffTxtToDraw[0].maxTime = maxTime + 4;
                lstOffTxtToDraw[0].scale = scale;
                lstOffTxtToDraw[0].text.Clear();
                lstOffTxtToDraw[0].text.Append(output);
                lstOffTxtToDraw[0].mustFadeColor = mustFadeColor;
                lstOffTxtToDraw[0].mustMoveDiagonal = mustMoveDiagonal;
                lstOffTxtToDraw[0].color = color;
                lstOffTxtToDraw[0].backColor = Color.Black;
                lstOffTxtToDraw[0].isActive = true;
                lstOffTxtToDraw[0].isInFront = false;
                lstOffTxtToDraw[0].speed = 7;
                lstOffTxtToDraw[0].facing = facing;
                lstTxtToDraw.Add(lstOffTxtToDraw[0]);
                lstOffTxtToDraw.Remove(lstOffTxtToDraw[0]);
            }
        }

        /// <summary>
        /// Defaults to no diagonal movement.
        /// </summary>
        public void Add(StringBuilder output, float scale, Vector2 position, float maxTime, Color color, bool mustFadeColor, int facing)
        {
            Add(output, scale, position, maxTime, color, mustFadeColor, facing, false);
        }

        /// <summary>
        /// Defaults to facing 1 and no diagonal movement.
        /// </summary>
        public void Add(StringBuilder output, float scale, Vector2 position, float maxTime, Color color, bool mustFadeColor)
        {
            Add(output, scale, position, maxTime, color, mustFadeColor, 1, false);
        }

        /// <summary>
        /// Defaults to fading on, facing 1 and no diagonal movement.
        /// </summary>
        public void Add(StringBuilder output, float scale, Vector2 position, float maxTime, Color color)
        {
            Add(output, scale, position, maxTime, color, true, 1, false);
        }

        /// <summary>
        /// This variant always places the entry in the front layer, uses the given speed and keeps
        /// maxTime without the +4 the other overloads add. mustRaise stays whatever the entry last
        /// had.
        /// </summary>
        public void Add(StringBuilder output, float scale, Vector2 position, bool isInFront, float speed, float maxTime, Color color, bool mustFadeColor)
        {
            if (output.Length != 0)
                if (output[0] == '-')
                    if (timeToAdd < maxTimeToAdd)
                        return;

            timeToAdd = 0;

            if (lstOffTxtToDraw.Count > 0)
            {
                lstOffTxtToDraw[0].postion = position;
                lstOffTxtToDraw[0].maxTime = maxTime;
                lstOffTxtToDraw[0].scale = scale;
                lstOffTxtToDraw[0].text.Clear();
                lstOffTxtToDraw[0].text.Append(output);
                lstOffTxtToDraw[0].facing = 1;
                lstOffTxtToDraw[0].mustFadeColor = mustFadeColor;
                lstOffTxtToDraw[0].mustMoveDiagonal = false;
                lstOffTxtToDraw[0].color = color;
                lstOffTxtToDraw[0].backColor = Color.Black;
                lstOffTxtToDraw[0].speed = speed;
                lstOffTxtToDraw[0].isActive = true;
                lstOffTxtToDraw[0].isInFront = true;
                lstTxtToDraw.Add(lstOffTxtToDraw[0]);
                lstOffTxtToDraw.Remove(lstOffTxtToDraw[0]);
            }
        }

        /// <summary>
        /// Same as the previous overload, but mustRaise is set explicitly; false keeps the text
        /// still while it ages and fades.
        /// </summary>
        public void Add(StringBuilder output, float scale, Vector2 position, bool isInFront, float speed, float maxTime, Color color, bool mustFadeColor, bool mustRaise)
        {
            if (output.Length != 0)
                if (output[0] == '-')
                    if (timeToAdd < maxTimeToAdd)
                        return;

            timeToAdd = 0;

            if (lstOffTxtToDraw.Count > 0)
            {
                lstOffTxtToDraw[0].postion = position;
                lstOffTxtToDraw[0].maxTime = maxTime;
                lstOffTxtToDraw[0].scale = scale;
                lstOffTxtToDraw[0].text.Clear();
                lstOffTxtToDraw[0].text.Append(output);
                lstOffTxtToDraw[0].facing = 1;
                lstOffTxtToDraw[0].mustFadeColor = mustFadeColor;
                lstOffTxtToDraw[0].mustMoveDiagonal = false;
                lstOffTxtToDraw[0].color = color;
                lstOffTxtToDraw[0].backColor = Color.Black;
                lstOffTxtToDraw[0].speed = speed;
                lstOffTxtToDraw[0].isActive = true;
                lstOffTxtToDraw[0].isInFront = true;
                lstOffTxtToDraw[0].mustRaise = mustRaise;
                lstTxtToDraw.Add(lstOffTxtToDraw[0]);
                lstOffTxtToDraw.Remove(lstOffTxtToDraw[0]);
            }
        }

        /// <summary>
        /// Marks every live entry inactive, then runs one Update so all of them go back to the free
        /// list. Because timeToAdd is zeroed, the next '-' text through Add waits at least 0.06 s.
        /// </summary>
        public void SetUp()
        {
            foreach (textToDraw ttd in lstTxtToDraw)
                ttd.isActive = false;

            timeToAdd = 0;
            Update();
        }

        /// <summary>
        /// The throttle timers advance in real seconds, while lifetimes, rise and fade advance per
        /// call, so their pace follows the frame rate.
        /// </summary>
        public void Update(GameTime gt)
        {
            timeToAdd += (float)gt.ElapsedGameTime.TotalSeconds;
            timeToAddRed += (float)gt.ElapsedGameTime.TotalSeconds;
            timeToAddBleed += (float)gt.ElapsedGameTime.TotalSeconds;
            Update();
        }

        /// <summary>
        /// Each call moves every live entry one step, and any entry already inactive or past
        /// maxTime is recycled.
        /// </summary>
        public void Update()
        {
            foreach (textToDraw ttd in lstTxtToDraw)
            {
                // Colour steps toward white and transparent by 10 per call, but each step is taken
                // only if it keeps the value strictly inside 0..255. For example, R at 250 stays
                // 250, and A at 15 becomes 5 and then stays 5.
                if (ttd.mustFadeColor)
                {
                    if (ttd.color.R + 10 < 255)
                        ttd.color.R += 10;
                    if (ttd.color.G + 10 < 255)
                        ttd.color.G += 10;
                    if (ttd.color.B + 10 < 255)
                        ttd.color.B += 10;
                    if (ttd.color.A - 10 > 0)
                        ttd.color.A -= 10;
                    if (ttd.backColor.A - 10 > 0)
                        ttd.backColor.A -= 10;

                }

                // The entry is added back to the free list here, but it leaves the live list only
                // in the backward loop below, since removing from the list being enumerated would
                // throw.
                if (ttd.time >= ttd.maxTime ||
                   !ttd.isActive)
                {
                    // mustRaise is forced to true, so a reused entry rises unless an Add overload
                    // sets it otherwise.
                    ttd.time = 0;
                    ttd.isActive = false;
                    ttd.mustRaise = true;
                    lstOffTxtToDraw.Add(ttd);
                }
                else
                {
                    // The text moves up by speed, then speed drops by 0.5, floored at -1. With
                    // speed 7 it rises 7, 6.5 and so on down to 0, then sinks 0.5, then 1 per
                    // call.
                    ttd.time += 0.5f;

                    if (ttd.mustRaise)
                        ttd.postion.Y -= ttd.speed;

                    ttd.speed -= 0.5f;

                    if (ttd.speed < -1)
                        ttd.speed = -1;
                }
            }

            // Walking backward keeps RemoveAt from shifting entries that have not been checked
            // yet.
            for (int i = lstTxtToDraw.Count - 1; i >= 0; i--)
            {
                if (!lstTxtToDraw[i].isActive)
                    lstTxtToDraw.RemoveAt(i);
            }
        }

        /// <summary>
        /// Draws only the entries of the requested layer. The origin is a quarter of the unscaled
        /// text size. The back-colour copy goes at the position, and the main copy is drawn over it
        /// 1.15 px up and left.
        /// </summary>
        public void DrawText(SpriteBatch sb, GameTime gameTime, bool isInFront)
        {
            Vector2 origin;

            foreach (textToDraw ttd in lstTxtToDraw)
            {
                if (ttd.isInFront != isInFront)
                {
                    continue;
                }

                origin = ttd.font.MeasureString(ttd.text) / 4f;

                sb.DrawString(ttd.font, ttd.text, ttd.postion, ttd.backColor, 0, origin, ttd.scale, SpriteEffects.None, 0.0f);
                posText.X = ttd.postion.X - 1.15f;
                posText.Y = ttd.postion.Y - 1.15f;
                sb.DrawString(ttd.font, ttd.text, posText, ttd.color, 0, origin, ttd.scale, SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// Like the method above, but shifted by pos. The shadow is always opaque black, not the
        /// fading backColor, and the main copy sits 1.25 px right and up.
        /// </summary>
        public void DrawText(SpriteBatch sb, GameTime gameTime, bool isInFront, Vector2 pos)
        {
            Vector2 origin;

            foreach (textToDraw ttd in lstTxtToDraw)
            {
                if (ttd.isInFront != isInFront)
                {
                    continue;
                }   

                origin = ttd.font.MeasureString(ttd.text) / 4f;

                sb.DrawString(ttd.font, ttd.text, pos + ttd.postion, Color.Black, 0, origin, ttd.scale, SpriteEffects.None, 0.0f);
                posText.X = pos.X + ttd.postion.X + 1.25f;
                posText.Y = pos.Y + ttd.postion.Y - 1.25f;
                sb.DrawString(ttd.font, ttd.text, posText, ttd.color, 0, origin, ttd.scale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
