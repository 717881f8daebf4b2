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
    /// What a logical license tells about itself: whether it is licensed.
    /// </summary>
    public interface ILogicalLicenseInfo
    {
        /// <summary>
        /// True while the feature is licensed.
        /// </summary>
        bool State { get; }
    }

    /// <summary>
    /// A logical license.
    /// </summary>
    public interface ILogicalLicense : ILogicalLicenseInfo
    {
    }

    /// <summary>
    /// Marks a logical license that an application can be asked about.
    /// </summary>
    public interface IAppInfoLogicalLicense
    {
    }
}
