/*
 * Small shared helpers for building and parsing string-keyed maps, reading hex colors, shuffling
 * in place, showing one of several UI objects, and working with Unix-millisecond time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Util
{
    public static class GameUtil
    {
        /// <summary>
        /// Alternating key, value arguments become entries keyed by key.ToString(); a trailing
        /// unpaired argument is ignored and a repeated key keeps its last value, e.g. Hash("a", 1,
        /// "b") gives {a: 1}.
        /// </summary>
        public static Dictionary<string, object> Hash(params object[] keyThenValue)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            for (int i = 0; i + 1 < keyThenValue.Length; i += 2)
            {
                map[keyThenValue[i].ToString()] = keyThenValue[i + 1];
            }
            return map;
        }

        /// <summary>
        /// "k1:v1;k2:v2" to a map of trimmed strings, split at the first ':' of each pair.
        /// </summary>
        public static Dictionary<string, object> StringToMap(string s)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(s))
            {
                return map;
            }
            foreach (string pair in s.Split(';'))
            {
                // Pairs without ':' are skipped, and values may contain further colons, e.g. " b :
                // x:y " gives b -> "x:y"; a later duplicate key overwrites an earlier one.
                int colon = pair.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                map[pair.Substring(0, colon).Trim()] = pair.Substring(colon + 1).Trim();
            }
            return map;
        }

        /// <summary>
        /// "#RRGGBB" or "#RRGGBBAA" ('#' optional) to a Color.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
            float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
            float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
            // Each channel is two hex digits divided by 255, e.g. "#FF8000" gives (1, 0.502, 0,
            // 1); alpha defaults to 1 when fewer than eight digits remain.
            float a = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
            return new Color(r, g, b, a);
        }

        public static void Shuffle<T>(IList<T> list)
        {
            // Fisher–Yates walk from the end: Random.Range's int upper bound is exclusive, so i +
            // 1 lets element i stay in place; lists of zero or one items are left unchanged.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        /// <summary>
        /// Shows uis[idx] and hides the others.
        /// </summary>
        public static void ChangeSubUiVisable(GameObject[] uis, int idx)
        {
            for (int i = 0; i < uis.Length; i++)
            {
                uis[i].SetActive(i == idx);
            }
        }

        /// <summary>
        /// Unix time in milliseconds.
        /// </summary>
        public static long CurrentTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static string TimestampToStr(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).LocalDateTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
