using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// The largest numbers of DUT inputs and outputs the True MIMO options license, ordered by
    /// inputs first and then by outputs.
    /// </summary>
    public class TrueMimoMaximums : IComparable, IComparable<TrueMimoMaximums>
    {
        #region Default numbers
        /// <summary>
        /// Without a True MIMO option the instrument has one input and one output.
        /// </summary>
        public const int DefaultMaxDutInputs = 1;
        public const int DefaultMaxDutOutputs = 1;
        #endregion

        /// <summary>
        /// Constructor; the defaults give the 1x1 value of nothing licensed.
        /// </summary>
        public TrueMimoMaximums(int maxDutInputs = DefaultMaxDutInputs, int maxDutOutputs = DefaultMaxDutOutputs)
        {
            MaxDutInputs = maxDutInputs;
            MaxDutOutputs = maxDutOutputs;
        }

        public int MaxDutInputs { get; private set; }
        public int MaxDutOutputs { get; private set; }

        /// <summary>
        /// Keeps the larger input count and the larger output count, each on its own; returns true
        /// if either changed. A null other changes nothing.
        /// </summary>
        public bool UpdateWithMaxInOut(TrueMimoMaximums other)
        {
            if (other == null)
            {
                return false;
            }
            bool retVal = false;
            if (MaxDutInputs < other.MaxDutInputs)
            {
                retVal = true;
                MaxDutInputs = other.MaxDutInputs;
            }
            if (MaxDutOutputs < other.MaxDutOutputs)
            {
                retVal = true;
                MaxDutOutputs = other.MaxDutOutputs;
            }
            return retVal;
        }

        public int CompareTo(object obj)
        {
            // Null and objects of other types sort before any value.
            TrueMimoMaximums other = obj as TrueMimoMaximums;
            if (other == null)
            {
                return 1;
            }
            return CompareTo(other);
        }

        /// <summary>
        /// More inputs sort higher; equal inputs are ordered by outputs, so 2x2 sorts before 4x4.
        /// </summary>
        public int CompareTo(TrueMimoMaximums other)
        {
            if (other == null)
            {
                return 1;
            }
            int retVal = MaxDutInputs.CompareTo(other.MaxDutInputs);
            if (retVal != 0)
            {
                return retVal;
            }
            return MaxDutOutputs.CompareTo(other.MaxDutOutputs);
        }

        public override string ToString()
        {
            return string.Format("Inputs={0}, Outputs={1}", MaxDutInputs, MaxDutOutputs);
        }
    }
}
