/*
 * Prints a message to the console after its tag in brackets.
 */
namespace SelbeRix.Common
{
    public static class Debugger
    {
        public static void Log(string tag, string message)
        {
            System.Console.WriteLine("[" + tag + "] " + message);
        }
    }
}
