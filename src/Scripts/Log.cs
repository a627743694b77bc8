/*
 * Each method builds its text through Format, which returns the format string unchanged when there
 * are no arguments, so text with literal braces and no args is safe to log. Error and Warning log
 * unconditionally. Message and DebugLog are skipped when debug messages are disabled. Info logs
 * only when the caller's flag is true.
 */
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// The game's log: messages with string.Format arguments, through UnityEngine.Debug.
    /// Message and DebugLog are silenced by GameSettings.disableDebugMessages.
    /// </summary>
    public static class Log
    {
        public static void Error(string format, params object[] args)
        {
            Debug.LogError(Format(format, args));
        }

        public static void Warning(string format, params object[] args)
        {
            Debug.LogWarning(Format(format, args));
        }

        public static void Message(string format, params object[] args)
        {
            if (DebugMessagesDisabled)
            {
                return;
            }
            Debug.Log(Format(format, args));
        }

        public static void DebugLog(object message, params object[] args)
        {
            if (DebugMessagesDisabled)
            {
                return;
            }
            // Any object is accepted: null prints as "null", anything else through ToString, and
            // the result is then formatted with args.
            Debug.Log(Format(message == null ? "null" : message.ToString(), args));
        }

        /// <summary>
        /// Logs the message when show is true (e.g. GameSettings.logAchievementsMessages).
        /// </summary>
        public static void Info(bool show, string format, params object[] args)
        {
            if (!show)
            {
                return;
            }
            Debug.Log(Format(format, args));
        }

        /// <summary>
        /// While Settings.gameSettings is null, debug messages are still shown.
        /// </summary>
        private static bool DebugMessagesDisabled => Settings.gameSettings != null && Settings.gameSettings.disableDebugMessages;

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(format, args);
        }
    }
}
