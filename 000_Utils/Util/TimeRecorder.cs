/*
 * Keeps named stopwatches in a static map: CreateRecord starts one, PrintRecord by name logs the
 * elapsed time without stopping it, and RecordEnd stops, logs and removes it; unknown names are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// Named stopwatches whose checkpoints and totals go to the log.
    /// </summary>
    public class TimeRecorder
    {
        /// <summary>
        /// Started by this type's static initialization, so it counts from then, not from
        /// application start.
        /// </summary>
        private static readonly System.Diagnostics.Stopwatch sinceStart = System.Diagnostics.Stopwatch.StartNew();
        private static readonly Dictionary<string, TimeRecorder> records = new Dictionary<string, TimeRecorder>();

        private readonly string name;
        private readonly System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

        public TimeRecorder(string name)
        {
            this.name = name;
        }

        public void PrintRecord()
        {
            Debug.Log($"[TimeRecorder] {name} at {watch.ElapsedMilliseconds} ms");
        }

        public void RecordEnd()
        {
            watch.Stop();
            Debug.Log($"[TimeRecorder] {name} took {watch.ElapsedMilliseconds} ms");
        }

        public static void CreateRecord(string name)
        {
            // Reusing a name replaces the entry, restarting its timing from zero.
            records[name] = new TimeRecorder(name);
        }

        public static void PrintRecord(string name)
        {
            if (records.TryGetValue(name, out TimeRecorder record))
            {
                record.PrintRecord();
            }
        }

        public static void RecordEnd(string name)
        {
            // Removing the entry before logging means a second RecordEnd for the same name does
            // nothing.
            if (records.Remove(name, out TimeRecorder record))
            {
                record.RecordEnd();
            }
        }

        /// <summary>
        /// Seconds since TimeRecorder was first used.
        /// </summary>
        public static double GameStartTime()
        {
            // Rounded to milliseconds, e.g. 12.34567 s becomes 12.346.
            return System.Math.Round(sinceStart.Elapsed.TotalSeconds, 3);
        }
    }
}
