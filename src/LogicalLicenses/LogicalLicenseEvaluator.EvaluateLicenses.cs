/*
 * Turns a set of physical license keys into the logical property's value. Each active key becomes
 * one entry, the dependency step may disable some entries, and then the property is rebuilt from
 * the entries still OK. The result reports whether the value changed, whether any entry was
 * usable, the preferred license and the highest version among the usable keys.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
	public partial class LogicalLicenseEvaluator<TVal, TProp>
	{
		#region Implementation
		/// <summary>
		/// Each key in an active state gives an entry with the property's value for that key.
		/// After the dependencies are applied, the property is reset and updated with every entry
		/// still OK.
		/// </summary>
		public override LogLicEvalResult EvaluateLicenses(IEnumerable<PhysicalLicenseKey> licenseKeys)
		{
			// Keyed by license key, so entries are visited in key order and a key listed twice
			// yields one entry.
			SortedDictionary<PhysicalLicenseKey, LicenseEvalEntry> licenses = new SortedDictionary<PhysicalLicenseKey, LicenseEvalEntry>();
			foreach (PhysicalLicenseKey key in licenseKeys)
			{
				IPhysicalLicenseInfo license = LicenseHandler.GetPhysicalLicenseInfo(key);
				if ((license != null) && PhysicalLicenseInfo.IsAnActiveState(license.State) && !licenses.ContainsKey(key))
				{
					licenses.Add(key, new LicenseEvalEntry(license, LogLicProperty.GetValue(key)));
				}
			}

			// Overrides may set OK to false here; the flag-map evaluator disables every entry when
			// none has the base feature.
			ApplyDependencies(licenses);

			// The old value must be copied before Reset, or the change test below would compare
			// the property with itself.
			TVal oldValue = LogLicProperty.CopyValue();
			LogLicProperty.Reset();

			bool anyAvailable = false;
			LicenseEvalEntry preferred = null;
			PhysicalLicenseVersion maxVersion = null;
			foreach (LicenseEvalEntry entry in licenses.Values)
			{
				// This runs before the OK check, so an override sees every entry; the base
				// implementations ignore entries that are not OK.
				preferred = UpdatePreferredLicense(preferred, entry);
				if (!entry.OK)
				{
					continue;
				}

				anyAvailable = true;
				LogLicProperty.Update(entry.PhysLicense.Key.ToString(), entry.Value);
				if (entry.PhysLicense.Key.Version.CompareTo(maxVersion) > 0)
				{
					maxVersion = entry.PhysLicense.Key.Version;
				}
			}

			// With no usable entry the property stays at its reset value, so losing all licenses
			// still reports a change.
			bool changed = Comparer<TVal>.Default.Compare(oldValue, LogLicProperty.Value) != 0;
			LogLicEvalResult result = new LogLicEvalResult(changed, anyAvailable, preferred == null ? null : preferred.PhysLicense, maxVersion);
			if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
			{
				Trace.WriteLine(string.Format("EvaluateLicenses: {0}", result), DebugCategory);
			}
			return result;
		}
		#endregion
	}
}
