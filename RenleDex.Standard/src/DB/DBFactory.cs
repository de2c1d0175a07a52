/*
 * Builds the local SQLite database's file name and path; the name embeds DBVersion and
 * CurrentAppId, so version 56 with app id 7 gives EventApp_56_7.sqlite, and changing either value
 * selects another file.
 */
using RenleDex.Standard.Platforms;
using System;

namespace RenleDex.Standard.DB
{
    public static class DBFactory
    {
        public const int DBVersion = 56;

        public static int CurrentAppId = 0;

        public static string DBFile =>
            $"EventApp_{DBVersion}_{CurrentAppId}.sqlite";

        public static string GetDBPath(MobilieOperationSystem mobilieOperationSystem)
        {
            Environment.SpecialFolder specialFolder;
            // Android uses the user profile folder; every other system uses My Documents.
            if (mobilieOperationSystem == MobilieOperationSystem.Android)
            {
                specialFolder = Environment.SpecialFolder.UserProfile;
            }
            else
            {
                specialFolder = Environment.SpecialFolder.MyDocuments;
            }
            return System.IO.Path.Combine(Environment.GetFolderPath(specialFolder), DBFile);
        }
    }
}
