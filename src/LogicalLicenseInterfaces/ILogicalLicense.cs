using System;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// Names the feature of a logical license.
    /// </summary>
    public interface ILogicalLicenseId
    {
        /// <summary>
        /// The feature string, for example "Preamplifier".
        /// </summary>
        string Feature { get; }
    }

    /// <summary>
    /// What a logical license tells about itself: feature, availability, version and property.
    /// </summary>
    public interface ILogicalLicenseInfo
    {
        /// <summary>
        /// The feature string.
        /// </summary>
        string Feature { get; }

        /// <summary>
        /// The version of the physical license that enables the feature.
        /// </summary>
        PhysicalLicenseVersion Version { get; }

        /// <summary>
        /// True while the feature is licensed.
        /// </summary>
        bool State { get; }

        /// <summary>
        /// The value the license holds besides its state.
        /// </summary>
        ILogicalLicensePropertyBase Property { get; }

        /// <summary>
        /// The feature as shown to the user.
        /// </summary>
        string DisplayFeature { get; }

        /// <summary>
        /// The license id.
        /// </summary>
        string Id { get; }
    }

    /// <summary>
    /// A logical license: its info plus an event when its state, property or version changes.
    /// </summary>
    public interface ILogicalLicense : ILogicalLicenseInfo
    {
        /// <summary>
        /// Raised with a LogicalLicenseChangedEventArgs when the license changes.
        /// </summary>
        event EventHandler Changed;
    }

    /// <summary>
    /// Marks a logical license that an application can be asked about.
    /// </summary>
    public interface IAppInfoLogicalLicense
    {
    }
}
