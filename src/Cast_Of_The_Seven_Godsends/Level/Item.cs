using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// An item of a level layer: a picture (TextureItem), a ground line (PathItem) or a rectangle.
    /// The game fields are filled from the custom properties by Level.FromFile, Level.SetMobilePlatforms and load.
    /// </summary>
    [XmlInclude(typeof(TextureItem))]
    [XmlInclude(typeof(PathItem))]
    [XmlInclude(typeof(RectangleItem))]
    public class Item
    {
        #region Level file data

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public bool Visible;

        public Vector2 Position;
        public float Rotation;
        public Vector2 Scale;
        public Vector2 Origin;
        public Color TintColor;
        public bool FlipHorizontally;
        public bool FlipVertically;

        // picture file name in Content/Levels/LivelloN/, without ".png"
        public string asset_name;

        public SerializableDictionary CustomProperties;

        #endregion

        #region Game data

        [XmlIgnore] public Texture2D texture;
        [XmlIgnore] public Animation textureAnimation;
        [XmlIgnore] public AnimationPlayer sprite;

        // moving, floating and rotating items (moved by Level.moveMobilePlatforms)
        [XmlIgnore] public bool isMoving, isFloating, isRotating, isRotatingFixed, isActivated;
        [XmlIgnore] public Vector2 sourcePos, limitSource, limitDest, speed, direction, stopPoint, originalPosition;
        [XmlIgnore] public Vector2 minMaxFloatSpeed, rotationOrigin, rotationPoint, originalRotationPoint, rotationVector;
        [XmlIgnore] public float floatSpeed, floatStep, rotationAngle;
        [XmlIgnore] public int floatDirY;

        // switches, items going off when touched, sliding items
        [XmlIgnore] public int switchWidth, switchHeight, switchMarginX, switchMarginY, slideIndex, animationFrameToStop, lenght;
        [XmlIgnore] public Vector2 posToTouch;
        [XmlIgnore] public bool isGoingOff, isOff;

        // animation and lights
        [XmlIgnore] public bool isAnimated, isAnimatedOnceTouch, isFlippingOnDir;
        [XmlIgnore] public bool isLightEffected, isInFront, blinkColor;
        [XmlIgnore] public int lightLevel;

        // opacity while going off
        float fade = 1f;

        #endregion

        public Item()
        {
            Visible = true;
            Scale = Vector2.One;
            TintColor = Color.White;
            CustomProperties = new SerializableDictionary();
            isActivated = true;
        }

        #region Touch areas

        public Rectangle switchToTouch
        {
            get { return new Rectangle((int)Position.X + switchMarginX, (int)Position.Y + switchMarginY, switchWidth, switchHeight); }
        }

        public Rectangle boxToTouch
        {
            get
            {
                Rectangle box = Bounds;
                box.Offset((int)posToTouch.X, (int)posToTouch.Y);
                return box;
            }
        }

        // the drawn area, rotation left out
        public Rectangle Bounds
        {
            get
            {
                if (texture == null)
                    return new Rectangle((int)Position.X, (int)Position.Y, 0, 0);

                int width = textureAnimation != null ? textureAnimation.FrameWidth : texture.Width;
                return new Rectangle((int)(Position.X - Origin.X * Scale.X), (int)(Position.Y - Origin.Y * Scale.Y),
                    (int)(width * Scale.X), (int)(texture.Height * Scale.Y));
            }
        }

        #endregion

        #region Load

        /// <summary>
        /// Loads the picture Content/Levels/Livello{levelNumber}/{asset_name}.png (items without a picture get none).
        /// </summary>
        public void load(ContentManager cm, GraphicsDevice graphics, int levelNumber)
        {
            Texture2D t = null;

            if (!string.IsNullOrEmpty(asset_name))
            {
                using (Stream stream = TitleContainer.OpenStream("Content/Levels/Livello" + levelNumber + "/" + asset_name + ".png"))
                    t = Texture2D.FromStream(graphics, stream);
            }

            load(t);
        }

        /// <summary>
        /// Uses a picture already loaded for another item, and reads the item's own properties.
        /// </summary>
        public void load(Texture2D t)
        {
            texture = t;

            if (CustomProperties.ContainsKey("isFlippingOnDir"))
                isFlippingOnDir = true;

            // the picture is a strip of square frames: played in a loop,
            // or once when Kandar (or a switch) touches the item
            isAnimatedOnceTouch = CustomProperties.ContainsKey("isAnimatedOnceTouch");
            if (texture != null && CustomProperties.ContainsKey("animationFrameTime"))
            {
                Vector2 frameTime = (Vector2)CustomProperties["animationFrameTime"].value;
                textureAnimation = new Animation(texture, frameTime.X, !isAnimatedOnceTouch);
                sprite.PlayAnimation(textureAnimation);
                isAnimated = !isAnimatedOnceTouch;
            }

            // sliding items: the ground with the same SlideIndex is there only while
            // the animation shows frames animationFrameToStop .. animationFrameToStop + 2
            if (CustomProperties.ContainsKey("SlideIndex"))
                slideIndex = int.Parse(CustomProperties["SlideIndex"].value.ToString());
            if (CustomProperties.ContainsKey("animationFrameToStop"))
                animationFrameToStop = int.Parse(CustomProperties["animationFrameToStop"].value.ToString());

            if (CustomProperties.ContainsKey("isFloating"))
            {
                isFloating = true;
                floatStep = 1.05f;
                floatDirY = -1;
                minMaxFloatSpeed = (Vector2)CustomProperties["minMaxFloatSpeed"].value;
                floatSpeed = minMaxFloatSpeed.Y;
            }
        }

        #endregion

        #region Update and Draw

        public void update(Rectangle kandarBox)
        {
            if (isAnimatedOnceTouch && !isAnimated && textureAnimation != null && Bounds.Intersects(kandarBox))
                isAnimated = true;

            // touched items that go off fade away
            if (isGoingOff && !isOff && CustomProperties.ContainsKey("isOffWhenTouch"))
            {
                fade -= 0.05f;
                if (fade <= 0f)
                    isOff = true;
            }
        }

        public void draw(SpriteBatch sb, GameTime gt, Color tint)
        {
            if (!Visible || isOff || texture == null)
                return;

            SpriteEffects effects = SpriteEffects.None;
            if (FlipHorizontally != (isFlippingOnDir && direction.X < 0))
                effects |= SpriteEffects.FlipHorizontally;
            if (FlipVertically)
                effects |= SpriteEffects.FlipVertically;

            Color color = new Color(TintColor.ToVector4() * tint.ToVector4()) * fade;

            // an item with its own frame time plays its own copy of the animation
            if (textureAnimation != null)
                sprite.PlayAnimation(textureAnimation);

            if (sprite.Animation != null)
                sprite.Draw(gt, sb, Position, Origin, Rotation, Scale, effects, color, isAnimated);
            else
                sb.Draw(texture, Position, null, color, Rotation, Origin, Scale, effects, 0f);
        }

        #endregion
    }

    /// <summary>
    /// A picture.
    /// </summary>
    public class TextureItem : Item
    {
    }

    /// <summary>
    /// A line of points (relative to Position): Level.FromFile makes ground segments of it.
    /// </summary>
    public class PathItem : Item
    {
        public Vector2[] LocalPoints;
    }

    /// <summary>
    /// A rectangle: kept in the level, not made into ground.
    /// </summary>
    public class RectangleItem : Item
    {
    }
}
