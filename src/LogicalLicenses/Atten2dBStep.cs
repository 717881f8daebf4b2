using System;
using Agilent.SA.LicenseCommonInterfaces;

using Agilent.SA.LogicalLicenseInterfaces;
namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key B10
    /// </summary>
    public class Atten2dBStep : LogicalLicenseBase
    {
        /// <summary>
        /// The option code here differs from the class name; this code is what a physical key must
        /// carry.
        /// </summary>
        private const string ATTENUATOR_TWO_DB_STEP_OPTION_CODE = "FSA";

        /// <summary>
        /// Constructor.
        /// </summary>
        public Atten2dBStep()
        {
            // DisplayFeature is not set here, unlike most licenses in this set.
            Feature = "Atten2dBStep";
            AddId(ATTENUATOR_TWO_DB_STEP_OPTION_CODE, GroupByEnum.AppSw);
        }

        /// <summary>
        /// Do nothing since this license is constant.
        /// </summary>
        protected override void DisplayTerminationWarningMessage(Int32 seconds)
        {
        }

        //**************************************************************************************
        /// <summary>
        /// Determines and sets the state of each logical license. This method should be
        /// implemented to set the state of the derived class's license.
        /// 
        /// It evaluates the possession of the physical licenses to see if the logical license
        /// is supposed to be enabled or disabled.
        /// </summary>
        public override void Initialize()
        {
            // Note: N9038A and N9048B always return true
            if (m_modelNumber == "N9020A" ||
                m_modelNumber == "N9020B" ||
                m_modelNumber == "N9030A" ||
                m_modelNumber == "N9030B" ||
                m_modelNumber == "N9040B" ||
                m_modelNumber == "N9041B" ||
                m_modelNumber == "N90X0A" ||
                m_modelNumber == "N90XXB" ||
                m_modelNumber == "E6607A" ||
                m_modelNumber == "E6607B" ||
                m_modelNumber == "E6607C" ||
                m_modelNumber == "E6630A" ||
                m_modelNumber == "M9420A" ||
                m_modelNumber == "E6640A" ||
                m_modelNumber == "E6650A" ||
                m_modelNumber == "M9421A" ||
                m_modelNumber == "K8920A" ||
                m_modelNumber == "M8920A" ||
                m_modelNumber == "E66XXA" ||
                m_modelNumber == "N9038A" ||
                m_modelNumber == "N9038B" ||
                m_modelNumber == "N9048B")
            {
                // These models enable the feature unconditionally, without looking at installed
                // keys.
                State = true;
            }
            // MXA/EXA/SXA/A-Canyon
            else if (m_modelNumber == "M90XA")
            {
                // Also enabled unconditionally, the same as the models above.
                State = true;
            }
            else
            {
                // Any other model depends on normal key evaluation for this feature's option code.
                base.Initialize();
            }
        }
    }
}
