namespace Assets.Scripts.Helper
{
    /// <summary>
    /// One shared random source for the board and the matching rules.
    /// </summary>
    public static class Rnd
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// An int in [min, maxExclusive).
        /// </summary>
        public static int Range(int min, int maxExclusive)
        {
            return random.Next(min, maxExclusive);
        }

        /// <summary>
        /// A float in [0, 1).
        /// </summary>
        public static float Value()
        {
            return (float)random.NextDouble();
        }
    }
}
