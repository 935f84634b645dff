using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// What Accelerometer.GetState reads: no accelerometer on the desktop, so it only carries what it was given.
    /// </summary>
    public struct AccelerometerState
    {
        public Vector3 Acceleration;
        public bool IsActive;

        public AccelerometerState(Vector3 acceleration, bool isActive)
        {
            Acceleration = acceleration;
            IsActive = isActive;
        }
    }
}
