/*
 * Writes messages to the console: ordinary ones to standard output, errors to standard error.
 */
using System;

namespace EventApp.Core.HelperClasses
{
    public class Logger
    {
        public static void PrintConsoleMessage(string Message)
        {
            Console.WriteLine(Message);
        }

        public static void PrintErrorMessage(string Message)
        {
            Console.Error.WriteLine(Message);
        }
    }
}
