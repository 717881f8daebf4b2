// Stand-in for the instrument application's firmware version type (Agilent.SA.Utils).
using System;
using System.Globalization;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// A firmware release by its version text, for example "A.05.50", ordered by release: the
    /// dot-separated parts compare left to right, numbers by value and other parts as text
    /// (ignoring case); a version with fewer parts comes first ("A.05" before "A.05.01").
    /// </summary>
    public class FirmwareVersionIdentifier : IComparable<FirmwareVersionIdentifier>
    {
        private readonly string[] _parts;

        public FirmwareVersionIdentifier(string versionText)
        {
            if (string.IsNullOrWhiteSpace(versionText))
            {
                throw new ArgumentException("A firmware version needs a text such as \"A.05.50\".", "versionText");
            }
            VersionText = versionText.Trim();
            _parts = VersionText.Split('.');
        }

        /// <summary>
        /// The version text, for example "A.05.50".
        /// </summary>
        public string VersionText { get; private set; }

        /// <summary>
        /// Negative when this release is earlier than other, 0 for the same release, positive when
        /// later. Every release is later than null.
        /// </summary>
        public int CompareTo(FirmwareVersionIdentifier other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }
            for (int i = 0; (i < _parts.Length) || (i < other._parts.Length); i++)
            {
                if (i >= _parts.Length)
                {
                    return -1;
                }
                if (i >= other._parts.Length)
                {
                    return 1;
                }
                int res = ComparePart(_parts[i], other._parts[i]);
                if (res != 0)
                {
                    return res;
                }
            }
            return 0;
        }

        public override string ToString()
        {
            return VersionText;
        }

        private static int ComparePart(string a, string b)
        {
            int numberA;
            int numberB;
            if (int.TryParse(a, NumberStyles.None, CultureInfo.InvariantCulture, out numberA) &&
                int.TryParse(b, NumberStyles.None, CultureInfo.InvariantCulture, out numberB))
            {
                return numberA.CompareTo(numberB);
            }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
