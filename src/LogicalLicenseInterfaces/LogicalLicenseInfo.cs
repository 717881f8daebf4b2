/*
 * Holds a snapshot of a logical license's feature, id, state, version and property, set once by
 * the constructor and sent with its change events.
 */
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// A snapshot of what a logical license tells about itself, as sent with its change events.
    /// </summary>
    public class LogicalLicenseInfo : ILogicalLicenseInfo
    {
        public LogicalLicenseInfo(string feature, PhysicalLicenseVersion version, bool state, ILogicalLicensePropertyBase property, string displayFeature, string id)
        {
            Feature = feature;
            Version = version;
            State = state;
            Property = property;
            Id = id;
        }

        public string Feature { get; private set; }

        public PhysicalLicenseVersion Version { get; private set; }

        public bool State { get; private set; }

        public ILogicalLicensePropertyBase Property { get; private set; }

        public string Id { get; private set; }

        public override string ToString()
        {
            // Version and Property may be null. Each then prints as <null>, so a snapshot without
            // them still formats in a trace.
            return string.Format("Feature={0}, Id={1}, State={2}, Version={3}, Property={4}",
                Feature,
                Id,
                State,
                Version == null ? "<null>" : Version.VersionText,
                Property == null ? "<null>" : Property.ToString());
        }
    }
}
