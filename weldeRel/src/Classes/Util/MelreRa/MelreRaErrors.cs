using System.Collections.Concurrent;

namespace weldeRel.Classes.Util.MelreRa
{
    /// <summary>
    /// Errors of MelreRa calls, kept under the error id the caller passed in, so a caller can
    /// check after one or several calls whether any failed and show why. Each new error under an
    /// id replaces the earlier one.
    /// </summary>
    public static class MelreRaErrors
    {
        private static readonly ConcurrentDictionary<string, string> errors = new ConcurrentDictionary<string, string>();

        public static void AddError(string errorId, string message)
        {
            if (errorId == null)
            {
                return;
            }
            errors[errorId] = message;
        }

        public static bool HasError(string errorId)
        {
            return errorId != null && errors.ContainsKey(errorId);
        }

        /// <summary>
        /// The error stored under the id; null when there is none.
        /// </summary>
        public static string Error(string errorId)
        {
            string message;
            return errorId != null && errors.TryGetValue(errorId, out message) ? message : null;
        }
    }

    /// <summary>
    /// The values UserSettings.MelreRaRetainLoginStyle holds (those of
    /// AldenoMelreRaRetainLoginStyle): a saved MelreRa login is kept for good, or for a number of
    /// hours.
    /// </summary>
    public static class eRetainLoginStyle
    {
        public const long Indefinitely = (long)weldeRel.Settings.AldenoMelreRaRetainLoginStyle.Indefinitely;
        public const long Timed = (long)weldeRel.Settings.AldenoMelreRaRetainLoginStyle.Hours;
    }
}
