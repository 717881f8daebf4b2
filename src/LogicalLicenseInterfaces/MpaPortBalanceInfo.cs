using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// Multiport adapter port balance limits in dB: the largest port imbalance and the range
    /// [MinExternalLoss, MaxExternalLoss] of external loss that may be set. Ordered by max port
    /// imbalance, then max external loss, then min external loss, the wider limits sorting higher.
    /// </summary>
    public class MpaPortBalanceInfo : IComparable, IComparable<MpaPortBalanceInfo>
    {
        #region Limits of the options
        public const double PORT_BALANCE_8dB = 8;
        public const double PORT_BALANCE_20dB = 20;
        public const double PORT_BALANCE_100dB = 100;
        #endregion

        /// <summary>
        /// Nothing licensed: no port imbalance and no external loss (0 dB for all three).
        /// </summary>
        public MpaPortBalanceInfo()
            : this(0, 0, 0)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MpaPortBalanceInfo(double maxPortImbalance, double maxExternalLoss, double minExternalLoss)
        {
            MaxPortImbalance = maxPortImbalance;
            MaxExternalLoss = maxExternalLoss;
            MinExternalLoss = minExternalLoss;
        }

        public double MaxPortImbalance { get; private set; }
        public double MaxExternalLoss { get; private set; }
        public double MinExternalLoss { get; private set; }

        /// <summary>
        /// Keeps the wider limit of each field on its own: the larger max port imbalance, the
        /// larger max external loss and the smaller min external loss (0 dB loss stays allowed).
        /// Returns true if any changed. A null other changes nothing.
        /// </summary>
        public bool UpdateWithMaxValues(MpaPortBalanceInfo other)
        {
            if (other == null)
            {
                return false;
            }
            bool retVal = false;
            if (MaxPortImbalance < other.MaxPortImbalance)
            {
                retVal = true;
                MaxPortImbalance = other.MaxPortImbalance;
            }
            if (MaxExternalLoss < other.MaxExternalLoss)
            {
                retVal = true;
                MaxExternalLoss = other.MaxExternalLoss;
            }
            if (MinExternalLoss > other.MinExternalLoss)
            {
                retVal = true;
                MinExternalLoss = other.MinExternalLoss;
            }
            return retVal;
        }

        public int CompareTo(object obj)
        {
            // Null and objects of other types sort before any value.
            MpaPortBalanceInfo other = obj as MpaPortBalanceInfo;
            if (other == null)
            {
                return 1;
            }
            return CompareTo(other);
        }

        /// <summary>
        /// Wider limits sort higher: a larger max port imbalance decides first, then a larger max
        /// external loss, then a smaller min external loss. PB2 (20, 100, 0) sorts above PB1 (8, 20, 0).
        /// </summary>
        public int CompareTo(MpaPortBalanceInfo other)
        {
            if (other == null)
            {
                return 1;
            }
            int retVal = MaxPortImbalance.CompareTo(other.MaxPortImbalance);
            if (retVal != 0)
            {
                return retVal;
            }
            retVal = MaxExternalLoss.CompareTo(other.MaxExternalLoss);
            if (retVal != 0)
            {
                return retVal;
            }
            return other.MinExternalLoss.CompareTo(MinExternalLoss);
        }

        public override string ToString()
        {
            return string.Format("MaxPortImbalance={0}dB, MaxExternalLoss={1}dB, MinExternalLoss={2}dB", MaxPortImbalance, MaxExternalLoss, MinExternalLoss);
        }
    }
}
