using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A game component that moves particles on the CPU and draws them with SpriteBatch
    /// through the camera given by SetCamera. Subclasses only fill the settings.
    /// Lifecycle: new, Initialize (or Game.Components.Add), AddParticle, SetCamera each frame,
    /// unLoadParticleEffect + Dispose + Components.Remove at the end of the level.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        #region Fields

        public ParticleSettings settings = new ParticleSettings();

        // Colour parameters by name, as Blob sets them ("MinColor", "MaxColor").
        public ParticleParameters parameters;

        ContentManager content;
        Texture2D texture;
        SpriteBatch spriteBatch;
        BasicEffect effect;

        Matrix view = Matrix.Identity;
        Matrix projection;
        bool hasCamera = false;

        // Ring buffer: the live particles are particleCount slots from firstParticle on, oldest first.
        internal Particle[] particles;
        internal int firstParticle = 0;
        internal int particleCount = 0;

        // Seconds since the system started updating.
        float currentTime = 0;

        static Random random = new Random();

        #endregion

        #region Initialization

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
            parameters = new ParticleParameters(settings);
        }

        /// <summary>
        /// Fills the settings and makes the ring buffer. Safe to call twice
        /// (the callers call it and then add the system to Game.Components, which calls it again).
        /// </summary>
        public override void Initialize()
        {
            if (particles == null)
            {
                InitializeSettings(settings);
                particles = new Particle[settings.MaxParticles];
            }
            base.Initialize();
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        protected override void LoadContent()
        {
            texture = content.Load<Texture2D>("Graphics/Particles/" + settings.TextureName);
            spriteBatch = new SpriteBatch(GraphicsDevice);
            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
        }

        /// <summary>
        /// Frees what the system made so that the level content can be unloaded.
        /// The texture belongs to the ContentManager (other systems may share it).
        /// </summary>
        public void unLoadParticleEffect()
        {
            if (effect != null) effect.Dispose();
            if (spriteBatch != null) spriteBatch.Dispose();
            effect = null;
            spriteBatch = null;
            texture = null;
            particleCount = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) unLoadParticleEffect();
            base.Dispose(disposing);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Starts a particle at position (world pixels) with the given velocity plus the random
        /// velocity of the settings. When the buffer is full the oldest particle is recycled.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particleCount == particles.Length)
            {
                firstParticle = (firstParticle + 1) % particles.Length;
                particleCount--;
            }

            Particle p = new Particle();
            p.StartPosition = new Vector2(position.X, position.Y);
            p.StartVelocity = new Vector2(
                velocity.X + Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity),
                velocity.Y + Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity));
            p.BirthTime = currentTime;
            p.Life = (float)settings.Duration.TotalSeconds / (1 + settings.DurationRandomness * (float)random.NextDouble());
            p.StartSize = Lerp(settings.MinStartSize, settings.MaxStartSize);
            p.EndSize = Lerp(settings.MinEndSize, settings.MaxEndSize);
            p.BaseColor = Color.Lerp(settings.MinColor, settings.MaxColor, (float)random.NextDouble());
            p.RotateSpeed = Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed);
            Move(ref p);

            particles[(firstParticle + particleCount) % particles.Length] = p;
            particleCount++;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
            hasCamera = true;
        }

        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < particleCount; i++)
                Move(ref particles[(firstParticle + i) % particles.Length]);

            // Retire the dead particles at the head of the ring.
            while (particleCount > 0 && !particles[firstParticle].IsAlive)
            {
                firstParticle = (firstParticle + 1) % particles.Length;
                particleCount--;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Puts a particle where its age takes it: the velocity goes from the start velocity to
        /// start velocity * EndVelocity over the life, plus gravity; size goes from start to end size;
        /// the colour fades out.
        /// </summary>
        void Move(ref Particle p)
        {
            float age = currentTime - p.BirthTime;
            float n = age / p.Life;
            p.IsAlive = n < 1;
            if (!p.IsAlive) return;

            Vector2 gravity = new Vector2(settings.Gravity.X, settings.Gravity.Y);
            float endVelocity = settings.EndVelocity - 1;
            p.Age = age;
            p.Velocity = p.StartVelocity * (1 + endVelocity * n) + gravity * age;
            p.Position = p.StartPosition + p.StartVelocity * (age + endVelocity * age * n / 2) + gravity * (age * age / 2);
            p.Size = MathHelper.Lerp(p.StartSize, p.EndSize, n);
            p.Color = p.BaseColor * (1 - n);
            p.Rotation = p.RotateSpeed * age;
        }

        public override void Draw(GameTime gameTime)
        {
            if (texture == null || particleCount == 0) return;

            if (!hasCamera)
                projection = Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0, 0, 1000);
            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;

            Vector2 origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
            spriteBatch.Begin(SpriteSortMode.Deferred, settings.BlendState, SamplerState.LinearClamp,
                DepthStencilState.None, RasterizerState.CullNone, effect);
            for (int i = 0; i < particleCount; i++)
            {
                Particle p = particles[(firstParticle + i) % particles.Length];
                if (!p.IsAlive) continue;
                spriteBatch.Draw(texture, p.Position, null, p.Color, p.Rotation, origin,
                    p.Size / texture.Width, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }

        static float Lerp(float min, float max)
        {
            return MathHelper.Lerp(min, max, (float)random.NextDouble());
        }

        #endregion
    }

    /// <summary>
    /// One particle: what it was given at birth and where it is now.
    /// </summary>
    internal struct Particle
    {
        public Vector2 StartPosition;
        public Vector2 StartVelocity;
        public float BirthTime;
        public float Life;
        public float StartSize;
        public float EndSize;
        public Color BaseColor;
        public float RotateSpeed;

        public bool IsAlive;
        public float Age;
        public Vector2 Position;
        public Vector2 Velocity;
        public float Size;
        public Color Color;
        public float Rotation;
    }

    /// <summary>
    /// The particle system's colour parameters by name: setting one changes the settings,
    /// so the particles added after that take the new colour.
    /// </summary>
    public class ParticleParameters
    {
        ParticleSettings settings;

        public ParticleParameters(ParticleSettings settings)
        {
            this.settings = settings;
        }

        public ParticleParameter this[string name]
        {
            get
            {
                if (name != "MinColor" && name != "MaxColor")
                    throw new ArgumentException("No particle parameter named " + name);
                return new ParticleParameter(settings, name);
            }
        }
    }

    public class ParticleParameter
    {
        ParticleSettings settings;
        string name;

        public ParticleParameter(ParticleSettings settings, string name)
        {
            this.settings = settings;
            this.name = name;
        }

        public void SetValue(Vector4 value)
        {
            if (name == "MinColor") settings.MinColor = new Color(value);
            else settings.MaxColor = new Color(value);
        }
    }
}
