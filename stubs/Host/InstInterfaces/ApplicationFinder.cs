// Stand-in for the instrument application's application directory: knows no application.
namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// An IApplicationFinder that knows no application.
    /// </summary>
    public class ApplicationFinder : IApplicationFinder
    {
        /// <summary>
        /// Null: no feature has application information here.
        /// </summary>
        public IApplicationInfo GetApplicationInfo(string feature)
        {
            return null;
        }
    }
}
