/*
 * Simulates a motor in software: commands update an in-memory position and a bit-flag state rather
 * than driving hardware, and the virtual methods let subclasses replace this behaviour. State
 * starts as MOT_CONTROL_ACTIVE. InitMotor adds MOT_INIT, DoReferenceRun adds MOT_REF_FOUND and the
 * move commands add MOT_POS_ACKNOWLEDGE, while DeInitMotor drops everything back to
 * MOT_CONTROL_ACTIVE. The UID arguments are not read, and each instance keeps its own UID,
 * position and Configuration.
 */
using System;

namespace GenericMotor
{
    public class GenericMotorControl : GARVOTORGenericMotorController
    {
        #region Public Constants

        /// <summary>
        /// These are bit flags ORed into m_State. MOT_NOINIT is zero, so it can only be tested by
        /// equality, not as a set bit.
        /// </summary>
        public const uint MOT_NOINIT = 0x00000000;
        public const uint MOT_CONTROL_ACTIVE = 0x00000001;
        public const uint MOT_INIT = 0x00000002;
        public const uint MOT_REF_FOUND = 0x00000004;
        public const uint MOT_ERROR = 0x00000008;
        public const uint MOT_ENDSWITCH_LOW = 0x00000010;
        public const uint MOT_ENDSWITCH_HIGH = 0x00000020;
        public const uint MOT_RUN_ACTIVE = 0x00020000;
        public const uint MOT_POS_ACKNOWLEDGE = 0x00040000;
        #endregion Public Constants

        #region Protected Variables

        protected uint m_State;
        protected double m_Position;
        protected Configuration m_Config;
        public string[] m_RefRunTypes;
        protected int m_UID;
        protected double m_Speed;

        #endregion Protected Variables

        #region Public Properties

        public int PollingTime { get; set; }

        #endregion Public Properties

        #region Constructors

        public GenericMotorControl(int UID)
        {
            // A fresh controller reports 0x1, and after InitMotor and DoReferenceRun GetState
            // returns 0x7.
            m_State = MOT_CONTROL_ACTIVE;
            m_UID = UID;
            m_Config = new Configuration();
        }

        #endregion Constructors

        #region Public Methods

        public virtual bool InitMotor(int UID, string Name)
        {
            m_State |= MOT_INIT;
            PollingTime = 20;
            return true;
        }

        public virtual void DeInitMotor(int UID)
        {
            // Assigning rather than masking clears MOT_INIT, MOT_REF_FOUND, MOT_POS_ACKNOWLEDGE
            // and any error bit at once.
            m_State = MOT_CONTROL_ACTIVE;
        }
               
        /// <summary>
        /// Fills the reference run types first if GetReferenceRunTypes has not run yet, since
        /// SelectedRefRun is checked against them.
        /// </summary>
        public void SetConfiguration(int UID, string ComInterface, double cal,int refType, double speed, double refSpeed, double acc, double refOffset)
        {
            // Any exception is swallowed, so the assignments after the failing line are skipped
            // without notice.
            try
            {
                m_Config.COMInterface = ComInterface;
                m_Config.Calibration = cal;
                // The name-to-number map is built first because the SelectedRefRun setter reads it
                // and would throw on null.
                if (m_Config.ReferenceRunTypes == null)
                {
                    GetReferenceRunTypes(UID);
                }
                m_Config.SelectedRefRun = refType;

                m_Config.Speed = speed;
                m_Speed = m_Config.Speed;
                m_Config.RefSpeed = refSpeed;

                m_Config.Acceleration = acc;
                m_Config.Ref_Offset = refOffset;

            }
            catch
            {
            }

        }
        public bool SetSpeed(int UID, double Speed)
        {
            m_Speed = Speed;
            return true;
        }
        public virtual bool DoReferenceRun(int UID, int RefType)
        {
            // RefType is ignored and the position becomes the configured offset, so a Ref_Offset
            // of 5.0 makes GetPosition return 5.0.
            m_Position = m_Config.Ref_Offset;
            m_State |= MOT_REF_FOUND;
            return true;
        }

        public virtual bool MoveAbsPosition(int UID, double pPosition)
        {
            m_Position = pPosition;
            m_State |= MOT_POS_ACKNOWLEDGE;
            return true;
        }

        public virtual bool MoveRelPosition(int UID, double pPosition)
        {
            // The distance is added to the current position, so at 10.0 a move of -2.5 leaves 7.5.
            m_Position += pPosition;
            m_State |= MOT_POS_ACKNOWLEDGE;
            return true;
        }

        public virtual bool EmergencyStop(int UID)
        {
            return true;
        }
        public virtual bool Reset(int UID)
        {
            // Only MOT_ERROR is cleared and the other flags stay, so 0x0B becomes 0x03.
            m_State &= (~MOT_ERROR);
            return true;
        }
        public virtual string[] GetReferenceRunTypes(int UID)
        {
            // Only one type exists. Each name is paired with its index, giving {"Actual Position":
            // 0}, and each call replaces the map.
            string[] refRun = new string[] { "Actual Position" };
            int nCount = 0;

            m_Config.ReferenceRunTypes = new System.Collections.Generic.Dictionary<string, int>(refRun.Length);

            foreach (string s in refRun)
            {
                m_Config.ReferenceRunTypes.Add(s, nCount++);
            }
            return refRun;
        }

        public virtual uint GetState(int UID)
        {
            return m_State;
        }
        public virtual double GetPosition(int UID)
        {
            return m_Position;
        }

        public String GetErrorMessage(int UID)
        {
            Random r = new Random();

            // The reported number is random from 0 to 9, since Next excludes its upper bound.
            return String.Format("Generic Motor has error state {0:d}", (r.Next(0, 10)));
        }
        #endregion Public Methods
    }
}
