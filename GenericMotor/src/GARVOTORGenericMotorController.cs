/// <summary>
/// Interface methods to control any motor in the standard way
/// </summary>
namespace GenericMotor
{
    public interface GARVOTORGenericMotorController
    {
        #region Public Properties

        /// <summary>
        /// GenericMotorControl sets this to 20 when InitMotor runs.
        /// </summary>
        int PollingTime { get; set; }

        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Each method takes the UID of the motor it addresses.
        /// </summary>
        bool InitMotor(int UID, string Name);
        void DeInitMotor(int UID);
        bool DoReferenceRun(int UID, int RefType);
        bool MoveAbsPosition(int UID, double pPosition);
        bool MoveRelPosition(int UID, double pPosition);
        bool EmergencyStop(int UID);
        bool Reset(int UID);
        string[] GetReferenceRunTypes(int UID);
        /// <summary>
        /// Returns a combination of bit flags whose values GenericMotorControl defines as the MOT_
        /// constants.
        /// </summary>
        uint GetState(int UID);
        double GetPosition(int UID);
        /// <summary>
        /// refType must match a value paired with a name from GetReferenceRunTypes, or the generic
        /// implementation selects 0.
        /// </summary>
        void SetConfiguration(int UID, string ComInterface, double cal, int refType, double speed, double refSpeed, double acc, double refOffset);
        bool SetSpeed(int UID, double Speed);
        string GetErrorMessage(int UID);
        #endregion Public Methods
    }
}
