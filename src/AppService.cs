namespace SelbeRix.App
{
    public static class AppService
    {
        /// <summary>
        /// The tag of the flow whose dialog is open, "" when none is.
        /// </summary>
        public static string LastCloseTag { get; set; } = "";
    }
}
