// Stand-in for the instrument application's message catalog services (Agilent.SA.InstInterfaces).
namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Gives the resource managers (message catalogs) by name.
    /// </summary>
    public interface ISAResourceManagerFactory
    {
        /// <summary>The manager registered under name, or null.</summary>
        ISAResourceManager GetResourceManager(string name);

        /// <summary>Creates a manager for the catalog at catalogPath and registers it under name.</summary>
        ISAResourceManager CreateResourceManager(string name, string catalogPath);
    }

    /// <summary>
    /// A message catalog: format strings by message key.
    /// </summary>
    public interface ISAResourceManager
    {
        /// <summary>The format string for key, or null when the catalog lacks it.</summary>
        string GetMessage(string key);

        /// <summary>The resource manager that holds messageKey, or null; passed on to IMessageService.</summary>
        object GetResourceManager(string messageKey);
    }
}
