namespace Dorretix
{
    /// <summary>
    /// Time values cached once per frame by TimeManager, read from here by the rest of the code.
    /// </summary>
    public static class Utils
    {
        public static float DeltaTime;
        public static float UnscaledDeltaTime;
        public static float Time;
        public static float UnscaledTime;

        public static class Easing
        {
            /// <summary>
            /// Inherit means the Y axis uses the same easing as X.
            /// </summary>
            public enum Type
            {
                Linear,
                Inherit
            }
        }
    }
}
