using System;

namespace Agilent.SA.BaseTypes
{
    /// <summary>
    /// The analysis bandwidth limits in Hz for narrow RF, wide RF, real BBIQ and complex BBIQ.
    /// Ordered by wide RF first (the bandwidth the options are named after), then narrow RF, real
    /// BBIQ and complex BBIQ.
    /// </summary>
    public class InformationBwMaximums : IComparable, IComparable<InformationBwMaximums>
    {
        #region Default numbers
        /// <summary>
        /// The base limits without a bandwidth option: 10 MHz real and 20 MHz complex.
        /// </summary>
        public const double DefaultNarrowRF = 10e6;
        public const double DefaultWideRF = 10e6;
        public const double DefaultBbiqReal = 10e6;
        public const double DefaultBbiqComplex = 20e6;
        #endregion

        /// <summary>
        /// Constructor; the defaults give the base limits of nothing licensed.
        /// </summary>
        public InformationBwMaximums(double narrowRF = DefaultNarrowRF, double wideRF = DefaultWideRF,
            double bbiqReal = DefaultBbiqReal, double bbiqComplex = DefaultBbiqComplex)
        {
            NarrowRF = narrowRF;
            WideRF = wideRF;
            BbiqReal = bbiqReal;
            BbiqComplex = bbiqComplex;
        }

        public double NarrowRF { get; private set; }
        public double WideRF { get; private set; }
        public double BbiqReal { get; private set; }
        public double BbiqComplex { get; private set; }

        /// <summary>
        /// Keeps the larger bandwidth of each of the four limits, each on its own; returns true if
        /// any changed. A null other changes nothing.
        /// </summary>
        public bool UpdateWithMaxBWs(InformationBwMaximums other)
        {
            if (other == null)
            {
                return false;
            }
            bool retVal = false;
            if (NarrowRF < other.NarrowRF)
            {
                retVal = true;
                NarrowRF = other.NarrowRF;
            }
            if (WideRF < other.WideRF)
            {
                retVal = true;
                WideRF = other.WideRF;
            }
            if (BbiqReal < other.BbiqReal)
            {
                retVal = true;
                BbiqReal = other.BbiqReal;
            }
            if (BbiqComplex < other.BbiqComplex)
            {
                retVal = true;
                BbiqComplex = other.BbiqComplex;
            }
            return retVal;
        }

        public int CompareTo(object obj)
        {
            // Null and objects of other types sort before any value.
            InformationBwMaximums other = obj as InformationBwMaximums;
            if (other == null)
            {
                return 1;
            }
            return CompareTo(other);
        }

        /// <summary>
        /// Wider bandwidths sort higher: wide RF decides first, then narrow RF, real BBIQ and
        /// complex BBIQ.
        /// </summary>
        public int CompareTo(InformationBwMaximums other)
        {
            if (other == null)
            {
                return 1;
            }
            int retVal = WideRF.CompareTo(other.WideRF);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = NarrowRF.CompareTo(other.NarrowRF);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = BbiqReal.CompareTo(other.BbiqReal);
            if (retVal != 0)
            {
                return retVal;
            }
            return BbiqComplex.CompareTo(other.BbiqComplex);
        }

        public override string ToString()
        {
            return string.Format("NarrowRF={0}, WideRF={1}, BbiqReal={2}, BbiqComplex={3}", NarrowRF, WideRF, BbiqReal, BbiqComplex);
        }
    }
}
