/*
 * Drives one motor through a fixed sequence on the controller interface. It initialises and
 * configures the motor, does a reference run, then makes an absolute and a relative move, printing
 * the position after each step. It ends with reset, emergency stop and de-initialisation. Every
 * call passes the same uid that built the controller, and the state word is decoded before and
 * after the shutdown calls.
 */
using System;
using System.Globalization;
using GenericMotor;

namespace GenericMotorExample
{
    /// <summary>
    /// Drives one motor through the generic controller interface.
    /// Usage: GenericMotorExample.exe [absolute position] [relative move] [reference offset]
    /// </summary>
    class Program
    {
        /// <summary>
        /// Numbers are parsed in the invariant culture, so "2.5" reads the same under any locale.
        /// With no arguments the absolute move is 10, the relative move is -5 and the reference
        /// offset is 2.5.
        /// </summary>
        static double Arg(string[] args, int index, double fallback)
        {
            return args.Length > index ? double.Parse(args[index], CultureInfo.InvariantCulture) : fallback;
        }

        static void Main(string[] args)
        {
            double absolute = Arg(args, 0, 10.0);
            double relative = Arg(args, 1, -5.0);
            double refOffset = Arg(args, 2, 2.5);
            const int uid = 1;

            GARVOTORGenericMotorController motor = new GenericMotorControl(uid);
            motor.InitMotor(uid, "Axis X");
            string[] refTypes = motor.GetReferenceRunTypes(uid);
            Console.WriteLine("Reference run types: " + string.Join(", ", refTypes));
            motor.SetConfiguration(uid, "COM1", 1.0, 0, 100.0, 10.0, 50.0, refOffset);

            motor.DoReferenceRun(uid, 0);
            Console.WriteLine("After reference run: {0}", motor.GetPosition(uid));
            motor.MoveAbsPosition(uid, absolute);
            Console.WriteLine("After absolute move to {0}: {1}", absolute, motor.GetPosition(uid));
            motor.MoveRelPosition(uid, relative);
            Console.WriteLine("After relative move by {0}: {1}", relative, motor.GetPosition(uid));

            PrintState(motor.GetState(uid));
            Console.WriteLine(motor.GetErrorMessage(uid));
            motor.Reset(uid);
            motor.EmergencyStop(uid);
            motor.DeInitMotor(uid);
            PrintState(motor.GetState(uid));
        }

        /// <summary>
        /// Each flag is tested with a bitwise AND against its mask. X8 pads the word to eight hex
        /// digits, so a state of 5 prints as 0x00000005.
        /// </summary>
        static void PrintState(uint state)
        {
            Console.WriteLine("State 0x{0:X8}: control active {1}, init {2}, reference found {3}, error {4}, position acknowledged {5}",
                state,
                (state & GenericMotorControl.MOT_CONTROL_ACTIVE) != 0,
                (state & GenericMotorControl.MOT_INIT) != 0,
                (state & GenericMotorControl.MOT_REF_FOUND) != 0,
                (state & GenericMotorControl.MOT_ERROR) != 0,
                (state & GenericMotorControl.MOT_POS_ACKNOWLEDGE) != 0);
        }
    }
}
