namespace SelbeRix.App
{
    public static class AppHelper
    {
        private static System.Action<bool> onSystem;

        public static void AddOnSystem(System.Action<bool> listener)
        {
            onSystem += listener;
        }

        /// <summary>
        /// The game forwards Unity's pause (true) and resume (false) here.
        /// </summary>
        public static void OnApplicationPause(bool pauseStatus)
        {
            if (onSystem != null)
            {
                onSystem(pauseStatus);
            }
        }
    }
}
