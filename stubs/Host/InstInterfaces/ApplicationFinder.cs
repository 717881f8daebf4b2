// Stand-in for the instrument application's application directory: answers from a small table.
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// An IApplicationFinder that answers from a table of feature to titles.
    /// </summary>
    public class ApplicationFinder : IApplicationFinder
    {
        private readonly Dictionary<string, ApplicationInfo> _infos = new Dictionary<string, ApplicationInfo>();
        private readonly object _stateLock = new object();

        /// <summary>
        /// Sets the titles (comma-separated, main title first) of feature.
        /// </summary>
        public void Add(string feature, string titles)
        {
            lock (_stateLock)
            {
                _infos[feature] = new ApplicationInfo(titles);
            }
        }

        /// <summary>
        /// The information added for feature, or null when none was added.
        /// </summary>
        public IApplicationInfo GetApplicationInfo(string feature)
        {
            lock (_stateLock)
            {
                ApplicationInfo info;
                if ((feature != null) && _infos.TryGetValue(feature, out info))
                {
                    return info;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The titles of one application feature.
    /// </summary>
    public class ApplicationInfo : IApplicationInfo
    {
        public ApplicationInfo(string titles)
        {
            Titles = titles;
        }

        public string Titles { get; private set; }
    }
}
