using System;

namespace Agilent.SA.LicenseCommonInterfaces
{
    /// <summary>
    /// How an id names physical licenses in a search or a subscription. The search types AppSw,
    /// Option, Slot and IqBandwidth name a license group, so each includes the LicenseGroupId bit.
    /// </summary>
    [Flags]
    public enum GroupByEnum
    {
        None = 0,
        /// <summary>The feature, given alone or as its key feature:version.</summary>
        Feature = 0x1,
        /// <summary>Prefix, base id and generation of the feature.</summary>
        LicenseId = 0x2,
        LicenseBaseId = 0x4,
        LicenseGroupId = 0x8,
        /// <summary>The feature itself.</summary>
        TemplateId = 0x10,
        /// <summary>The start of the feature.</summary>
        GenerationAggregateId = 0x20,
        /// <summary>Every license the handler holds, installed or not.</summary>
        PotentialPhysicalLicenseOrNot = 0x40,
        /// <summary>Resolved later to LicenseGroupId or TemplateId.</summary>
        LicenseOrTemplateId = 0x80,
        AppSw = 0x100 | LicenseGroupId,
        Option = 0x200 | LicenseGroupId,
        Slot = 0x400 | LicenseGroupId,
        IqBandwidth = 0x800 | LicenseGroupId,
    }

    public static class GroupByEnumUtil
    {
        /// <summary>
        /// True when every bit of <paramref name="mask"/> is set in <paramref name="value"/>.
        /// </summary>
        public static bool IsSet(this GroupByEnum value, GroupByEnum mask)
        {
            return (value & mask) == mask;
        }
    }
}
