/*
 * Checks the motor controller's state bits, reference run and position arithmetic for axis id 3,
 * all through the GARVOTORGenericMotorController interface. xUnit builds a new instance of the
 * test class for each test, so every test starts with a freshly constructed controller and never
 * sees what an earlier test left.
 */
using GenericMotor;
using Xunit;

namespace Robotics.Tests.GenericMotor
{
    public class GenericMotorTests
    {
        const int Uid = 3;
        readonly GARVOTORGenericMotorController motor = new GenericMotorControl(Uid);

        [Fact]
        public void InitAndDeInitSetAndClearTheStateFlags()
        {
            // Before any init, only MOT_CONTROL_ACTIVE is set.
            Assert.Equal(GenericMotorControl.MOT_CONTROL_ACTIVE, motor.GetState(Uid));
            Assert.True(motor.InitMotor(Uid, "X"));
            motor.MoveAbsPosition(Uid, 1.0);
            // The state is read after both the init and the move, so this expectation covers the
            // bits that either call sets.
            Assert.Equal(GenericMotorControl.MOT_CONTROL_ACTIVE | GenericMotorControl.MOT_INIT | GenericMotorControl.MOT_POS_ACKNOWLEDGE, motor.GetState(Uid));
            motor.DeInitMotor(Uid);
            Assert.Equal(GenericMotorControl.MOT_CONTROL_ACTIVE, motor.GetState(Uid));
        }

        [Fact]
        public void ReferenceRunGoesToTheConfiguredOffset()
        {
            motor.InitMotor(Uid, "X");
            motor.GetReferenceRunTypes(Uid);
            // The last configuration argument, 7.5, is where reference run type 0 leaves the axis,
            // as the position check below shows.
            motor.SetConfiguration(Uid, "COM1", 1.0, 0, 10.0, 5.0, 2.0, 7.5);
            Assert.True(motor.DoReferenceRun(Uid, 0));
            Assert.Equal(7.5, motor.GetPosition(Uid));
            Assert.NotEqual(0u, motor.GetState(Uid) & GenericMotorControl.MOT_REF_FOUND);
        }

        [Fact]
        public void AbsoluteAndRelativeMovesAddUp()
        {
            motor.MoveAbsPosition(Uid, 10.0);
            // Relative moves add to the current position: 10 + (-4) = 6.
            motor.MoveRelPosition(Uid, -4.0);
            Assert.Equal(6.0, motor.GetPosition(Uid));
        }

        [Fact]
        public void ConfigurationSticksBeforeTheReferenceRunTypesAreAskedAndForAnUnknownType()
        {
            motor.SetConfiguration(Uid, "COM1", 1.0, 0, 10.0, 5.0, 2.0, 7.5);
            motor.DoReferenceRun(Uid, 0);
            Assert.Equal(7.5, motor.GetPosition(Uid));

            Assert.Equal(new[] { "Actual Position" }, motor.GetReferenceRunTypes(Uid));
            // Type 42 is not among the names GetReferenceRunTypes returns, yet the run still ends
            // at this call's last argument, 2.5.
            motor.SetConfiguration(Uid, "COM1", 1.0, 42, 10.0, 5.0, 2.0, 2.5);
            motor.DoReferenceRun(Uid, 42);
            Assert.Equal(2.5, motor.GetPosition(Uid));
        }
    }
}
