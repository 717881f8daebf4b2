//----------------------------
// USINGS
//----------------------------
using System;
using System.Collections.Generic;
using System.Text;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key EMU
    /// </summary>
    public class EMC : LogicalLicenseBase
    {
        /// <summary>
        /// Option code that sets EmcOptionKey in the property's dictionary.
        /// </summary>
        internal const string EMC_OPTION_CODE = "EMC"; // EMC firmware opption

        /// <summary>
        /// Base id that sets EmiReceiverKey; DetermineLicenseKeyValue compares the key's BaseId to
        /// this value.
        /// </summary>
        internal const string EMC_APP_ID = "6141";     // EMC Emissions application. We assume this will be the singular, incremental license that matches

        /// <summary>
        /// Key use for EMI Receiver feature/option dictionary
        /// </summary>
        public const string EmiReceiverKey = "EmiReceiver";

        /// <summary>
        /// Key use for EMC product feature/option dictionary
        /// </summary>
        public const string EmcOptionKey = "EMC";

        /// <summary>
        /// Constructor.
        /// </summary>
        public EMC()
        {
            Feature = "EMC";
            DisplayFeature = Feature;
            AddId(EMC_OPTION_CODE, Agilent.SA.LicenseCommonInterfaces.GroupByEnum.AppSw);
            // Registers the EMC emissions application id alongside the EMC option, so either kind
            // of key is evaluated for this license.
            AddApplicationId(EMC_APP_ID, "A", null); // Simple incremental add on license.
        }

        /// <summary>
        /// Creates the property and evaluator used for this license.
        /// </summary>
        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // The property is named after the runtime type, so a subclass would report its own
            // name.
            var tmpProp = new EmcProperty(this.GetType().Name);
            property = tmpProp;
            // The evaluator and property share the same instance, so evaluator updates land in the
            // returned property.
            evaluator = new LogicalLicenseEvaluator<EmcLicenseDictionary, EmcProperty>(tmpProp);
        }

        /// <summary>
        /// For EMC Licenses, there is no enhancement level.
        /// </summary>
        public class EmcLicenseDictionary : Dictionary<string, bool>, IComparable, IComparable<Dictionary<string, bool>>
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            public EmcLicenseDictionary()
            {
                // A new dictionary always starts with both keys present and false, never empty.
                Reset();
            }

            /// <summary>
            /// Resets the dictionary. It is not resettable while the SA is ON, so
            /// there is no need to put call it anytime during acquisition or between data acquisitions.
            /// </summary>
            public void Reset()
            {
                // Clearing first keeps Add from throwing on keys already present.
                Clear();
                Add(EmcOptionKey, false);
                Add(EmiReceiverKey, false);
            }

            /// <summary>
            /// Compares the current instance with another dictionary and returns an integer that
            /// indicates whether the current instance precedes, follows, or occurs in the same position
            /// in the sort order as the other object.
            /// </summary>
            /// <param name="other">Another dictionary to compare to.</param>
            /// <returns>
            /// Less than zero: This is less than the other parameter.
            /// Zero: This is equal to the other parameter.
            /// Greater than zero: This is greater than the other parameter.
            /// </returns>
            public int CompareTo(Dictionary<string, bool> other)
            {
                // Ordering is by sorted keys first, then by values, then by count; false sorts
                // before true, so an enabled feature makes a dictionary larger.
                int retVal = 0;
                // do a paired paired-wise comparison of keys. Use a sorted list to do the comparison
                var thisKeys = new List<string>(this.Keys);
                // Sorting makes the comparison independent of insertion order.
                thisKeys.Sort();
                var otherKeys = new List<string>(other.Keys);
                otherKeys.Sort();

                // Compare key-pairs from smaller of the two dictionaries
                var pairCount = Math.Min(this.Count, other.Count);
                for (int index = 0; index < pairCount; index++)
                {
                    // Keys are compared with the current culture's string ordering.
                    retVal = thisKeys[index].CompareTo(otherKeys[index]);
                    if (retVal != 0)
                    {
                        return retVal;
                    }
                    // Looks up other by this dictionary's key; that is safe because the keys at
                    // this position were just found equal.
                    retVal = this[thisKeys[index]].CompareTo(other[thisKeys[index]]);
                    if (retVal != 0)
                    {
                        return retVal;
                    }
                }
                // the final test - dictionaries are the same size
                retVal = Count.CompareTo(other.Count);
                return retVal;
            }

            /// <summary>
            /// Compares the current instance with another dictionary and returns an integer that
            /// indicates whether the current instance precedes, follows, or occurs in the same position
            /// in the sort order as the other object.
            /// </summary>
            /// <param name="obj">Another object to compare to.</param>
            /// <returns>
            /// Greater than zero: If input object is null, or not of type Dictionary&lt;string,bool>.
            /// Less than zero: This is less than the other parameter.
            /// Zero: This is equal to the other parameter.
            /// Greater than zero: This is greater than the other parameter.
            /// </returns>
            public int CompareTo(object obj)
            {
                if (obj == null)
                {
                    // Null sorts before any dictionary.
                    return 1;
                }

                var other = obj as Dictionary<string, bool>;
                if (other == null)
                {
                    // Objects that are not a Dictionary<string, bool> also sort before this one
                    // rather than throwing.
                    return 1;
                }
                return CompareTo(other);
            }

            /// <summary>
            /// Debug feature: Returns string representation of license Dictionary
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder();
                sb.AppendFormat("Count={0}", Count);
                foreach (var kvp in this)
                {
                    // Y and N keep the debug line short, for example "Count=2, [EMC]=Y,
                    // [EmiReceiver]=N".
                    sb.AppendFormat(", [{0}]={1}", kvp.Key, (kvp.Value ? "Y" : "N"));
                }
                return sb.ToString();
            }
        }
    }
}
