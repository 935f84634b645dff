using System;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Provides methods for interaction with the Accelerometer controller.
    /// </summary>
    public static class Accelerometer
    {
        // Local state variables.
        private static bool isInitialized = false;
        private static bool isActive = false;

        /// <summary>
        /// Initializes the accelerometer and prepares it for tracking.
        /// </summary>
        public static void Initialize()
        {
            // If we're already initialized, quit now.
            if (isInitialized)
                return;

            isInitialized = true;
        }

        /// <summary>
        /// Returns the accelerometer's current state.
        /// </summary>
        public static AccelerometerState GetState()
        {
            // Calling Initialize once is enough, since nothing here clears the flag again; before
            // that, GetState throws.
            if (isInitialized == false)
                throw new InvalidOperationException("You must Initialize before you can call GetState");
            // Acceleration is always reported as Vector3.Zero, together with the current isActive
            // flag.
            return new AccelerometerState(Microsoft.Xna.Framework.Vector3.Zero, isActive);
        }
    }
}
