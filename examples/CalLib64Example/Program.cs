/*
 * Checks the calibration library from the command line: it prints the library version, activates
 * with the password, loads one correction table into a handle, transforms two points through it
 * and frees the handle. Each call's status code is printed, but only the transform's code decides
 * whether results are shown, so later steps still run after a failed activation or load.
 */
using System;
using CalLib64;

namespace CalLib64Example
{
    /// <summary>
    /// Loads a correction table through the native calibration library and transforms two points.
    /// Usage: CalLib64Example.exe password table.ct5|table.ctb x1 y1 x2 y2
    /// </summary>
    class Program
    {
        /// <summary>
        /// A code with no named enum member prints as its number twice, since such an enum value
        /// formats as digits.
        /// </summary>
        static string Code(uint code)
        {
            return code + " (" + (slcl_error_codes)code + ")";
        }

        static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("Usage: CalLib64Example.exe password table.ct5|table.ctb x1 y1 x2 y2");
                return 1;
            }

            using (VersionInfo version = slcl.slcl_get_lib_version())
                Console.WriteLine("Library version: {0}.{1}.{2}", version.Major, version.Minor, version.Revision);
            Console.WriteLine("Activation: " + Code(slcl.slcl_activate(ulong.Parse(args[0]))));

            ulong handle;
            Console.WriteLine("Load {0}: {1}", args[1], Code(slcl.slcl_load_correction_table(out handle, args[1], null)));

            // Points pair up as (args[2], args[3]) and (args[4], args[5]), with x and y sharing an
            // index.
            int[] x = { int.Parse(args[2]), int.Parse(args[4]) };
            int[] y = { int.Parse(args[3]), int.Parse(args[5]) };
            int[] resultX = new int[2], resultY = new int[2];
            uint code = slcl.slcl_transform_points_2d(handle, 2, x, y, resultX, resultY);
            Console.WriteLine("Transform: " + Code(code));
            for (int i = 0; code == (uint)slcl_error_codes.NO_ERROR && i < 2; i++)
                Console.WriteLine("  ({0}, {1}) -> ({2}, {3})", x[i], y[i], resultX[i], resultY[i]);

            Console.WriteLine("Delete handle: " + Code(slcl.slcl_delete_correction_table_handle(handle)));
            return 0;
        }
    }
}
