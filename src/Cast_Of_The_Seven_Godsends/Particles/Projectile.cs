using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Something flying through the air that leaves a trail of particles behind it.
    /// LevelEventManager updates its projectiles and drops each one when Update returns false.
    /// </summary>
    class Projectile
    {
        #region Fields

        ParticleSystem trailParticles;
        Vector3 position;
        Vector3 velocity;
        Vector3 gravity;
        float age;
        float lifeSpan;

        #endregion

        public Projectile(ParticleSystem trailParticles, Vector3 position, Vector3 velocity, Vector3 gravity, float lifeSpan)
        {
            this.trailParticles = trailParticles;
            this.position = position;
            this.velocity = velocity;
            this.gravity = gravity;
            this.lifeSpan = lifeSpan;
        }

        /// <summary>
        /// Moves the projectile and leaves a trail particle where it is. Returns false at the end of its life.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            age += elapsed;
            velocity += gravity * elapsed;
            position += velocity * elapsed;
            trailParticles.AddParticle(position, Vector3.Zero);
            return age < lifeSpan;
        }
    }
}
