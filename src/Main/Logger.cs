/*
 * Buffers log lines in memory with a time stamp and a tag; Dump then appends them to the
 * configured log file or prints them to the console, and empties the buffer. Init must run before
 * any logging call or Dump, since it creates the buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Main
{
    public static class Logger
    {
        private static List<string> pendingLogs;

        public static bool WriteToFile { get; set; }

        public static void Init()
        {
            pendingLogs = new List<string>();
        }

        private static void AddText(string tag, string txt)
        {
            System.DateTime now = System.DateTime.Now;
            // The time stamp holds only hours, minutes and seconds, as in "[09:05:03] - INFO:"
            // followed by a tab and the text.
            pendingLogs.Add(string.Format("[{0:00}:{1:00}:{2:00}] - {3}:\t{4}", now.Hour, now.Minute, now.Second, tag, txt));
        }

        /// <summary>
        /// Truncates the log file only when WriteToFile is set and leaves the in-memory buffer
        /// untouched.
        /// </summary>
        public static void Clear()
        {
            if (WriteToFile)
                File.WriteAllText(MainGame.Config.LogFilePath, "");
        }

        public static void LogInfo(string txt)
        {
            AddText("INFO", txt);
        }

        public static void LogWarning(string txt)
        {
            AddText("WARNING", txt);
        }

        public static void LogError(string txt)
        {
            AddText("ERROR", txt);
        }

        /// <summary>
        /// The text comes first and the tag second, the reverse of AddText.
        /// </summary>
        public static void LogCustom(string txt, string tag)
        {
            AddText(tag, txt);
        }

        public static void Dump()
        {
            if (WriteToFile)
                File.AppendAllLines(MainGame.Config.LogFilePath, pendingLogs);
            else
                foreach (string l in pendingLogs)
                    Console.WriteLine(l);
            // The buffer is emptied in both branches, so each line is output only once.
            pendingLogs.Clear();
        }
    }
}
