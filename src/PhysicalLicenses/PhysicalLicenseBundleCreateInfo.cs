/*
 * Collects the definition of a bundle before any license instance exists: the base creation info
 * plus a sorted set of bundled entries. AddBundledEntry keeps only entries allowed on the current
 * OS and skips duplicates. MergeDefinition folds the entries of another bundle definition with the
 * same feature and version into this one. PhysicalLicenseBundle later reads BundledLicenses and
 * applies the model filter.
 */
using Agilent.SA.PhysicalLicenseInterfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Permissions;

namespace Agilent.SA.PhysicalLicenses
{
    public sealed class PhysicalLicenseBundleCreateInfo : PhysicalLicenseCreationInfo
    {
        private bool m_isModelBundle;
        private SortedList<PhysicalLicenseBundleEntryInfo, PhysicalLicenseBundleEntryInfo> m_bundledLicenses = new SortedList<PhysicalLicenseBundleEntryInfo, PhysicalLicenseBundleEntryInfo>();

        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = PhysicalLicenseCreationInfo.Pub_Key)]
        public PhysicalLicenseBundleCreateInfo(string feature, string version, string description, bool isModelBundle = false)
            : base(feature, version, description)
        {
            m_isModelBundle = isModelBundle;
        }

        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = PhysicalLicenseCreationInfo.Pub_Key)]
        public PhysicalLicenseBundleCreateInfo(string feature, string version, string description, PhysicalLicenseBundleEntryInfo[] bundledEntries, bool isModelBundle = false)
            : this(feature, version, description, isModelBundle)
        {
            foreach (var e in bundledEntries)
            {
                AddBundledEntry(e);
            }
        }

        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = PhysicalLicenseCreationInfo.Pub_Key)]
        public void AddBundledEntry(PhysicalLicenseBundleEntryInfo bundledEntry)
        {
            if (!m_bundledLicenses.ContainsKey(bundledEntry))
            {
                // At this stage only the OS is checked; model filtering happens when a
                // PhysicalLicenseBundle is built from this info.
                if (bundledEntry.AvailableOnThisOS)
                {
                    m_bundledLicenses.Add(bundledEntry, bundledEntry);
                }
                else
                {
                    if (PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format("AddBundledEntry() filtering out {0} as not available on OS {1}", bundledEntry.ToLongString(true, false), PhysicalLicenseEnumUtil.CurrentOS),
                                            string.Format("{0}[{1}]", GetType().Name, Feature));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the field itself, so anything a caller adds or removes changes this definition.
        /// </summary>
        public SortedList<PhysicalLicenseBundleEntryInfo, PhysicalLicenseBundleEntryInfo> BundledLicenses
        {
            get
            {
                return m_bundledLicenses;
            }
        }

        public override bool IsLicenseBundle
        {
            get
            {
                // Always true, even with no entries, unlike PhysicalLicenseBundle, where it
                // depends on entries or the model flag.
                return true;
            }
        }

        public override bool IsModelBasedBundle
        {
            get
            {
                return m_isModelBundle;
            }
        }

        public override bool MergeDefinition(IPhysicalLicenseCreationInfo other)
        {
            // If the base rejects the merge because the feature or version differs, it returns
            // false, but the entry loop below still runs whenever other is a bundle definition.
            bool changed = base.MergeDefinition(other);

            // Entries from the other definition are added directly, not through AddBundledEntry.
            // Each one not already present marks the result as changed.
            if (other is PhysicalLicenseBundleCreateInfo)
            {
                var bundleOther = other as PhysicalLicenseBundleCreateInfo;
                foreach (var licInfo in bundleOther.m_bundledLicenses.Values)
                {
                    if (!m_bundledLicenses.ContainsKey(licInfo))
                    {
                        m_bundledLicenses.Add(licInfo, licInfo);
                        changed = true;
                    }
                }
            }

            return changed;
        }
    }
}
