namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// What happened to a logical license; Added, Removed and Changed follow the physical license
    /// event that caused it.
    /// </summary>
    public enum LogicalLicenseEventType
    {
        None = 0,
        /// <summary>A change whose cause is not known (yet).</summary>
        ChangeUnknown,
        Added,
        Removed,
        Changed,
        /// <summary>The enabling license ran out.</summary>
        Expired,
    }

    /// <summary>
    /// The part of a logical license that a change notification is about.
    /// </summary>
    public enum LogicalLicenseInfoItem
    {
        State,
        Property,
        Version,
        EnablesUi,
    }

    /// <summary>
    /// The kinds of user interface a logical license can be asked about (LogicalLicenseBase.EnablesForUI).
    /// </summary>
    public enum UiType
    {
        Full,
        Constrained,
    }
}
