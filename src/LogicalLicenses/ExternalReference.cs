using System;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.Types;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Frequency range for the external reference, ordered by min first and then by max.
    /// </summary>
    public class ExternalRefValue : IComparable, IComparable<ExternalRefValue>
    {
        #region Default numbers
        /// <summary>
        /// With min and max both at 10 MHz, the default range is a single frequency.
        /// </summary>
        public const double DefaultMinFreq = 10E6; //10.0 MHz
        public const double DefaultMaxFreq = 10E6; //10.0 MHz
        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public ExternalRefValue(double minFreq = DefaultMinFreq, double maxFreq = DefaultMaxFreq)
        { 
            _initialMinFreq = minFreq;
            _initialMaxFreq = maxFreq;
            // Starts from the initial bounds so that Reset and construction give the same state.
            Reset();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">Other object to copy</param>
        public ExternalRefValue(ExternalRefValue other)
        {
            _initialMinFreq = other._initialMinFreq;
            _initialMaxFreq = other._initialMaxFreq;
            // Copies the current bounds as well as the initial ones, so a copy that has been
            // widened keeps its widened range.
            MinFreq = other.MinFreq;
            MaxFreq = other.MaxFreq;
        }

        public double MinFreq { get; private set; }
        public double MaxFreq { get; private set; }

        // Allows the caller to reset values
        public void Reset()
        {
            MinFreq = _initialMinFreq;
            MaxFreq = _initialMaxFreq;
        }

        // Updates with lesser min and larger max - returns true if changed
        public bool Update(ExternalRefValue other)
        {
            bool retVal = false;
            if (MinFreq > other.MinFreq)
            {
                retVal = true;
                MinFreq = other.MinFreq;
            }
            if (MaxFreq < other.MaxFreq)
            {
                retVal = true;
                MaxFreq = other.MaxFreq;
            }
            return retVal;
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // Null and non-ExternalRefValue objects sort before any value.
                return 1;
            }
            ExternalRefValue other = obj as ExternalRefValue;
            if (other == null)
            {
                return 1;
            }
            return CompareTo(other);
        }

        /// <summary>
        /// A.CompareTo(B) returns a value that is. 
        /// Value Condition Less than zero if A &lt; B. 
        /// Zero if A == B. 
        /// Greater than zero if A &gt; B.
        /// Comparison is done by min frequency first, and max frequency second.  If ordered by increasing
        /// frequency range (narrower ranges first), then it's easier to check for similinar ranges using this method.
        /// </summary>
        /// <param name="other">Value to compare frequencies with</param>
        public int CompareTo(ExternalRefValue other)
        {
            // Sort from narrowest range to widest
            int retVal = 0;
            retVal = MinFreq.CompareTo(other.MinFreq);
            if (retVal != 0)
            {
                return retVal;
            }
            // Ties on min are broken by max, so 10 to 10 sorts before 10 to 20.
            retVal = MaxFreq.CompareTo(other.MaxFreq);
            return retVal;
        }

        public override string ToString()
        {
            return string.Format("Min={0}, Max={1}", MinFreq, MaxFreq);
        }

        private double _initialMinFreq;
        private double _initialMaxFreq;
    }

    public class ExternalRefProperty : LogicalLicensePropertyBase<ExternalRefValue>
    {
        /// <summary>
        /// A null default is replaced by the 10 MHz single-frequency range.
        /// </summary>
        public ExternalRefProperty(string logLicName, ExternalRefValue defaultValue = null)
            : base(logLicName, defaultValue ?? new ExternalRefValue(ExternalRefValue.DefaultMinFreq, ExternalRefValue.DefaultMaxFreq))
        {
        }

        public override ExternalRefValue Value { get; protected set; }

        public override ExternalRefValue CopyValue(ExternalRefValue value)
        {
            return new ExternalRefValue(value);
        }

        protected override void ResetValue()
        {
            // Resets in place to the initial bounds rather than creating a new object.
            Value.Reset();
        }

        protected override bool UpdateValue(ExternalRefValue other)
        {
            return Value.Update(other);
        }

        protected override ExternalRefValue DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            // override with defaults to ensure we always return a value, but it isn't driven by the license key
            return new ExternalRefValue(ExternalRefValue.DefaultMinFreq, ExternalRefValue.DefaultMaxFreq);
        }
    }

    /// <summary>
    /// Uses option code R13; the range is never read from the key.
    /// </summary>
    public class ExternalReference : SimpleHwLogicalLicenseNoDisplayTerm
    {
        public ExternalReference() : base("R13", "ExternalReference")
        {
        }

        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            var prop = new ExternalRefProperty(GetType().Name);
            property = prop;
            evaluator = new LogicalLicenseEvaluator<ExternalRefValue, ExternalRefProperty>(prop);
        }
    }
}
