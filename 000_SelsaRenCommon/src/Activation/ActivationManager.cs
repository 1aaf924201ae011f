using System;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.IO;
using SelsaRen.Common.Misc;

[assembly: InternalsVisibleTo("SelsaRen.Tests")]

namespace SelsaRen.Activation
{
    public enum ActivationState
    {
        Trial,
        TrialExpired,
        Activated
    }

    public enum ActivationVersion
    {
        Community
    }

    /// <summary>
    /// The product's licence. A new machine runs in its trial, counted from the first start, which is kept in the
    /// user's local application data. A key is only taken when the licence server accepts it.
    /// </summary>
    public class ActivationManager
    {
        public const int TrialDays = 14;

        private static ActivationManager s_instance;
        private readonly string m_trialFile;
        private readonly Func<DateTime> m_now;

        internal ActivationManager(string trialFile, Func<DateTime> now)
        {
            m_trialFile = trialFile;
            m_now = now;
            FirstStart = ReadFirstStart();
        }

        public static ActivationManager Instance()
        {
            return s_instance ?? (s_instance = new ActivationManager(DefaultTrialFile, () => DateTime.Now));
        }

        private static string DefaultTrialFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "SelsaRen", ProductInfo.Instance.ProductName, "trial");
            }
        }

        public DateTime FirstStart { get; private set; }

        public bool IsActivated { get; private set; }

        public int TrialDaysLeft
        {
            get { return Math.Max(0, TrialDays - (int)(m_now().Date - FirstStart.Date).TotalDays); }
        }

        public ActivationState State
        {
            get
            {
                if (IsActivated)
                    return ActivationState.Activated;
                return TrialDaysLeft > 0 ? ActivationState.Trial : ActivationState.TrialExpired;
            }
        }

        /// <summary>
        /// Asks the licence server to take the key
        /// </summary>
        public bool Activate(string key, out string message)
        {
            IsActivated = LicenseServer.Activate(key, out message);
            return IsActivated;
        }

        private DateTime ReadFirstStart()
        {
            DateTime first;
            if (File.Exists(m_trialFile) &&
                DateTime.TryParseExact(File.ReadAllText(m_trialFile).Trim(), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out first) &&
                first <= m_now())
            {
                return first;
            }
            first = m_now();
            Directory.CreateDirectory(Path.GetDirectoryName(m_trialFile));
            File.WriteAllText(m_trialFile, first.ToString("o", CultureInfo.InvariantCulture));
            return first;
        }
    }

    /// <summary>
    /// Stand-in for the maker's licence server, which cannot be reached here: it refuses every key.
    /// </summary>
    internal static class LicenseServer
    {
        public static bool Activate(string key, out string message)
        {
            message = "The licence server cannot be reached; the key was not accepted.";
            return false;
        }
    }
}
