// Stand-in for the instrument application's configuration settings (Agilent.SA.Utils).
using System.Collections.Specialized;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// The application's settings, by key (empty until a program sets them).
    /// </summary>
    public static class XsaConfigUtil
    {
        private static readonly NameValueCollection _appSettings = new NameValueCollection();

        /// <summary>
        /// The settings table; a missing key reads as null.
        /// </summary>
        public static NameValueCollection AppSettings { get { return _appSettings; } }
    }
}
