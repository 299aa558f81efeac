/*
 * Writes colour-tagged Unity log lines. Log and Warning choose between their normal level and
 * LogError by priority, while Error always uses LogError. Format adds the sender prefix and the
 * colour tag, and ColorName turns the enum into a tag value.
 */
using UnityEngine;

namespace CustomLogger
{
    /// <summary>
    /// Writes log lines prefixed with the sender's type name and wrapped in a rich-text colour tag,
    /// e.g. "<color=red>[Stock] text</color>".
    /// </summary>
    public static class DebugLogger
    {
        public static void Log(object sender, object message, LogColor color = LogColor.White, LogPriority priority = LogPriority.Low)
        {
            string line = Format(sender, message, color);
            // Only LogPriority.Error raises the line to LogError. The colour still comes from the
            // color argument, which is white by default.
            if (IsError(priority))
                Debug.LogError(line);
            else
                Debug.Log(line);
        }

        public static void Warning(object sender, object message, LogColor color = LogColor.yellow, LogPriority priority = LogPriority.Low)
        {
            string line = Format(sender, message, color);
            if (IsError(priority))
                Debug.LogError(line);
            else
                Debug.LogWarning(line);
        }

        public static void Error(object sender, object message, LogColor color = LogColor.red, LogPriority priority = LogPriority.Error)
        {
            Debug.LogError(Format(sender, message, color));
        }

        public static void Error(string message)
        {
            // A null sender gives no prefix, and the default colour is red:
            // "<color=red>text</color>".
            Error(null, message);
        }

        private static bool IsError(LogPriority priority)
        {
            return priority == LogPriority.Error;
        }

        private static string Format(object sender, object message, LogColor color)
        {
            // A null sender (static callers) gets no prefix.
            string prefix = sender == null ? string.Empty : "[" + sender.GetType().Name + "] ";
            // The message goes in through string concatenation, so a null message leaves empty
            // text between the tags.
            return "<color=" + ColorName(color) + ">" + prefix + message + "</color>";
        }

        private static string ColorName(LogColor color)
        {
            switch (color)
            {
                // Several enum spellings map to the same colour.
                case LogColor.red:
                case LogColor.Red:
                case LogColor.RED:
                case LogColor.Error:
                    return "red";
                case LogColor.yellow:
                case LogColor.Yellow:
                    return "yellow";
                case LogColor.cyan:
                case LogColor.Info:
                    return "cyan";
                case LogColor.aqua:
                    return "aqua";
                case LogColor.magenta:
                    return "magenta";
                case LogColor.brown:
                    return "brown";
                // These two colours are written as hex codes in the tag instead of names.
                case LogColor.lightCoral:
                    return "#f08080";
                case LogColor.FACEBOOK_COLOR:
                    return "#3b5998";
                // Any member not listed, White included, falls back to white.
                default:
                    return "white";
            }
        }
    }
}
