/*
 * Writes Unity log lines prefixed with a bracketed module name; LogModules holds module name
 * constants, and Log's empty default gives a "[] " prefix.
 */
using UnityEngine;

namespace Util
{
    public static class LogUtil
    {
        public static void Log(string msg, string module = "")
        {
            Debug.Log($"[{module}] {msg}");
        }

        public static void Warn(string msg, string module)
        {
            Debug.LogWarning($"[{module}] {msg}");
        }
    }

    public static class LogModules
    {
        public const string FoodCard = "FoodCard";
        public const string FoodElement = "FoodElement";
    }
}
