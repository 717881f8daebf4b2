using System;

namespace Agilent.SA.Util
{
    /// <summary>
    /// The bands and frequencies in which the preselector may be bypassed: bands
    /// LowestBypassBand to HighestBypassBand, from LowestBypassFreq to HighestBypassFreq (Hz), with
    /// band 2 from LowestBypassFreqBand2 to HighestBypassFreqBand2. A band of -1 means no bypass
    /// band; the frequencies then keep their defaults of 0 to double.MaxValue.
    /// </summary>
    public class PreselectorBypassHelper : IComparable, IComparable<PreselectorBypassHelper>
    {
        #region Default numbers
        public const int NoBypassBand = -1;
        public const double DefaultLowestBypassFreq = 0.0;
        public const double DefaultHighestBypassFreq = double.MaxValue;
        #endregion

        /// <summary>
        /// Nothing licensed: no bypass band, frequencies at their defaults.
        /// </summary>
        public PreselectorBypassHelper()
            : this(NoBypassBand, NoBypassBand, DefaultLowestBypassFreq, DefaultHighestBypassFreq, DefaultLowestBypassFreq, DefaultHighestBypassFreq)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PreselectorBypassHelper(int lowestBypassBand, int highestBypassBand, double lowestBypassFreq, double highestBypassFreq,
            double lowestBypassFreqBand2, double highestBypassFreqBand2)
        {
            LowestBypassBand = lowestBypassBand;
            HighestBypassBand = highestBypassBand;
            LowestBypassFreq = lowestBypassFreq;
            HighestBypassFreq = highestBypassFreq;
            LowestBypassFreqBand2 = lowestBypassFreqBand2;
            HighestBypassFreqBand2 = highestBypassFreqBand2;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">Other object to copy</param>
        public PreselectorBypassHelper(PreselectorBypassHelper other)
        {
            CopyFrom(other);
        }

        public int LowestBypassBand { get; private set; }
        public int HighestBypassBand { get; private set; }
        public double LowestBypassFreq { get; private set; }
        public double HighestBypassFreq { get; private set; }
        public double LowestBypassFreqBand2 { get; private set; }
        public double HighestBypassFreqBand2 { get; private set; }

        /// <summary>
        /// True when there is a bypass band (both band numbers are 0 or more).
        /// </summary>
        public bool HasBypassBands
        {
            get { return LowestBypassBand >= 0 && HighestBypassBand >= 0; }
        }

        /// <summary>
        /// Merges the band info of other; returns true if anything changed. Info without a bypass
        /// band adds nothing; info with one replaces a value that has none; two values with bands
        /// widen to the lower lowest band and frequencies and the higher highest band and
        /// frequencies. A null other changes nothing.
        /// </summary>
        public bool UpdateBandInfo(PreselectorBypassHelper other)
        {
            if (other == null || !other.HasBypassBands)
            {
                return false;
            }
            if (!HasBypassBands)
            {
                bool changed = CompareTo(other) != 0;
                CopyFrom(other);
                return changed;
            }

            bool retVal = false;
            if (LowestBypassBand > other.LowestBypassBand)
            {
                retVal = true;
                LowestBypassBand = other.LowestBypassBand;
            }
            if (HighestBypassBand < other.HighestBypassBand)
            {
                retVal = true;
                HighestBypassBand = other.HighestBypassBand;
            }
            if (LowestBypassFreq > other.LowestBypassFreq)
            {
                retVal = true;
                LowestBypassFreq = other.LowestBypassFreq;
            }
            if (HighestBypassFreq < other.HighestBypassFreq)
            {
                retVal = true;
                HighestBypassFreq = other.HighestBypassFreq;
            }
            if (LowestBypassFreqBand2 > other.LowestBypassFreqBand2)
            {
                retVal = true;
                LowestBypassFreqBand2 = other.LowestBypassFreqBand2;
            }
            if (HighestBypassFreqBand2 < other.HighestBypassFreqBand2)
            {
                retVal = true;
                HighestBypassFreqBand2 = other.HighestBypassFreqBand2;
            }
            return retVal;
        }

        public int CompareTo(object obj)
        {
            // Null and objects of other types sort before any value.
            PreselectorBypassHelper other = obj as PreselectorBypassHelper;
            if (other == null)
            {
                return 1;
            }
            return CompareTo(other);
        }

        /// <summary>
        /// A value with bypass bands sorts above one without. Then the wider value sorts higher,
        /// field by field: lower lowest band, higher highest band, lower lowest frequency, higher
        /// highest frequency, and the same for band 2.
        /// </summary>
        public int CompareTo(PreselectorBypassHelper other)
        {
            if (other == null)
            {
                return 1;
            }
            int retVal = HasBypassBands.CompareTo(other.HasBypassBands);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = other.LowestBypassBand.CompareTo(LowestBypassBand);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = HighestBypassBand.CompareTo(other.HighestBypassBand);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = other.LowestBypassFreq.CompareTo(LowestBypassFreq);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = HighestBypassFreq.CompareTo(other.HighestBypassFreq);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = other.LowestBypassFreqBand2.CompareTo(LowestBypassFreqBand2);
            if (retVal != 0)
            {
                return retVal;
            }
            return HighestBypassFreqBand2.CompareTo(other.HighestBypassFreqBand2);
        }

        public override string ToString()
        {
            string bands = HasBypassBands ? string.Format("{0}..{1}", LowestBypassBand, HighestBypassBand) : "none";
            return string.Format("Bands={0}, Freq={1}..{2}, Band2Freq={3}..{4}",
                bands, LowestBypassFreq, HighestBypassFreq, LowestBypassFreqBand2, HighestBypassFreqBand2);
        }

        private void CopyFrom(PreselectorBypassHelper other)
        {
            LowestBypassBand = other.LowestBypassBand;
            HighestBypassBand = other.HighestBypassBand;
            LowestBypassFreq = other.LowestBypassFreq;
            HighestBypassFreq = other.HighestBypassFreq;
            LowestBypassFreqBand2 = other.LowestBypassFreqBand2;
            HighestBypassFreqBand2 = other.HighestBypassFreqBand2;
        }
    }
}
