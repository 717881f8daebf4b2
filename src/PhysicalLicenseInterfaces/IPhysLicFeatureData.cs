using System;
using System.Collections.Generic;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// The template a feature string is identified by: its fields and how they are used.
    /// </summary>
    public interface IPhysLicFeatureTemplateData : IComparable<IPhysLicFeatureTemplateData>
    {
        string ID { get; }
        string LicenseGroupId { get; }
        LicenseSpecialGroupEnum LicenseSpecialGroup { get; }
        string BaseId { get; }
        string Prefix { get; }
        string Generation { get; }
        string HwAccessType { get; }
        string Option { get; }
        string Tier { get; }
        bool UsesPrefix { get; }
        bool PrefixIsDynamic { get; }
        bool UsesGeneration { get; }
        bool UsesHwAccessType { get; }
        bool HwAccessTypeIsDynamic { get; }
        bool UsesOption { get; }
        bool UsesStandardOptions { get; }
        bool UsesTier { get; }
        string Summary { get; }
        IPhysLicFeatureResolvedData ResolveFields(string feature);
    }

    /// <summary>
    /// The fields of one feature string, resolved through its template.
    /// </summary>
    public interface IPhysLicFeatureResolvedData : IComparable<IPhysLicFeatureResolvedData>
    {
        string Feature { get; }
        string Prefix { get; }
        string BaseId { get; }
        string Generation { get; }
        string Tier { get; }
        string Option { get; }
        bool UsesPrefix { get; }
        bool UsesGeneration { get; }
        bool UsesTier { get; }
        bool UsesOption { get; }
        HwAccessAllowedType HwAccessAllowed { get; }
    }

    /// <summary>
    /// Finds the template of a feature string.
    /// </summary>
    public interface IFeatureToFeatureData
    {
        IPhysLicFeatureTemplateData FindFeature(string feature);
        IEnumerable<IPhysLicFeatureTemplateData> GetIdsForLicenseGroup(LicenseSpecialGroupEnum licenseGroup);
    }
}
