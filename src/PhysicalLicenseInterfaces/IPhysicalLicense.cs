using System;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    public interface IPhysicalLicenseId : IComparable<IPhysicalLicenseId>
    {
        string Feature { get; }
        string Version { get; }
        PhysicalLicenseKey Key { get; }
    }

    /// <summary>
    /// What a physical license and the definition it is created from have in common.
    /// </summary>
    public interface IPhysicalLicBaseInfo : IPhysicalLicenseId
    {
        string Description { get; }
        EnablesUiType EnablesUI { get; }
        HwAccessAllowedType EnablesHwAccess { get; }
        bool IsLicenseBundle { get; }
        bool IsModelBasedBundle { get; }
        string StateSummary { get; }
        IPhysLicFeatureTemplateData TemplateData { get; }
        IPhysLicFeatureResolvedData FeatureData { get; }
    }

    public interface IPhysicalLicenseInfo : IPhysicalLicBaseInfo
    {
        PhysicalLicenseState State { get; }
        bool IsActiveState { get; }
        int EnhancementLevel { get; }
    }

    public interface IPhysicalLicense : IPhysicalLicenseInfo
    {
        event PhysicalLicenseChangeEventDelegate Changed;
        string PublicKeyToken { get; }
        IPhysicalLicenseProvider Provider { get; set; }
        PhysicalLicenseBundleEntryInfo[] BundledLicenses { get; }
        PhysicalLicenseBundleEntryInfo[] BundledHwLicenses { get; }
        bool IsValid();
        void Validate();
        bool MergeDefinition(IPhysicalLicenseCreationInfo other);
    }

    /// <summary>
    /// The definition a physical license is created from.
    /// </summary>
    public interface IPhysicalLicenseCreationInfo : IPhysicalLicBaseInfo, IComparable
    {
        EnhancementVersionToLevelTable EnhancementLevel { get; }
        IPhysicalLicense CreateInstance(ILicenseHandler licenseHandler, string installedLicenseVersion);
    }

    /// <summary>
    /// The licence server: whether a license is installed, and its checkout.
    /// </summary>
    public interface IPhysicalLicenseProvider
    {
        string Name { get; }
        bool AllowsCheckout { get; }
        PhysLicCheckoutState GetCheckoutState(PhysicalLicenseKey key);
        bool IsActiveLicense(PhysicalLicenseKey key);
        bool TryCheckout(PhysicalLicenseKey key);
        bool TryCheckin(PhysicalLicenseKey key);
    }

    /// <summary>
    /// A catalog of the physical licenses an application knows.
    /// </summary>
    public interface IPhysicalLicenseFactory
    {
        IPhysicalLicenseCreationInfo[] LicenseList { get; }
        IPhysicalLicense CreatePhysicalLicense(ILicenseHandler licenseHandler, IPhysicalLicenseCreationInfo createInfo,
            IModelPhysicalLicenseFactory modelFactory, string fwVersion, string installedLicenseVersion);
    }

    /// <summary>
    /// A model's filter of the features it supports.
    /// </summary>
    public interface IModelPhysicalLicenseFactory
    {
        bool PassesLicenseFilter(string fwVersion, string feature, bool isBundledEntry);
    }
}
