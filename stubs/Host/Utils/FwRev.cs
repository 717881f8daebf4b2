// Stand-in for the instrument application's firmware revision type (Agilent.SA.Utils).
using System;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// A firmware revision; being a FirmwareVersionIdentifier, one value serves both types. The
    /// running revision is the setting SystemFwRevSetting in XsaConfigUtil.AppSettings.
    /// </summary>
    public class FwRev : FirmwareVersionIdentifier, IComparable<FwRev>
    {
        /// <summary>
        /// The XsaConfigUtil.AppSettings key of the running revision, for example "A.05.50".
        /// </summary>
        public const string SystemFwRevSetting = "SystemFwRev";

        private static readonly FwRev _mxa1 = new FwRev("A.01.00");

        public FwRev(string versionText)
            : this(versionText, DateTime.MinValue)
        {
        }

        public FwRev(string versionText, DateTime releaseDate)
            : base(versionText)
        {
            ReleaseDate = releaseDate;
        }

        /// <summary>
        /// The day the revision was released; DateTime.MinValue when not given.
        /// </summary>
        public DateTime ReleaseDate { get; private set; }

        /// <summary>
        /// The earliest release (A.01.00).
        /// </summary>
        public static FwRev MXA1 { get { return _mxa1; } }

        /// <summary>
        /// The running revision: the SystemFwRevSetting setting, or MXA1 when it is not set.
        /// </summary>
        public static FwRev GetSystemFwRev()
        {
            string text = XsaConfigUtil.AppSettings[SystemFwRevSetting];
            return string.IsNullOrWhiteSpace(text) ? MXA1 : new FwRev(text);
        }

        /// <summary>
        /// Release order, as FirmwareVersionIdentifier.CompareTo.
        /// </summary>
        public int CompareTo(FwRev other)
        {
            return base.CompareTo(other);
        }
    }
}
