/*
 * Holds one motor's settings (serial port, baud rate, calibration, motion values) and the chosen
 * reference run, which is checked against the ReferenceRunTypes name-to-number map before it is
 * stored.
 */
using System.Collections.Generic;

namespace GenericMotor
{
    public class Configuration
    {
        #region Private Variables

        int m_SelectedRefRun;

        #endregion Private Variables

        #region Constructors

        public Configuration()
        {
            m_SelectedRefRun = 0;
        }

        #endregion Constructors

        #region Public Properties

        public string COMInterface { get; set; }
        public int Baud { get; set; }
        public double Calibration { get; set; }
        //Reference Run Types
        public Dictionary<string, int> ReferenceRunTypes { get; set; }
        public int SelectedRefRun
        {
            get
            {
                return m_SelectedRefRun;
            }
            set
            {
                //Make sure the selected Ref Run actually exists
                if (ReferenceRunTypes.ContainsValue(value))
                {
                    m_SelectedRefRun = value;
                }
                else
                {
                    // Unknown numbers fall back to 0, so with only {"Actual Position": 0} present,
                    // setting 3 stores 0.
                    m_SelectedRefRun = 0;
                }
            }
        }

        public double Speed { get; set; }
        public double RefSpeed { get; set; }
        public double Acceleration { get; set; }
        public double Ref_Offset { get; set; }

        #endregion Public Properties
    }          
}
