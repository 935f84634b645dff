/*
 * Loads a game level from XML with XmlSerializer and prepares it for play. FromFile loads textures
 * once per asset name and shares them between items, and sorts layer items into front and light
 * lists. It turns every PathItem into chained GroundTile segments and returns them through its ref
 * arrays. SetMobilePlatforms must then run on the returned instance with those tiles to gather its
 * moving, switch, sliding and vanishing pieces. Each frame, updateOffingPlatforms and
 * moveMobilePlatforms change those pieces and resetPlatforms restores them. The draw methods pick
 * layers by horizontal ScrollSpeed and mustDrawAlpha, and UnloadContent ends the instance's use.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The Level
    /// </summary>
    public class Level
    {
        #region Declarations

        /// <summary>
        /// Read and written by XmlSerializer as an attribute of the Level element rather than as a
        /// child element.
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// Only drawLights, drawAlpha and drawAlphaFront check this flag; the other draw methods
        /// draw their layers whatever its value.
        /// </summary>
        [XmlAttribute]
        public bool Visible;

        /// <summary>
        /// Gets the list of layers.
        /// </summary>
        /// <value>The list of layers.</value>
        public List<Layer> Layers;

        private Vector2 speed = new Vector2();
        /// <summary>
        /// Scratch vectors kept as fields: moveMobilePlatforms overwrites rot, rog, orgPos and sp
        /// for each item it steps, so their values carry over from one item, and one call, to the
        /// next.
        /// </summary>
        private Vector2 rot;
        private Vector2 rog;
        /// <summary>
        /// Holds the rotationOrigin of the last rotating-fixed item processed; moveMobilePlatforms
        /// reads it before rewriting it, so a reset position comes from the previous such item or
        /// call.
        /// </summary>
        private Vector2 orgPos;
        private Vector2 sp;
        private Vector2 sourcePos;
        private Vector2 limitSource;
        private Vector2 limitDest;

        /// <summary>
        /// Level-wide properties from the XML. Each item also has its own dictionary, whose keys
        /// act as flags by presence and whose values hold parameters read by FromFile and
        /// SetMobilePlatforms.
        /// </summary>
        public SerializableDictionary CustomProperties;

        // i have to save differentplatforms for
        // different levels
        public int number;

        /// <summary>
        /// Cleared at the start of each updateOffingPlatforms call on levels 2, 3 and 6, and set
        /// only when a switch on level 3 activates a switch-bound item. On other levels this class
        /// leaves it at its last value.
        /// </summary>
        public bool shakeCamera;

        // keeps all the mobile ground tiles
        List<GroundTile> mobGround;

        // keeps all the sliding ground tiles
        List<GroundTile> slideGround;

        // keeps all the ground tiles that block upwards
        List<GroundTile> blockUpItems;

        // keeps all the mobile items
        List<Item> mobItems;

        // keeps all the switch items
        List<Item> switchItems;

        // keeps all the items that go off when touched
        List<Item> offItems;

        // keeps all the sliding platforms for levels 2, 3, 6
        List<Item> slideItems;
        
        #endregion
        
        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Level"/> class.
        /// </summary>
        public Level()
        {
            // XmlSerializer runs this constructor before applying the file's values. Anything the
            // XML leaves out keeps these defaults, and the private lists, which are not
            // serialized, always exist for SetMobilePlatforms.
            Visible = true;
            Layers = new List<Layer>();
            CustomProperties = new SerializableDictionary();
            mobGround = new List<GroundTile>();
            blockUpItems = new List<GroundTile>();
            slideGround = new List<GroundTile>();
            mobItems = new List<Item>();
            switchItems = new List<Item>();
            offItems = new List<Item>();
            slideItems = new List<Item>();
        }

        /// <summary>
        /// Unloads the content for the items
        /// </summary>
        public void UnloadContent()
        {
            foreach (Layer l in Layers)
            {
                foreach (Item i in l.Items)
                {
                    if (i is TextureItem)
                    {
                        if (i.texture != null)
                        {
                            // Several items can share one Texture2D through the load cache in
                            // FromFile. The IsDisposed check stops a texture from being disposed a
                            // second time when a later item points to it, and the reference is
                            // dropped either way.
                            if (!i.texture.IsDisposed)
                                i.texture.Dispose();
                            i.texture = null;
                        }
                    }

                    // Every item's property dictionary is emptied and dropped, whatever the item
                    // type, so the key lookups used by update and draw code no longer work on
                    // these items.
                    i.CustomProperties.Clear();
                    i.CustomProperties = null;
                }
            }

            CustomProperties.Clear();
            CustomProperties = null;

            // Once these lists and Layers are null, any other method that walks them throws, so
            // the instance must not be used after unloading.
            mobGround = null;

            slideGround = null;

            mobItems = null;

            switchItems = null;

            offItems = null;

            slideItems = null;
            
            Layers = null;

            blockUpItems = null;
        }

        #endregion

        #region Load a Level

        /// <summary>
        /// Populates a new Level from file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public static Level FromFile(string filename, int number, ContentManager cm, GraphicsDevice graphics, 
            ref GroundTile[] groundsWalls, ref GroundTile[] grounds, 
            ref GroundTile[] groundsHalf1, ref GroundTile[] groundsHalf2,
            ScreenManager scr, SpriteFont spriteFont)
        {
            // Collects the segments of every PathItem on every layer in load order. A segment's
            // position in this list equals its index, and the chaining below relies on that.
            List<GroundTile> layerGround = new List<GroundTile>(1000);

            // TitleContainer opens the file relative to the title's content location.
            Stream fs = TitleContainer.OpenStream(filename);

            string errore = "";

            Level level = new Level();

            XmlSerializer serializer;

            // If the XML cannot be read, the exception is swallowed and level stays the empty
            // instance created above. The loops below then do nothing, and all four ref arrays
            // come back empty.
            try
            {
                serializer = new XmlSerializer(typeof(Level));
                level = (Level)serializer.Deserialize(fs);
            }
            catch (Exception ex)
            {
                for (Exception inner = ex.InnerException; null != inner; inner = inner.InnerException)
                {
                    errore = errore + ex.InnerException;
                }
            }

            // The stream is closed after deserialization whether it succeeded or not, since the
            // catch does not leave the method.
            fs.Close();
            fs.Dispose();
            fs = null;

            serializer = null;

            // Texture cache with one entry per asset name, so items that share an asset reuse one
            // texture instead of loading it again. nomeETexture is a struct, so each Add stores a
            // copy of nT, and fields a later branch does not overwrite carry over from the
            // previous entry.
            List<nomeETexture> listTex = new List<nomeETexture>();
            nomeETexture nT = new nomeETexture();

            listTex.Clear();

            // Index of the last segment added to layerGround. It starts at -1 so the first segment
            // gets index 0.
            int contatoreSegmenti = -1;

            // A temporary SpriteBatch draws one loading frame before the blocking load below,
            // because nothing else is drawn until FromFile returns.
            SpriteBatch l_spriteBatch = new SpriteBatch(graphics);

            Vector2 loadingPos0 = new Vector2(450f, 383f);
            Vector2 loadingPos1 = new Vector2(725f, 383f);
            Vector2 spPos = new Vector2(595f, 343f);

            Vector2 rot;

            // Counts items across all layers for the loading message, Hero included. The load loop
            // decrements it per item, but it is not shown again.
            int itemNumero = 0;

            level.Layers.ForEach(delegate(Layer bg)
            {
                // Built before any item is loaded, from key presence alone. These lists hold the
                // same item objects as Items, so later changes to an item show in both.
                bg.ItemsFront = bg.Items.Where(i => i.CustomProperties.ContainsKey("isInFront")).ToList();
                bg.ItemsLight = bg.Items.Where(i => i.CustomProperties.ContainsKey("isLightEffected")).ToList();
            });


            level.Layers.ForEach(delegate(Layer bg)
            {
                bg.Items.ForEach(delegate(Item item)
                {
                    itemNumero++;
                });
            });

            // Clear paints the frame black, and Present shows this single frame at once instead of
            // waiting for the game loop.
            l_spriteBatch.Begin();
            graphics.Clear(Color.Black);
            l_spriteBatch.DrawString(spriteFont, "Loading ...", spPos, Color.White);
            l_spriteBatch.DrawString(spriteFont, "Loading BackGround ("+ 
                itemNumero.ToString() + " files)", loadingPos0, Color.White);
            l_spriteBatch.End();
            graphics.Present();

            // Loads the level
            level.Layers.ForEach(delegate(Layer bg)
            {
                // Each layer receives the number argument, but the level's own number field is not
                // assigned here. It must come from the XML or be set by the caller before the
                // per-frame methods compare it.
                bg.level = number;

                // The length check keeps Substring from throwing on names shorter than five
                // characters. A name starting with "alpha" in any case, such as "AlphaFog", marks
                // the layer for the alpha draw methods.
                if (bg.Name.Length >= 5)
                    if (bg.Name.Substring(0, 5).ToUpper() == "ALPHA")
                        bg.mustDrawAlpha = true;

                bg.Items.ForEach(delegate(Item item)
                {
                    // xr is the cache key under which this item's texture is looked up and stored.
                    string xr = item.asset_name;
                    itemNumero--;
                    
                    // KANDAR
                    if (item.Name != "Hero")
                    {
                        // Items named "Hero" are skipped entirely: no properties are applied, no
                        // texture is loaded and no collision segments come from them.
                        item.CustomProperties.RestoreItemAssociations(level);

                        if (item is TextureItem)
                        {
                            // Key presence alone sets these flags, and the stored value is
                            // ignored. lightLevel is the exception: its value must parse as an
                            // integer, or int.Parse throws.
                            if (item.CustomProperties.ContainsKey("isLightEffected"))
                                item.isLightEffected = true;

                            if (item.CustomProperties.ContainsKey("isInFront"))
                                item.isInFront = true;

                            if (item.CustomProperties.ContainsKey("blinkColor"))
                                item.blinkColor = true;

                            if (item.CustomProperties.ContainsKey("lightLevel"))
                                item.lightLevel = int.Parse(item.CustomProperties["lightLevel"].value.ToString());
                        }

                        // These apply to every item type, PathItem included. The directions value
                        // must be a boxed Vector2, or the cast throws.
                        if (item.CustomProperties.ContainsKey("isMoving"))
                            item.isMoving = true;

                        if (item.CustomProperties.ContainsKey("directions"))
                            item.direction = (Vector2)item.CustomProperties["directions"].value;

                        // Red and blue of the stored tint are swapped, so a loaded (R 10, G 20, B
                        // 30) becomes (R 30, G 20, B 10). cl is a copy, so the second assignment
                        // still reads the original red.
                        Color cl = item.TintColor;
                        item.TintColor.R = cl.B;
                        item.TintColor.B = cl.R;

                        // if it's the first loading i load all the images
                        // and save to the List their asset name and texture
                        if (listTex.Count == 0)
                        {
                            // The first item reaching this point loads through the ContentManager
                            // and seeds the cache with its asset name, texture and flags.
                            item.load(cm, graphics, number);

                            nT.nome = xr;
                            nT.txtr = item.texture;
                            nT.isFlippingOnDir = item.isFlippingOnDir;
                            nT.isMoving = item.isMoving;

                            // For an animated asset, the Animation object is cached too, so later
                            // items with the same name can share it.
                            if (item.isAnimated)
                            {
                                nT.isAnimated = true;
                                nT.txtr = item.texture;
                                nT.animation = item.textureAnimation;
                            }

                            listTex.Add(nT);
                        }
                        else
                        {
                            // The search does not stop at the first match. Entries are only added
                            // on a miss, though, so each asset name appears at most once.
                            bool alreadyLoaded = false;

                            // check if it's already loaded
                            for (int z = 0; z < listTex.Count; z++)
                            {
                                // if we already loaded the needed texture i assign it to the current item
                                if (listTex[z].nome == xr)
                                {
                                    // On a hit for an animated asset, the item shares the cached
                                    // texture and the very same Animation object through its
                                    // sprite. Only items with animationFrameTime get their own
                                    // Animation, built from the shared texture with that vector's
                                    // X and true as arguments.
                                    if (listTex[z].isAnimated)
                                    {
                                        item.isAnimated = true;
                                        item.texture = listTex[z].txtr;
                                        item.sprite.Animation = listTex[z].animation;
                                        item.isFlippingOnDir = listTex[z].isFlippingOnDir;

                                        // resetting the animation frame time
                                        if (item.CustomProperties.ContainsKey("animationFrameTime"))
                                        {
                                            Vector2 speed = (Vector2)item.CustomProperties["animationFrameTime"].value;
                                            item.textureAnimation = new Animation(item.texture, speed.X, true);
                                        }
                                    }
                                    else
                                    {
                                        // On a hit for a non-animated asset, the item is loaded
                                        // from the cached texture instead of through the content
                                        // pipeline.
                                        item.load(listTex[z].txtr);
                                    }

                                    // Items with isAnimatedOnceTouch or slidingGround also get a
                                    // full load through the ContentManager, even on a cache hit,
                                    // on top of the shared setup above.
                                    if (item.CustomProperties.ContainsKey("isAnimatedOnceTouch") ||
                                        item.CustomProperties.ContainsKey("slidingGround"))
                                        // in this case i need a new item for collision or update methods
                                        item.load(cm, graphics, number);

                                    // if the object is mobile. do not know why i need to update this
                                    // property to allow movement on the mobile platforms
                                    if (item.CustomProperties.ContainsKey("isMoving"))
                                        item.isMoving = true;

                                    // if the object is floating we need to update some variables
                                    if (item.CustomProperties.ContainsKey("isFloating"))
                                    {
                                        // Floating setup on a cache hit: speed starts at the top
                                        // value minMaxFloatSpeed.Y, with step 1.05 and direction
                                        // -1. minMaxFloatSpeed must be present whenever isFloating
                                        // is. The item branch of moveMobilePlatforms then works
                                        // from these values.
                                        item.isFloating = true;
                                        item.floatStep = 1.05f;
                                        item.floatDirY = -1;
                                        item.isFloating = true;
                                        item.minMaxFloatSpeed = (Vector2)item.CustomProperties["minMaxFloatSpeed"].value;
                                        item.floatSpeed = item.minMaxFloatSpeed.Y;
                                    }

                                    // yes, i've already loaded that texture
                                    alreadyLoaded = true;
                                }
                            }

                            // Cache miss: the item is loaded from content and a new entry is
                            // recorded. posToTouch and lenght are read only on this path.
                            if (!alreadyLoaded)
                            {
                                item.load(cm, graphics, number);

                                // i need this to make thunders disappear
                                if (item.CustomProperties.ContainsKey("posToTouch"))
                                    item.posToTouch = (Vector2)item.CustomProperties["posToTouch"].value;

                                // used to reset the lenght of the thunders
                                // in the seventh level. i need this value for
                                // placing thunders at load and at the second round
                                if (item.CustomProperties.ContainsKey("lenght"))
                                    item.lenght = int.Parse(item.CustomProperties["lenght"].value.ToString());


                                // i need this texture
                                nT.nome = xr;
                                // isAnimated is reset because nT may still hold true from the
                                // previous entry. animation is not reset, but the lookup above
                                // reads it only when isAnimated is true.
                                nT.isAnimated = false;
                                nT.txtr = item.texture;
                                nT.isFlippingOnDir = item.isFlippingOnDir;
                                nT.isMoving = item.isMoving;

                                if (item is TextureItem)
                                {
                                    if (item.CustomProperties.ContainsKey("isLightEffected"))
                                        nT.isLightEffected = true;

                                    if (item.CustomProperties.ContainsKey("isInFront"))
                                        nT.isInFront = false;

                                    if (item.CustomProperties.ContainsKey("isMoving"))
                                        item.isMoving = true;
                                }

                                if (item.isAnimated)
                                {
                                    nT.isAnimated = true;
                                    nT.txtr = item.texture;
                                    nT.animation = item.textureAnimation;
                                }

                                listTex.Add(nT);
                            }
                        }

                        // IF NEXT ITEM ADD TO LEVEL BG OR TO COLLISION

                        if (item is PathItem)
                        {
                            // A path with n points becomes n-1 chained segments. With points P0,
                            // P1, P2: at i=0, segment 0 is added sitting on P0. At i=1, its pointB
                            // becomes P1 and segment 1 starts at P1. At i=2, segment 1 ends at P2,
                            // and the counter steps back to 1 so the next path continues at 2. A
                            // one-point path yields one zero-length segment.
                            PathItem l = (PathItem)item;

                            for (int i = 0; i < l.LocalPoints.Length; i++)
                            {
                                // A new tile is built for every point. The tile for the last point
                                // only receives its properties and is then dropped.
                                GroundTile gr = new GroundTile();
                                // The pre-increment gives gr the index it will have in layerGround
                                // if it is added.
                                gr.index = ++contatoreSegmenti;

                                // isOffWhenTouch also requires posToTouch. Every property read
                                // below through a cast needs that key present, holding a boxed
                                // Vector2, or the lookup or cast fails.
                                if (item.CustomProperties.ContainsKey("isOffWhenTouch"))
                                {
                                    gr.isOffOnTouch = true;
                                    gr.posToTouch = (Vector2)item.CustomProperties["posToTouch"].value;
                                }

                                // DO NOT BLOCK JUMP
                                if (item.CustomProperties.ContainsKey("notBlockJump"))
                                {
                                    gr.notBlockJump = true;
                                }
                                
                                // CANNOT WALK
                                if (item.CustomProperties.ContainsKey("cannotWalk"))
                                {
                                    gr.cannotWalk = true;
                                }

                                // KILLS PLAYER
                                if (item.CustomProperties.ContainsKey("killsPlayer"))
                                {
                                    gr.isKillingPlayer = true;
                                }
                                
                                // MOVING PLAYER
                                if (item.CustomProperties.ContainsKey("isMovingPlayer"))
                                {
                                    // isMovingPlayer also requires a movingSpeed entry.
                                    gr.isMovingPlayer = true;
                                    gr.movingPlayerSpeed = (Vector2)item.CustomProperties["movingSpeed"].value;
                                }
                                
                                // ANIMATIONS ITEMS ON OFF
                                if (item.CustomProperties.ContainsKey("SlideIndex"))
                                {
                                    // slideIndex pairs this tile with slide items that have the
                                    // same slideIndex; updateOffingPlatforms then toggles the
                                    // tile's isOff from their animation frame.
                                    gr.isSliding = true;
                                    gr.slideIndex = int.Parse(item.CustomProperties["SlideIndex"].value.ToString());
                                }

                                // if false go thourgh
                                gr.blocksLeft = false;
                                // Side blocking defaults to off, so a segment can be passed
                                // sideways unless blocksLeft or blocksRight is present.
                                gr.blocksRight = false;

                                if (item.CustomProperties.ContainsKey("blocksLeft"))
                                {
                                    gr.blocksLeft = true;
                                }

                                if (item.CustomProperties.ContainsKey("blocksRight"))
                                {
                                    gr.blocksRight = true;
                                }

                                if (item.CustomProperties.ContainsKey("blocksWeapon"))
                                {
                                    // Tiles marked blocksWeapon are also copied into groundsWalls
                                    // after the load.
                                    gr.blocksWeapon = true;
                                }

                                if (item.CustomProperties.ContainsKey("isActivated"))
                                {
                                    // The presence of isActivated marks the tile as starting
                                    // inactive, waiting for a switch whose toSwitch matches its
                                    // switchIndex.
                                    gr.isActivated = false;
                                }

                                if (item.CustomProperties.ContainsKey("switchIndex"))
                                {
                                    // Convert.ToInt32 accepts any convertible value here, so a
                                    // stored "3" and a stored 3 both give 3.
                                    gr.switchIndex = Convert.ToInt32(item.CustomProperties["switchIndex"].value);
                                }

                                if (item.CustomProperties.ContainsKey("isMoving"))
                                {
                                    // Moving tiles need sourcePos, limitSource, limitDest, speed
                                    // and directions together. stopPoint is optional, and a zero
                                    // vector means no stop in moveMobilePlatforms.
                                    gr.isMoving = true;
                                    gr.Position = item.Position;
                                    gr.sourcePos = (Vector2)item.CustomProperties["sourcePos"].value;
                                    gr.limitSource = (Vector2)item.CustomProperties["limitSource"].value;
                                    gr.limitDest = (Vector2)item.CustomProperties["limitDest"].value;
                                    gr.speed = (Vector2)item.CustomProperties["speed"].value;
                                    gr.direction = (Vector2)item.CustomProperties["directions"].value;

                                    if (item.CustomProperties.ContainsKey("stopPoint"))
                                        gr.posToStopWhileMoving = (Vector2)item.CustomProperties["stopPoint"].value;
                                }

                                if (item.CustomProperties.ContainsKey("isRotating"))
                                {
                                    // rotationAngle is stored as a Vector2, and only its X is used
                                    // as the angle. rotationOrigin must also exist, and the fixed
                                    // rotation below needs rotationPoint as well.
                                    gr.isRotating = true;
                                    gr.Position = item.Position;
                                    rot = (Vector2)item.CustomProperties["rotationAngle"].value;
                                    gr.rotationAngle = rot.X;
                                    gr.rotationOrigin = (Vector2)item.CustomProperties["rotationOrigin"].value;
                                }
                                
                                if (item.CustomProperties.ContainsKey("blocksUp"))
                                {
                                    gr.blocksUp = true;
                                    gr.Position = item.Position;
                                }

                                if (item.CustomProperties.ContainsKey("isRotatingFixed"))
                                {
                                    gr.isRotatingFixed = true;
                                    gr.Position = item.Position;
                                    rot = (Vector2)item.CustomProperties["rotationAngle"].value;
                                    gr.rotationAngle = rot.X;
                                    gr.rotationOrigin = (Vector2)item.CustomProperties["rotationOrigin"].value;
                                    gr.pointRotation = (Vector2)item.CustomProperties["rotationPoint"].value;
                                }

                                // if true slowing down kandar
                                if (item.CustomProperties.ContainsKey("isSlowing"))
                                {
                                    gr.isSlowing = true;
                                }

                                if (item.CustomProperties.ContainsKey("isFloating"))
                                {
                                    // Same floating setup as for items: speed starts at
                                    // minMaxFloatSpeed.Y, with step 1.05 and direction -1.
                                    gr.floatStep = 1.05f;
                                    gr.floatDirY = -1;
                                    gr.isFloating = true;
                                    gr.minMaxFloatSpeed = (Vector2)item.CustomProperties["minMaxFloatSpeed"].value;
                                    gr.floatSpeed = gr.minMaxFloatSpeed.Y;
                                }

                                if (item.CustomProperties.ContainsKey("noShadow"))
                                    gr.drawShadow = false;

                                // SETTING SEGMENT POINTS

                                // if it's the first point of the shape
                                if (i == 0)
                                {
                                    // The first point opens a segment with both ends on it and
                                    // marks it first; the next point fills in its pointB.
                                    // LocalPoints are relative to the path, so adding Position
                                    // gives level coordinates.
                                    gr.pointA = l.LocalPoints[i] + l.Position;
                                    gr.pointB = l.LocalPoints[i] + l.Position;
                                    gr.isFirstSegment = true;

                                    // add the new segment
                                    layerGround.Add(gr);
                                }
                                // sceond point but it is not a closed shape
                                else
                                {
                                    // connecting the previous segment to the current point
                                    layerGround[contatoreSegmenti - 1].pointB = l.LocalPoints[i] + l.Position;

                                    // if it's not the last point of the shpe
                                    // i need to add another segment
                                    if (i < l.LocalPoints.Length - 1)
                                    {
                                        // The previous segment, at contatoreSegmenti - 1 because
                                        // the counter was already raised for this point, has just
                                        // been closed. The new segment opens here and takes over
                                        // the last-segment flag from it.
                                        gr.pointA = l.LocalPoints[i] + l.Position;
                                        gr.pointB = l.LocalPoints[i] + l.Position;
                                        gr.isLastSegment = true;
                                        layerGround[contatoreSegmenti - 1].isLastSegment = false;

                                        // add the new segment
                                        layerGround.Add(gr);
                                    }
                                        
                                    // if it is the last point no new segment is needed
                                    else
                                        contatoreSegmenti--;
                                }
                            }
                        }

                        // RECTANGLES CAN BE COLLISION BUT THEY ARE NOT ADDED TO COLLISION

                        // if it is a rectable it has be added to level but is not collision
                        else if (item is RectangleItem)
                        {
                            // Rectangle items stay in the level for drawing but produce no
                            // collision segments.
                            RectangleItem rect = (RectangleItem)item;
                        }

                        // for safe
                        else
                        {
                        }
                    }
                });
            });

            // re-index all ground tile sections and save original positions
            Dictionary<GroundTile, Vector2> holder = new Dictionary<GroundTile, Vector2>();

            // Renumbers the segments 0..n-1 in list order. UpdateOrigin runs once per tile, only
            // after every segment has its final end points.
            int here = 0;
            foreach (GroundTile item in layerGround)
            {
                item.index = here;
                here++;

                holder.Add(item, item.pointA);
                item.UpdateOrigin();
            }

            List<GroundTile> converted = new List<GroundTile>(100);

            // groundsWalls holds only tiles with blocksWeapon, while grounds holds every tile. All
            // the ref arrays share the same tile objects, so a change to a tile shows in every
            // array that holds it.
            converted = layerGround.Where(it => ( (it.blocksWeapon == true) ) ).ToList();
            groundsWalls = converted.ToArray();

            grounds = layerGround.ToArray();

            #region BUGFIX FOR LEVEL 1

            // X values where the segment list is split into two halves. Level 2 uses its own pair,
            // and every other level uses the first pair.
            int minLevEdge = 7800;
            int maxLevEdge = 7100;

            // level 2 has different numbers for the edges
            if (number == 2)
            {
                minLevEdge = 6436;
                maxLevEdge = 6236;
            }

            // returns only the points that belong to the part
            // that is before the division of the track

            groundsHalf1 = layerGround.Where(it => it.pointB.X <= minLevEdge).ToArray();
            // groundsHalf1 takes segments ending at or before minLevEdge, and groundsHalf2 those
            // starting at or after maxLevEdge. Since maxLevEdge is below minLevEdge, on level 1 a
            // segment from X 7200 to 7500 lands in both halves, while one from 7000 to 7900 lands
            // in neither.
            groundsHalf2 = layerGround.Where(it => it.pointA.X >= maxLevEdge).ToArray();

            // On levels 2, 3 and 6, each half is renumbered from 0. With 40 tiles in groundsHalf1,
            // those get 0..39, and groundsHalf2 starts again at 0 through here -
            // groundsHalf1.Length. A tile in both halves keeps the index from the second loop.
            if (number == 2 || number == 3 || number == 6)
            {
                here = 0;
                foreach (GroundTile item in groundsHalf1)
                {
                    item.index = here;
                    here++;
                }
                foreach (GroundTile item in groundsHalf2)
                {
                    item.index = here - groundsHalf1.Length;
                    here++;
                }
            }

            #endregion



            // free memory
            layerGround = null;
            converted = null;
            holder = null;

            // On a read failure, this is the empty level created before deserialization.
            return level;
        }

        /// <summary>
        /// Initializes a level to get a List of every mobile platform
        /// </summary>
        /// <param name="level">The level to be loaded from file</param>
        /// <param name="grounds">The list wehere to save mobile platforms</param>
        public void SetMobilePlatforms(Level level, ref GroundTile[] grounds)
        {
            // Must run after FromFile on the instance it returned, with the grounds array it
            // filled. The item lists are cleared, and the tile lists are rebuilt from that array,
            // so they hold the same tile objects as the arrays from FromFile.
            mobGround.Clear();
            mobItems.Clear();
            switchItems.Clear();
            slideItems.Clear();
            blockUpItems.Clear();

            // i need these for speed level
            mobGround = grounds.Where(it => (it.isMoving == true ||
                it.isFloating == true || it.isRotating == true || it.isRotatingFixed == true)).ToList();

            // needed for level 2
            slideGround = grounds.Where(it => it.isSliding == true).ToList();

            // needed for level 6
            blockUpItems = grounds.Where(it => it.blocksUp == true).ToList();

            // Only non-path items go into the item lists, since path items act through their
            // segments in grounds. One item can land in several lists, such as a moving switch.
            foreach (Layer bg in Layers)
            {
                foreach (Item item in bg.Items)
                {
                    // Items that move, rotate, rotate in place or float go to mobItems. Their
                    // movement values are copied from properties to fields only where present;
                    // unlike the tile branch in FromFile, missing keys are skipped.
                    if (!(item is PathItem) && (item.CustomProperties.ContainsKey("isMoving") ||
                            item.CustomProperties.ContainsKey("isRotating") || item.CustomProperties.ContainsKey("isRotatingFixed")
                            || item.CustomProperties.ContainsKey("isFloating")))
                    {
                        mobItems.Add(item);

                        // rotationAngle is kept whole as rotationVector, and moveMobilePlatforms
                        // uses its X as the angle step per call.
                        if (item.CustomProperties.ContainsKey("rotationAngle"))
                            item.rotationVector = (Vector2)item.CustomProperties["rotationAngle"].value;

                        if (item.CustomProperties.ContainsKey("isFloating"))
                            item.isFloating = true;

                        if (item.CustomProperties.ContainsKey("isRotatingFixed"))
                            item.isRotatingFixed = true;

                        if (item.CustomProperties.ContainsKey("isRotating"))
                            item.isRotating = true;

                        if (item.CustomProperties.ContainsKey("isFloating"))
                            item.isFloating = true;

                        if (item.CustomProperties.ContainsKey("minMaxFloatSpeed"))
                            item.minMaxFloatSpeed = (Vector2)item.CustomProperties["minMaxFloatSpeed"].value;

                        if (item.CustomProperties.ContainsKey("rotationOrigin"))
                            item.rotationOrigin = (Vector2)item.CustomProperties["rotationOrigin"].value;

                        if (item.CustomProperties.ContainsKey("originalPosition"))
                            item.originalPosition = (Vector2)item.CustomProperties["originalPosition"].value;

                        if (item.CustomProperties.ContainsKey("stopPoint"))
                            item.stopPoint = (Vector2)item.CustomProperties["stopPoint"].value;

                        if (item.CustomProperties.ContainsKey("sourcePos"))
                            item.sourcePos = (Vector2)item.CustomProperties["sourcePos"].value;

                        if (item.CustomProperties.ContainsKey("limitSource"))
                            item.limitSource = (Vector2)item.CustomProperties["limitSource"].value;

                        if (item.CustomProperties.ContainsKey("limitDest"))
                            item.limitDest = (Vector2)item.CustomProperties["limitDest"].value;

                        if (item.CustomProperties.ContainsKey("speed"))
                            item.speed = (Vector2)item.CustomProperties["speed"].value;

                        if (item.CustomProperties.ContainsKey("rotationPoint"))
                        {
                            // The first rotationPoint is saved so that a rotating-fixed item can
                            // return to it after a full turn.
                            item.rotationPoint = (Vector2)item.CustomProperties["rotationPoint"].value;
                            item.originalRotationPoint = item.rotationPoint;
                        }

                        // As with tiles, the presence of isActivated means the item starts
                        // inactive until its switch is touched.
                        if (item.CustomProperties.ContainsKey("isActivated"))
                            item.isActivated = false;
                    }

                    if (!(item is PathItem) && item.CustomProperties.ContainsKey("isSwitch"))
                    {
                        // Margins and dimensions are truncated to whole numbers by the int casts,
                        // so 2.9 becomes 2.
                        if (item.CustomProperties.ContainsKey("switchMargins"))
                        {
                            Vector2 rot0 = (Vector2)item.CustomProperties["switchMargins"].value;
                            item.switchMarginX = (int)rot0.X;
                            item.switchMarginY = (int)rot0.Y;
                        }

                        if (item.CustomProperties.ContainsKey("switchDimensions"))
                        {
                            Vector2 rot0 = (Vector2)item.CustomProperties["switchDimensions"].value;
                            item.switchWidth = (int)rot0.X;
                            item.switchHeight = (int)rot0.Y;
                        }
                        
                        switchItems.Add(item);
                    }

                    // Items with isOffWhenTouch start going off once their boxToTouch meets the
                    // hit box in updateOffingPlatforms.
                    if (!(item is PathItem) && item.CustomProperties.ContainsKey("isOffWhenTouch"))
                        offItems.Add(item);

                    if (!(item is PathItem) && item.CustomProperties.ContainsKey("slidingGround"))
                        slideItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Draws the Light of the level
        /// </summary>
        public void drawLights(SpriteBatch sb, AlphaTestEffect alphaEffect, bool bFront, GameTime gt, Vector2 kandarPos)
        {
            // Every layer draws its lights, and bFront is passed through unchanged.
            if (!Visible)
                return;

            foreach (Layer l in Layers)
            {
                l.drawLights(sb, alphaEffect, bFront, gt, kandarPos);
            }
        }

        /// <summary>
        /// Draws the alpha stuff of the background
        /// </summary>
        public void drawAlpha(SpriteBatch sb, GameTime gt, Vector2 kandarPos)
        {
            if (!Visible)
                return;

            for (int i = 0; i < Layers.Count; i++)
            {
                // Only alpha layers with ScrollSpeed.X below 1 are drawn here. drawAlphaFront
                // takes those at 1 or above, so each alpha layer is drawn by exactly one of the
                // two.
                if ((Layers[i].mustDrawAlpha == true) && (Layers[i].ScrollSpeed.X < 1.0f))
                    Layers[i].drawAlpha(sb, gt, kandarPos);
            }
        }

        /// <summary>
        /// Draws the alpha stuff of the foreground
        /// </summary>
        public void drawAlphaFront(SpriteBatch sb, GameTime gt, Vector2 kandarPos)
        {
            if (!Visible)
                return;

            for (int i = 0; i < Layers.Count; i++)
            {
                if ((Layers[i].mustDrawAlpha == true) && (Layers[i].ScrollSpeed.X >= 1.0f))
                    Layers[i].drawAlpha(sb, gt, kandarPos);
            }
        }

        /// <summary>
        /// Resets all platforms in the current level
        /// </summary>
        public void resetPlatforms()
        {
            // reset all switches
            foreach (Item it in switchItems)
            {
                // Switches lose their going-off and animated state, so they can be triggered
                // again.
                it.isGoingOff = false;
                it.isAnimated = false;
            }

            // reseting mobile platforms for movings
            foreach (Item it in mobItems)
            {
                // Every moving item is first made active. Items tied to a switch are made inactive
                // again below, so that later check decides for them.
                it.isActivated = true;

                // On level 5, items also get direction (-1, -1) and return to sourcePos when that
                // key exists.
                if (number == 5)
                {
                    it.direction.X = -1;
                    it.direction.Y = -1;

                    if (it.CustomProperties.ContainsKey("sourcePos"))
                        it.Position = (Vector2)it.CustomProperties["sourcePos"].value;
                }

                // if has switchIndexes
                if (it.CustomProperties.ContainsKey("switchIndex"))
                {
                    it.isActivated = false;

                    if (it.CustomProperties.ContainsKey("sourcePos"))
                        it.Position = (Vector2)it.CustomProperties["sourcePos"].value;

                    // reset the movement of the item by switches
                    it.sprite.FrameIndex = 0;
                }
            }

            float newX;
            float newY;

            // reseting mobile platforms for movings
            foreach (GroundTile it in mobGround)
            {
                if (number == 5)
                {
                    it.direction.X = -1;
                    it.direction.Y = -1;

                    it.counterX = 0;
                    it.counterY = 0;

                    // Moves the segment back so pointA sits on originA, keeping its length and
                    // direction. With pointA (100, 50), pointB (160, 50) and originA (40, 50), the
                    // offset is (60, 0), so pointB ends at (100, 50).
                    newX = it.pointB.X - it.pointA.X;
                    newY = it.pointB.Y - it.pointA.Y;

                    it.pointA = it.originA;
                    it.pointB.X = it.pointA.X + newX;
                    it.pointB.Y = it.pointA.Y + newY;

                    it.isActivated = true;
                    it.isMoving = true;
                }

                // Switch-bound tiles (switchIndex other than -99) that were activated go back,
                // inactive, to originA, and move again once their switch is hit; inactive ones
                // stay where they are. On level 5 the block above activates every such tile, so
                // each ends here reset and inactive.
                if (it.switchIndex != -99)
                {
                    if (it.isActivated == true)
                    {
                        it.isActivated = false;
                        it.isMoving = true;

                        it.counterX = 0;
                        it.counterY = 0;

                        newX = it.pointB.X - it.pointA.X;
                        newY = it.pointB.Y - it.pointA.Y;

                        it.pointA = it.originA;
                        it.pointB.X = it.pointA.X + newX;
                        it.pointB.Y = it.pointA.Y + newY;
                    }
                }

                if ((it.isOff == true) && (it.isOffOnTouch == false))
                    it.isOff = true;
            }
        }

        #endregion

        #region Update the Level

        /// <summary>
        /// Used to update the mobile platforms
        /// </summary>
        /// <param name="kandarHitBox">Kandar's Hit Box</param>
        public void updateOffingPlatforms(Rectangle kandarHitBox)
        {
            // updates only if current level is 2(slide), 3(dark) or 6(drill)
            if (number != 2 && number != 3 && number != 6)
                return;

            // Only levels 2, 3 and 6 reach this point, judged by the level's number field.
            shakeCamera = false;

            // used to check the animations on-off
            for (int item = 0; item < slideItems.Count; item++)
            {
                // A slide tile is solid (isOff false) only while the matching slide item's frame
                // is between animationFrameToStop and two frames after it. With
                // animationFrameToStop 5, frames 5, 6 and 7 keep it solid and any other frame
                // turns it off. When several slide items share one index, the last one in
                // slideItems decides.
                for (int grounds = 0; grounds < slideGround.Count; grounds++)
                {
                    if (slideGround[grounds].slideIndex == slideItems[item].slideIndex)
                    {
                        if (slideItems[item].sprite.FrameIndex >= slideItems[item].animationFrameToStop &&
                            slideItems[item].sprite.FrameIndex <= slideItems[item].animationFrameToStop+2)
                        {
                            slideGround[grounds].isOff = false;
                        }
                        else
                            slideGround[grounds].isOff = true;
                    }
                }
            }

            // used to check if the switches have been touched
            for (int switcs = 0; switcs < switchItems.Count; switcs++)
            {
                // Runs on every frame the hit box overlaps a switch, and toSwitch must be present
                // and convertible to an int. Activation only changes items and tiles that are
                // still inactive, so holding the switch adds nothing after the first frame.
                if (kandarHitBox.Intersects(switchItems[switcs].switchToTouch))
                {
                    int levSwitch = Convert.ToInt32(switchItems[switcs].CustomProperties["toSwitch"].value);

                    switchItems[switcs].isGoingOff = true;

                    // only for level 2
                    switchItems[switcs].isAnimated = true;
                    switchItems[switcs].isAnimatedOnceTouch = true;
                    
                    for (int items = 0; items < mobItems.Count; items++)
                        if (mobItems[items].CustomProperties.ContainsKey("switchIndex"))
                        {
                            if (Convert.ToInt32(mobItems[items].CustomProperties["switchIndex"].value) == levSwitch &&
                                mobItems[items].isActivated == false)
                            {
                                mobItems[items].isActivated = true;

                                // SHAKE THE SCREEN IF THE SWITCH IS SHACKING

                                if (number == 3)
                                    shakeCamera = true;
                            }
                        }

                    for (int items = 0; items < mobGround.Count; items++)
                    {
                        if (mobGround[items].switchIndex == levSwitch &&
                            mobGround[items].isActivated == false)
                            mobGround[items].isActivated = true;
                    }
                }
            }
            
            // used to check if sliding platforms pass trought some points
            for (int off = 0; off < offItems.Count; off++)
            {
                // A vanishing item is armed only once. After isGoingOff is set, or once it is off,
                // its box is no longer tested.
                if (offItems[off].isOff == false && offItems[off].isGoingOff == false)
                {
                    if (kandarHitBox.Intersects(offItems[off].boxToTouch))
                        offItems[off].isGoingOff = true;
                }
            }
        }

        /// <summary>
        /// Used to update the mobile platform movements of the level
        /// </summary>
        /// <param name="sb">A SpriteBatch used for drawing the helpers</param>
        /// <param name="elapsed">Elapsed game Time</param>
        public void moveMobilePlatforms(SpriteBatch sb, float elapsed)
        {
            // RUINS SHOULD NOT BE MOVING
            if (number == 1)
                return;

            // Tiles move, rotate and float through their own methods using elapsed, and more than
            // one of these can apply to the same tile in one call.
            foreach (GroundTile item in mobGround)
            {
                if (item.isMoving == true)
                    item.Move(elapsed);

                // for levels different from level 5
                if (item.isRotating == true || item.isRotatingFixed == true)
                    item.Rotate(elapsed, item.rotationAngle);

                if (item.isFloating == true)
                    item.Float(elapsed);

                // A zero posToStopWhileMoving means no stop point. Movement stops once pointA
                // passes the point on either axis: with stop point (500, 400), pointA at (480,
                // 300) keeps moving, and at (502, 300) it stops.
                if (item.posToStopWhileMoving != Vector2.Zero)
                {
                    // movings are going from left to right or upside down or viceverso
                    // so i need to check if pointA is at the right or behind
                    // item.posToStopWhileMoving to check if i need to stop
                    if (item.pointA.X > item.posToStopWhileMoving.X ||
                            item.pointA.Y > item.posToStopWhileMoving.Y)
                    {
                        // On level 5, reaching a stop point also halts every mobile tile whose
                        // speed is at least 7 on X or 0.25 on Y, not only this tile.
                        item.isMoving = false;

                        // for level five only
                        if (number == 5)
                        {
                            // stop the fly even if it is hanging on the border
                            foreach (GroundTile l in mobGround)
                                if (l.speed.X >= 7.0f || l.speed.Y >= 0.25)
                                    l.isMoving = false;
                        }
                    }
                }
            }

            // Items move by fixed amounts per call, not scaled by elapsed.
            foreach (Item item in mobItems)
            {
                if (item.isMoving == true)
                {
                    if (item.isActivated == true)
                    {
                        // Passing stopPoint on either axis deactivates the item, but it still
                        // takes its step below in this call.
                        if (item.stopPoint != Vector2.Zero)
                        {
                            sp = item.stopPoint;

                            if (item.Position.X > sp.X || item.Position.Y > sp.Y)
                            {
                                item.isActivated = false;
                            }
                        }

                        // see if the item is at x or y limit
                        if (item.Position.X <= item.sourcePos.X + item.limitSource.X ||
                            item.Position.X >= item.sourcePos.X + item.limitDest.X)
                            item.direction.X *= -1;
                        // Direction flips when the position reaches either limit, measured from
                        // sourcePos. With sourcePos.X 1000, limitSource.X -100 and limitDest.X
                        // 200, the item turns at 900 and 1200. The flip comes before the step, so
                        // the item turns in the same call it reaches a limit.
                        if (item.Position.Y <= item.sourcePos.Y + item.limitSource.Y ||
                            item.Position.Y >= item.sourcePos.Y + item.limitDest.Y)
                            item.direction.Y *= -1;

                        // and moves
                        item.Position.X += item.speed.X * item.direction.X;
                        // Each axis moves by speed times direction: speed (2, 0) with direction
                        // (-1, 1) moves 2 units toward lower X per call.
                        item.Position.Y += item.speed.Y * item.direction.Y;
                    }
                }

                // speed is the angle
                if (item.isRotating == true)
                {
                    // rotationVector.X is added to Rotation on every call. Once the total exceeds
                    // a full turn (2π) in either direction, it restarts from 0.
                    rot = item.rotationVector;
                    item.rotationAngle = rot.X;

                    // checks for END ROATION
                    item.Rotation += item.rotationAngle;

                    if (Math.Abs(item.Rotation) > 2.0f * Math.PI)
                        item.Rotation = 0;
                }

                if (item.isRotatingFixed == true)
                {
                    // After a full turn of accumulated angle, rotationPoint returns to its saved
                    // original and Position goes to orgPos shifted down by 5. orgPos still holds
                    // the rotationOrigin written by the previous rotating-fixed item or call.
                    if (Math.Abs(item.rotationAngle) > 2.0f * Math.PI)
                    {
                        item.Position = orgPos;
                        item.Position.Y = orgPos.Y + 5;
                        item.rotationPoint = item.originalRotationPoint;
                        item.rotationAngle = 0;
                    }

                    rot = item.rotationVector;
                    rog = item.rotationOrigin;
                    orgPos = item.rotationOrigin;

                    item.rotationAngle += rot.X;

                    // Rotates rotationPoint around rotationOrigin by rot.X radians each call, then
                    // places the item there, 5 units lower. With rotationPoint (110, 100), origin
                    // (100, 100) and a step of π/2, the point becomes (100, 110) and Position
                    // becomes (100, 115).
                    item.rotationPoint = Vector2.Transform(item.rotationPoint - rog,
                        Matrix.CreateRotationZ(rot.X)) + rog;

                    item.Position.X = item.rotationPoint.X;
                    item.Position.Y = item.rotationPoint.Y + 5;
                }

                // speed is the angle
                if (item.isFloating == true)
                {
                    // if the float speed is between 3 and 4 i change direction
                    // and the acceleration
                    if (item.floatSpeed < item.minMaxFloatSpeed.X)
                    {
                        // floatSpeed cycles between minMaxFloatSpeed.X and .Y. Below X it is
                        // clamped to X, floatDirY reverses and the step becomes 1.01, so speed
                        // grows 1% per call; above Y it is clamped to Y with step 0.08. With X 3
                        // and Y 4, speed grows from 3.03 past 4 in about 29 calls, then drops to
                        // 0.32 for one call, and is clamped back to 3 as direction flips.
                        item.floatSpeed = item.minMaxFloatSpeed.X;
                        item.floatDirY *= -1;
                        item.floatStep = 1.01f;

                        // changes also anim frame rate
                        if (item.isAnimated)
                        {
                            // On a flip, direction -1 restarts the frame time at 0.08 and
                            // direction 1 at 0.02. Then each call shortens it by 0.001 down to
                            // 0.02 while going -1, or lengthens it up to 0.15 while going 1.
                            // Clamping at the top speed sets it to 0.1.
                            if (item.floatDirY == -1)
                                item.sprite.Animation.FrameTime = 0.08f;
                            else
                                item.sprite.Animation.FrameTime = 0.02f;
                        }
                        
                    }
                    
                    if (item.isAnimated)
                    {
                        // makes anim slower and then faster going down and up
                        if (item.sprite.Animation.FrameTime > 0.02f && item.floatDirY == -1)
                            item.sprite.Animation.FrameTime -= 0.001f;
                        if (item.sprite.Animation.FrameTime < 0.15f && item.floatDirY == 1)
                            item.sprite.Animation.FrameTime += 0.001f;
                    }

                    // if speed is below min (4) i return at max speed
                    if (item.floatSpeed > item.minMaxFloatSpeed.Y)
                    {
                        item.floatSpeed = item.minMaxFloatSpeed.Y;
                        item.floatStep = 0.08f;
                        if (item.isAnimated)
                            item.sprite.Animation.FrameTime = 0.1f;
                    }

                    // for the 2 sec acceleration
                    item.floatSpeed *= item.floatStep;

                    // Floating changes only Y, by floatSpeed in the current floatDirY.
                    item.Position.Y += item.floatSpeed * item.floatDirY;
                }
            }
        }

        /// <summary>
        /// Given the name of an item, return this item
        /// </summary>
        /// <param name="name">item name</param>
        public Item getItemByName(string name)
        {
            // Searches layers in order, then items in order, and returns the first item whose name
            // matches exactly. Returns null when none matches.
            foreach (Layer l in Layers)
            {
                foreach (Item item in l.Items)
                {
                    if (item.Name == name)
                        return item;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Given the name of a layer, return this layer
        /// </summary>
        /// <param name="name">layer name</param>
        public Layer getLayerByName(string name)
        {
            // Returns the first layer whose name matches exactly, or null when none does.
            foreach (Layer l in Layers)
            {
                if(l.Name == name)
                    return l;
            }

            return null;
        }

        /// <summary>
        /// Update the level
        /// </summary>
        /// <param name="cameraPosition">The camera position</param>
        /// <param name="screen">The viewport</param>
        /// <param name="mustZoom">Whether the level is zoomed</param>
        /// <param name="Zoom">The zoom factor</param>
        /// <param name="kandarPos">Kandar's position</param>
        public void update(Vector2 cameraPosition, Viewport screen, bool mustZoom, float Zoom, Vector2 kandarPos)
        {
            // Each layer gets the camera, viewport and zoom together with its own ScrollSpeed.
            foreach (Layer layer in Layers)
            {
                layer.update(cameraPosition, screen, mustZoom, Zoom, layer.ScrollSpeed, kandarPos);
            }
        }
        #endregion

        #region Draw Level

        /// <summary>
        /// Draws a given part of the level's background
        /// </summary>
        public void drawBG(SpriteBatch sb, Vector2 cameraPosition, GameTime gt, Vector2 kandarPos, Effect effect, int stopLayer)
        {
            // Draws the first stopLayer layers in list order, whatever their scroll speed or alpha
            // flag. stopLayer must not exceed Layers.Count.
            for (int i = 0; i < stopLayer; i++)
                Layers[i].draw(sb, cameraPosition, gt, effect, BlendState.NonPremultiplied, Color.White);
        }

        /// <summary>
        /// Draws a given part of the level's background
        /// </summary>
        public void drawBackGroundWithColor(SpriteBatch sb, Vector2 cameraPosition, GameTime gt,
            Vector2 kandarPos, Effect effect, int startLayer, int endLayer, Color color)
        {
            // Covers the half-open range from startLayer to endLayer - 1. Only layers with
            // ScrollSpeed.X below 1 are drawn, alpha layers included, all tinted with color.
            for (int i = startLayer; i < endLayer; i++)
                if (Layers[i].ScrollSpeed.X < 1.0f)
                    Layers[i].draw(sb, cameraPosition, gt, effect, BlendState.NonPremultiplied, color);
        }

        /// <summary>
        /// Draws a given part of the level's background
        /// </summary>
        public void draw(SpriteBatch sb, Vector2 cameraPosition, GameTime gt,
            Vector2 kandarPos, Effect effect, int startLayer)
        {
            // Draws from startLayer to the last layer, skipping alpha layers and any layer with
            // ScrollSpeed.X of 1 or more, untinted.
            for (int i = startLayer; i < Layers.Count; i++)
                if (Layers[i].ScrollSpeed.X < 1.0f && !Layers[i].mustDrawAlpha)
                    Layers[i].draw(sb, cameraPosition, gt, effect, BlendState.NonPremultiplied, Color.White);
        }

        public void SetLevel6RaggioVerde(bool on)
        {
            // Shows or hides the sixth layer, at index 5, so the level must have at least six
            // layers.
            if(on) Layers[5].Visible=true;
                else Layers[5].Visible=false;
        }

        /// <summary>
        /// Draws the last layer of the level from empty level on
        /// </summary>
        public void drawCollision(SpriteBatch sb, Vector2 cameraPosition, GameTime gt,
            Vector2 kandarPos, Effect effect)
        {
            // Draws only non-alpha layers whose ScrollSpeed.X equals 1 exactly. A speed such as
            // 1.0001 falls to drawFront instead.
            foreach(Layer l in Layers)
                if (l.ScrollSpeed.X == 1.0f && !l.mustDrawAlpha)
                    l.draw(sb, cameraPosition, gt, effect, BlendState.NonPremultiplied, Color.White);
        }

        /// <summary>
        /// Draws the front elements
        /// </summary>
        public void drawIsInFront(SpriteBatch sb, Vector2 cameraPosition, 
            AlphaTestEffect alphaEffect, GameTime gt, Vector2 kandarPos, bool tintPurple)
        {
            // Picks the same layers as drawCollision and passes true to Layer.drawFront. drawFront
            // below passes false for non-alpha layers above 1. A layer at exactly 1 thus gets both
            // its regular draw and this front pass.
            foreach(Layer l in Layers)
                if (l.ScrollSpeed.X == 1.0f && !l.mustDrawAlpha)
                    l.drawFront(true, sb, l.ScrollSpeed, alphaEffect, gt, kandarPos, tintPurple);
        }

        /// <summary>
        /// Draws the front elements
        /// </summary>
        public void drawFront(SpriteBatch sb, Vector2 cameraPosition,
            AlphaTestEffect alphaEffect, GameTime gt, Vector2 kandarPos, bool tintPurple)
        {
            foreach (Layer l in Layers)
                if (l.ScrollSpeed.X > 1.0f && !l.mustDrawAlpha)
                    l.drawFront(false, sb, l.ScrollSpeed, alphaEffect, gt, kandarPos, tintPurple);
        }

        
        #endregion

        #region Loaded Textures

        // asset name and texture of an already loaded item
        private struct nomeETexture
        {
            /// <summary>
            /// One cache entry per asset name. The lookup in FromFile reads nome, txtr, animation,
            /// isAnimated and isFlippingOnDir, and uses animation only when isAnimated is true.
            /// </summary>
            public string nome;
            public Texture2D txtr;
            public Animation animation;
            public bool isAnimated;
            public bool isLightEffected;
            public bool isInFront;
            public bool isFlippingOnDir;
            public bool isMoving;
        }

        #endregion
    }
}
