using System;

namespace Server
{
    /// <summary>
    /// The library's one entry point for the screens: the robot link, its commands and the
    /// servers. Each part of it stands in a file of its own.
    /// </summary>
    public static partial class Manager
    {
        public static void Catch_exception(Exception ex, string method_name = null, int line_number = 0, string message = null)
        {
        }
    }
}
