/*
 * Builds a license bundle: one physical license that carries a sorted, duplicate-free set of
 * bundled entries. In the creation-info constructor, each entry from the create info passes
 * through AddBundledEntry. That method drops entries the model factory filters out or that the
 * current OS does not allow, and pins wildcard-version entries to the bundle's own version.
 * Afterwards the accessors hand out copies of the collected entries. A verbose trace lists what
 * was kept. Every public constructor and AddBundledEntry demands a strong-name identity matching
 * PhysicalLicenseCreationInfo.Pub_Key.
 */
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Permissions;
using System.Text;

namespace Agilent.SA.PhysicalLicenses
{
    /// <summary>
    /// A license bundle is a special PhysicalLicense which contains multiple feature specifier strings internally.
    /// The bundled feature strings can overlap with each other. It is up to the caller to know how to properly determine which licenses are enabled based on the
    /// License Status table.
    /// </summary>
    public sealed class PhysicalLicenseBundle : PhysicalLicenseBaseEx
    {
        /// <summary>
        /// Each entry is both key and value, so the list's ordering comes from the entry
        /// comparison, and ContainsKey rejects any entry that compares equal to one already held.
        /// </summary>
        private SortedList<PhysicalLicenseBundleEntryInfo, PhysicalLicenseBundleEntryInfo> m_bundledLicenses = new SortedList<PhysicalLicenseBundleEntryInfo, PhysicalLicenseBundleEntryInfo>();
        private bool m_isModelBundle;

        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = PhysicalLicenseCreationInfo.Pub_Key)]
        public PhysicalLicenseBundle(ILicenseHandler licenseHandler, string feature, string version, string desc, bool isModelBasedBundle = false)
            : base(licenseHandler, feature, version, desc)
        {
            m_isModelBundle = isModelBasedBundle;
        }

        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = PhysicalLicenseCreationInfo.Pub_Key)]
        public PhysicalLicenseBundle(ILicenseHandler licenseHandler, PhysicalLicenseBundleCreateInfo createInfo, IModelPhysicalLicenseFactory modelFactory,
                    string fwVersion, string installedLicenseVersion)
            : base(licenseHandler, createInfo, installedLicenseVersion)
        {
            m_isModelBundle = createInfo.IsModelBasedBundle;
            // Entries arrive in the create info's sorted order; any entry that gets filtered out
            // is simply not added and raises no error.
            foreach (var bundledLicense in createInfo.BundledLicenses.Values)
            {
                AddBundledEntry(bundledLicense, modelFactory, fwVersion);
            }

            if (PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("Created License Bundle {0}, IsModelBundle={1}, {2} bundled licenses:", ToString(), m_isModelBundle ? "Y" : "N", m_bundledLicenses.Count);
                // Groups four entries per trace line. With six entries, the first four follow a
                // line break and are joined by ", ". The counter then resets, so the fifth starts
                // a new indented line and the sixth follows it after ", ".
                int lineCount = 0;
                foreach (var lic in m_bundledLicenses.Values)
                {
                    if (lineCount == 0)
                    {
                        builder.AppendLine();
                        builder.Append("    ");
                    }
                    else
                    {
                        builder.Append(", ");
                    }

                    builder.Append(lic.ToLongString(true, true));
                    lineCount++;
                    if (lineCount >= 4)
                    {
                        lineCount = 0;
                    }
                }

                Trace.WriteLine(builder.ToString(), this.GetType().Name);
            }
        }

        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = PhysicalLicenseCreationInfo.Pub_Key)]
        public void AddBundledEntry(PhysicalLicenseBundleEntryInfo bundledEntry, IModelPhysicalLicenseFactory modelFactory, string fwVersion)
        {
            // A duplicate is ignored before any filtering, so it produces no trace message either.
            if (!m_bundledLicenses.ContainsKey(bundledEntry))
            {
                // A null modelFactory skips the model check entirely, so only the OS test below
                // applies.
                if ((modelFactory != null) && !modelFactory.PassesLicenseFilter(fwVersion, bundledEntry.Feature, true))
                {
                    if (PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format("{0} AddBundledEntry() filtering out {1} as not available on current model configuration", Feature, bundledEntry.ToLongString(true, false)), this.GetType().Name);
                    }
                    return;
                }

                if (bundledEntry.AvailableOnThisOS)
                {
                    var toAdd = bundledEntry;
                    // Matches only when the entry accepts any version and the bundle does not. The
                    // entry is then cloned with the bundle's version text, so the stored copy
                    // reflects the bundle's version. The caller's entry object is left as it was.
                    if (toAdd.Key.MatchAnyVersion && !this.Key.MatchAnyVersion)
                    {
                        toAdd = bundledEntry.Clone(this.Key.VersionText);
                    }

                    m_bundledLicenses.Add(toAdd, toAdd);
                }
                else
                {
                    if (PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format("{0} AddBundledEntry() filtering out {1} as not available on OS {2}", Feature, bundledEntry.ToLongString(true, false), PhysicalLicenseEnumUtil.CurrentOS), this.GetType().Name);
                    }
                }
            }
        }

        public override bool IsLicenseBundle
        {
            get
            {
                // A model-based bundle counts as a bundle even when it holds no entries, for
                // example when every entry was filtered out.
                if (m_bundledLicenses.Count > 0)
                {
                    return true;
                }
                else if (m_isModelBundle)
                {
                    return true;
                }

                return false;
            }
        }

        public override bool IsModelBasedBundle
        {
            get
            {
                return m_isModelBundle;
            }
        }

        public override PhysicalLicenseBundleEntryInfo[] BundledLicenses
        {
            get
            {
                // Callers get null rather than an empty array when nothing is bundled. Otherwise
                // they get a fresh array in sorted order, so changing it does not change this
                // bundle.
                if (m_bundledLicenses.Count == 0)
                {
                    return null;
                }

                PhysicalLicenseBundleEntryInfo[] result = new PhysicalLicenseBundleEntryInfo[m_bundledLicenses.Count];
                m_bundledLicenses.Values.CopyTo(result, 0);
                return result;
            }
        }

        public override PhysicalLicenseBundleEntryInfo[] BundledHwLicenses
        {
            get
            {
                if (m_bundledLicenses.Count == 0)
                {
                    return null;
                }

                // Returns an empty array, not null, when entries exist but none is a hardware
                // feature.
                List<PhysicalLicenseBundleEntryInfo> result = new List<PhysicalLicenseBundleEntryInfo>();
                foreach (var entry in m_bundledLicenses.Values)
                {
                    if (entry.IsHwFeature)
                    {
                        result.Add(entry);
                    }
                }

                return result.ToArray();
            }
        }
    }
}
