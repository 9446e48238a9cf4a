using System;

namespace SoMAncientCave.logging
{
    /// <summary>
    /// Debug log of the generator: each message goes to standard output with its category.
    /// </summary>
    public class LoggingService
    {
        public static void logDebug(string message, string category)
        {
            Console.WriteLine("[" + category + "] " + message);
        }
    }
}
