/*
 * Exercises the native slcl correction-table library through its P/Invoke wrappers: it loads
 * tables from temporary files, runs calibrations on their handles and checks the returned error
 * codes and the points that later transforms produce. Each test gets a fresh temporary directory
 * and a licence unlock from the constructor. Tables are loaded through Load, which registers every
 * handle so Dispose can delete it. The single-point helpers Transform2d and Transform3d assert
 * success and return the transformed coordinates, so most checks compare small integer triples.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using CalLib64;
using Xunit;

namespace Robotics.Tests.CalLib64
{
    /// <summary>
    /// One class, so xunit runs these tests one after another: the licence unlock of the native
    /// library is process-wide state.
    /// </summary>
    public class SlclTests : IDisposable
    {
        // Test-only export of the native stand-in (stubs/slcl): lets the table calls past the licence check.
        [DllImport("slcl")]
        static extern void slcl_standin_unlock_for_tests(int Unlock);

        /// <summary>
        /// Unique per test class instance, and xunit builds one instance per test, so tests never
        /// see each other's table, readme or saved files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "slcl-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every handle added here is deleted in Dispose; handles a test deletes itself are kept
        /// out of this list.
        /// </summary>
        readonly List<ulong> handles = new List<ulong>();

        /// <summary>
        /// Runs before every test, so each test starts with the directory present and the table
        /// calls unlocked.
        /// </summary>
        public SlclTests()
        {
            Directory.CreateDirectory(dir);
            // Without this, loads, transforms and deletes return LIB_ACCESS_DENIED, as the
            // activation test below shows.
            slcl_standin_unlock_for_tests(1);
        }

        /// <summary>
        /// Deletes the handles before removing the directory; their return codes are not checked,
        /// so a failed delete does not fail the test.
        /// </summary>
        public void Dispose()
        {
            foreach (ulong handle in handles)
                slcl.slcl_delete_correction_table_handle(handle);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The cast turns the raw uint the wrappers return into the enum, so a failing assertion
        /// names both codes.
        /// </summary>
        static void Is(slcl_error_codes expected, uint code)
        {
            Assert.Equal(expected, (slcl_error_codes)code);
        }

        string PathOf(string name)
        {
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// Writes an empty file only when none exists, so files a test saved earlier are loaded
        /// with their content; an empty table file loads with NO_ERROR and, as the later asserts
        /// show, transforms points unchanged.
        /// </summary>
        ulong Load(string name, string readMe = null)
        {
            if (!File.Exists(PathOf(name)))
                File.WriteAllText(PathOf(name), "");
            ulong handle;
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_load_correction_table(out handle, PathOf(name), readMe));
            handles.Add(handle);
            return handle;
        }

        /// <summary>
        /// Wraps one point into length-1 arrays with a count of 1 and unpacks the single result,
        /// asserting NO_ERROR on the way.
        /// </summary>
        static int[] Transform2d(ulong handle, int x, int y)
        {
            int[] rx = new int[1], ry = new int[1];
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_transform_points_2d(handle, 1, new[] { x }, new[] { y }, rx, ry));
            return new[] { rx[0], ry[0] };
        }

        static int[] Transform3d(ulong handle, int x, int y, int z)
        {
            int[] rx = new int[1], ry = new int[1], rz = new int[1];
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_transform_points_3d(handle, 1, new[] { x }, new[] { y }, new[] { z }, rx, ry, rz));
            return new[] { rx[0], ry[0], rz[0] };
        }

        [Fact]
        public void VersionComesBackAsAnOwnedStruct()
        {
            // VersionInfo is disposable, so the using block releases the struct the library hands
            // back.
            using (VersionInfo version = slcl.slcl_get_lib_version())
                Assert.Equal("0.1.0", version.Major + "." + version.Minor + "." + version.Revision);
        }

        [Fact]
        public void ActivationIsRefusedAndTableCallsAreDeniedBeforeTheUnlock()
        {
            // Loaded while still unlocked, so the handle exists before the lock is set.
            ulong handle = Load("a.ct5");
            // Locks the library for this block only; the finally below restores the unlock that
            // later asserts and Dispose depend on.
            slcl_standin_unlock_for_tests(0);
            try
            {
                Is(slcl_error_codes.ACTIVATION_CODE_INVALID, slcl.slcl_activate(123456789UL));
                ulong other;
                Is(slcl_error_codes.LIB_ACCESS_DENIED, slcl.slcl_load_correction_table(out other, PathOf("a.ct5"), null));
                Is(slcl_error_codes.LIB_ACCESS_DENIED, slcl.slcl_transform_points_2d(handle, 1, new[] { 1 }, new[] { 1 }, new int[1], new int[1]));
                // Denied, so the handle survives and is still usable at the end of the test.
                Is(slcl_error_codes.LIB_ACCESS_DENIED, slcl.slcl_delete_correction_table_handle(handle));
            }
            finally
            {
                slcl_standin_unlock_for_tests(1);
            }
            // After the unlock the same code is still refused, so the unlock is not an activation.
            Is(slcl_error_codes.ACTIVATION_CODE_INVALID, slcl.slcl_activate(123456789UL));
            // A freshly loaded empty table maps (1, 2) to itself, and the handle the denied delete
            // left alive still works.
            Assert.Equal(new[] { 1, 2 }, Transform2d(handle, 1, 2));
        }

        [Fact]
        public void LoadRejectsBadFilesAndDeletedHandlesAreBad()
        {
            ulong handle;
            File.WriteAllText(PathOf("t.txt"), "");
            // The file exists, so the extension alone causes the rejection.
            Is(slcl_error_codes.WRONG_FILE_EXTENSION, slcl.slcl_load_correction_table(out handle, PathOf("t.txt"), null));
            Is(slcl_error_codes.COULD_NOT_OPEN_CORR_FILE, slcl.slcl_load_correction_table(out handle, PathOf("missing.ct5"), null));
            // Two values; the five-value readme at the end of the file loads, while this one fails
            // with MISSING_README_PARAMS.
            File.WriteAllText(PathOf("readme.txt"), "1.5 2");
            // Creates the empty t.ct5 that the next loads need.
            Load("t.ct5");
            Is(slcl_error_codes.MISSING_README_PARAMS, slcl.slcl_load_correction_table(out handle, PathOf("t.ct5"), PathOf("readme.txt")));

            // A second load of the same file gives a separate handle, not registered in handles,
            // so the test deletes it itself.
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_load_correction_table(out handle, PathOf("t.ct5"), null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_delete_correction_table_handle(handle));
            // A deleted handle is rejected by later calls, including a repeated delete.
            Is(slcl_error_codes.BAD_HANDLE, slcl.slcl_delete_correction_table_handle(handle));
            Is(slcl_error_codes.BAD_HANDLE, slcl.slcl_transform_points_2d(handle, 1, new[] { 1 }, new[] { 1 }, new int[1], new int[1]));
        }

        [Fact]
        public void InverseUndoesTheTransformIn2dAnd3dAndTheIoVariantsMatch()
        {
            ulong handle = Load("t.ct5");
            using (var stretch = new slcl_stretch_factors { XStretchFactor = 2, YStretchFactor = 3 })
                Is(slcl_error_codes.NO_ERROR, slcl.slcl_set_stretch_factors_manually(handle, stretch, null));
            using (var abc = new slcl_abc_pol_coefficients { OffsetTermA = 5, LinTermB = 2, QuadTermC = 0.001 })
                Is(slcl_error_codes.NO_ERROR, slcl.slcl_set_abc_manually(handle, abc, null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_beam_tilt_calibration(handle, 0.5, -0.25, null));
            // Stretch 2 and 3, the abc terms and the tilt together make each output differ from
            // its input, which the NotEqual checks rely on.
            int[] x = { 100, -40 }, y = { -7, 300 }, z = { 20, -30 };

            int[] rx = new int[2], ry = new int[2], rz = new int[2], bx = new int[2], by = new int[2], bz = new int[2];
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_transform_points_3d(handle, 2, x, y, z, rx, ry, rz));
            Assert.NotEqual(x, rx);
            Assert.NotEqual(z, rz);
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_inverse_transform_points_3d(handle, 2, rx, ry, rz, bx, by, bz));
            Assert.Equal(new[] { x, y, z }, new[] { bx, by, bz });
            // The fixed-z inverse gets the original z values, not rz, and still recovers x and y.
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_inverse_transform_points_3d_fixed_z(handle, 2, rx, ry, z, bx, by));
            Assert.Equal(new[] { x, y }, new[] { bx, by });

            // Clones, because the io variants overwrite their arrays in place and x, y, z must
            // stay as the expected values.
            int[] ix = (int[])x.Clone(), iy = (int[])y.Clone(), iz = (int[])z.Clone();
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_transform_points_3d_io(handle, 2, ix, iy, iz));
            Assert.Equal(new[] { rx, ry, rz }, new[] { ix, iy, iz });
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_inverse_transform_points_3d_io(handle, 2, ix, iy, iz));
            Assert.Equal(new[] { x, y, z }, new[] { ix, iy, iz });
            // ix, iy hold x, y again here, and the 2D transform gives the same x, y as the 3D
            // transform did.
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_transform_points_2d_io(handle, 2, ix, iy));
            Assert.Equal(new[] { rx, ry }, new[] { ix, iy });
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_inverse_transform_points_3d_fixed_z_io(handle, 2, ix, iy, z));
            Assert.Equal(new[] { x, y }, new[] { ix, iy });
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_inverse_transform_points_2d(handle, 2, rx, ry, bx, by));
            Assert.Equal(new[] { x, y }, new[] { bx, by });
            // Overwrites rx and ry, so nothing after this may use them as transformed values; rz
            // is untouched for the check below.
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_inverse_transform_points_2d_io(handle, 2, rx, ry));
            Assert.Equal(new[] { x, y }, new[] { rx, ry });

            int zDistance;
            // Asks for the first input point (100, -7, 20), whose transformed z is rz[0].
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_get_z_distance(handle, 100, -7, 20, out zDistance));
            Assert.Equal(rz[0], zDistance);
        }

        [Fact]
        public void ZCalibrationsChangeTheLaterZAndNeedA3dTable()
        {
            ulong handle = Load("t.ct5");
            // The values follow the comment's quadratic, e.g. f = 20 gives 7 + 60 + 200 = 267.
            int[] f = { 0, 10, 20, 30 }, zControl = { 7, 7 + 30 + 50, 7 + 60 + 200, 7 + 90 + 450 }; // 7 + 3f + 0.5f^2
            using (var calculated = new slcl_abc_pol_coefficients())
            using (var current = new slcl_abc_pol_coefficients())
            {
                Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_abc_calibration(handle, 4, f, zControl, null, calculated));
                Is(slcl_error_codes.NO_ERROR, slcl.slcl_get_current_abc_coeffs(handle, current));
                // Rounded to six places, since the fit is floating-point and need not hit 7, 3 and
                // 0.5 exactly.
                Assert.Equal(new[] { 7.0, 3.0, 0.5 }, new[] { Math.Round(current.OffsetTermA, 6), Math.Round(current.LinTermB, 6), Math.Round(current.QuadTermC, 6) });
                Assert.Equal(current.LinTermB, calculated.LinTermB);
                // Two points cannot fix three coefficients; the failed call leaves the fitted ones
                // in place, as the next check shows.
                Is(slcl_error_codes.CALCULATION_FAILED, slcl.slcl_do_abc_calibration(handle, 2, f, zControl, null, calculated));
            }
            // At x = y = 0 the output z is the fitted polynomial of 20, i.e. 267.
            Assert.Equal(zControl[2], Transform3d(handle, 0, 0, 20)[2]);

            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_focus_calibration(handle, 2, new[] { 0, 5 }, new[] { 0, 5 }, new[] { 40, 60 }, null));
            // The focus calibration raises the same output by 50, from 267 to 317.
            Assert.Equal(zControl[2] + 50, Transform3d(handle, 0, 0, 20)[2]);

            // A .ctb table has no z, so every z-dependent call on it returns TABLE_NOT_3D.
            ulong ctb = Load("t.ctb");
            int zDistance;
            Is(slcl_error_codes.TABLE_NOT_3D, slcl.slcl_get_z_distance(ctb, 0, 0, 0, out zDistance));
            Is(slcl_error_codes.TABLE_NOT_3D, slcl.slcl_do_focus_calibration(ctb, 1, new[] { 0 }, new[] { 0 }, new[] { 1 }, null));
            Is(slcl_error_codes.TABLE_NOT_3D, slcl.slcl_transform_points_3d_io(ctb, 1, new[] { 0 }, new[] { 0 }, new[] { 0 }));
        }

        [Fact]
        public void XyCalibrationsChangeTheLaterTransforms()
        {
            ulong handle = Load("t.ctb");
            uint calFactor, newCalFactor;
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_get_current_calibration_factor(handle, out calFactor));
            using (var stretch = new slcl_stretch_factors())
            {
                double[] targets = { 1, 2, -3 }, measured = { 0.5, 1, -1.5 };
                // The measured set passed as half its targets gives a factor of 2, the set equal
                // to its targets gives 1.
                Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_stretch_calibration(handle, 3, targets, targets, new double[3], measured, targets, null, stretch));
                Assert.Equal(new[] { 2.0, 1.0 }, new[] { stretch.XStretchFactor, stretch.YStretchFactor });
                // All-zero measurements fail, and the factors 2 and 1 found above stay, so (100,
                // 100) maps to (200, 100).
                Is(slcl_error_codes.CALCULATION_FAILED, slcl.slcl_do_stretch_calibration(handle, 3, targets, targets, new double[3], new double[3], targets, null, stretch));
            }
            Assert.Equal(new[] { 200, 100 }, Transform2d(handle, 100, 100));

            // Doubling the factor doubles both outputs: (200, 100) becomes (400, 200).
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_scale_calibration(handle, calFactor * 2, out newCalFactor, null));
            Assert.Equal(calFactor * 2, newCalFactor);
            // Rereads the doubled factor, so the tilt expectation below scales with the current
            // factor.
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_get_current_calibration_factor(handle, out calFactor));
            Assert.Equal(newCalFactor, calFactor);
            Assert.Equal(new[] { 400, 200 }, Transform2d(handle, 100, 100));

            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_beam_tilt_calibration(handle, 0.5, -1, null));
            // Tilts 0.5 and -1 add half the factor to x and subtract the whole factor from y.
            Assert.Equal(new[] { 400 + (int)calFactor / 2, 200 - (int)calFactor }, Transform2d(handle, 100, 100));
        }

        [Fact]
        public void SurfaceCalibrationsCheckTheirGeometryThenMoveTheOffsets()
        {
            ulong handle = Load("t.ct5");
            double[] origin = { 0, 0, 0 }, x = { 1, 0, 0 };
            // The second direction (-2, 0, 0) is parallel to x = (1, 0, 0), so no plane is
            // defined.
            Is(slcl_error_codes.BAD_DIRECTION_VECTOR, slcl.slcl_do_plane_calibration(handle, origin, x, new double[] { -2, 0, 0 }, null));
            Is(slcl_error_codes.BAD_DIRECTION_VECTOR, slcl.slcl_do_cylinder_calibration(handle, origin, new double[3], 5, null));
            Is(slcl_error_codes.RADIUS_TOO_SMALL, slcl.slcl_do_cylinder_calibration(handle, origin, x, 0, null));
            Is(slcl_error_codes.RADIUS_TOO_SMALL, slcl.slcl_do_cone_calibration(handle, origin, x, -1, 0.1, null));
            // A radius of 5 is accepted here; only the angle of 2 is rejected, while 0.5 passes
            // further down.
            Is(slcl_error_codes.ANGLE_OUT_OF_BOUNDS, slcl.slcl_do_cone_calibration(handle, origin, x, 5, 2, null));
            Is(slcl_error_codes.CALCULATION_FAILED, slcl.slcl_do_freeform_pointcloud_calibration(handle, 0, origin, origin, origin, null));
            // None of the rejected calls changed the table: (10, 10, 10) still maps to itself.
            Assert.Equal(new[] { 10, 10, 10 }, Transform3d(handle, 10, 10, 10));

            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_plane_calibration(handle, new double[] { 0.001, 0, 0 }, x, new double[] { 0, 1, 0 }, null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_cylinder_calibration(handle, new double[] { 0, 0.002, 0 }, x, 5, null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_cone_calibration(handle, new double[] { 0, 0, 0.003 }, x, 5, 0.5, null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_freeform_pointcloud_calibration(handle, 2, new double[] { 0, 0.002 }, origin, origin, null));
            // The four accepted calibrations together move (10, 10, 10) to (12, 12, 13).
            Assert.Equal(new[] { 12, 12, 13 }, Transform3d(handle, 10, 10, 10));
            // The handle from Load is registered for cleanup; plane calibration needs a 3D table.
            Is(slcl_error_codes.TABLE_NOT_3D, slcl.slcl_do_plane_calibration(Load("t.ctb"), origin, x, new double[] { 0, 1, 0 }, null));
        }

        [Fact]
        public void CtbConvertsToAnIndependent3dCt5Table()
        {
            ulong ctb = Load("t.ctb"), ct5;
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_beam_tilt_calibration(ctb, 0.01, 0, null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_convert_ctb_to_ct5(ctb, out ct5, PathOf("new.ct5")));
            // The converted table gets its own handle, which Dispose must delete too.
            handles.Add(ct5);
            Assert.NotEqual(ctb, ct5);
            // The tilt set on the .ctb carries over, turning (1, 1, 1) into (11, 1, 1), and the
            // file written during conversion reloads with the same result.
            Assert.Equal(new[] { 11, 1, 1 }, Transform3d(ct5, 1, 1, 1));
            Assert.Equal(new[] { 11, 1, 1 }, Transform3d(Load("new.ct5"), 1, 1, 1));

            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_beam_tilt_calibration(ct5, 0.01, 0, null));
            // Tilting the converted table again leaves the source .ctb unchanged, so the two
            // tables share no state.
            Assert.Equal(new[] { 11, 1 }, Transform2d(ctb, 1, 1));
            Is(slcl_error_codes.WRONG_TABLETYPE, slcl.slcl_convert_ctb_to_ct5(ct5, out ct5, null));
        }

        [Fact]
        public void XyCalibrationVariantsFillTheResultsFromTheResiduals()
        {
            ulong handle = Load("t.ct5");
            uint calFactor;
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_get_current_calibration_factor(handle, out calFactor));
            double[] targets = { -10, 0, 10, 20 }, exact = { -10, 0, 10, 20 }, off = { -10, 0.3, 10, 20 };
            // The same targets in bits, truncated after multiplying by the current factor.
            int[] bits = Array.ConvertAll(targets, t => (int)(t * calFactor));
            // Four entry points with the same data; the callback variants get null callbacks.
            var calls = new Func<slcl_xy_calibration_settings, slcl_xy_calibration_interpolation_results, uint>[]
            {
                (s, r) => slcl.slcl_xy_calibration_mm_targets(handle, 4, targets, targets, off, exact, s, r, null),
                (s, r) => slcl.slcl_xy_calibration_mm_targets_callback(handle, 4, targets, targets, off, exact, s, r, null, null, null),
                (s, r) => slcl.slcl_xy_calibration_bit_targets(handle, 4, bits, bits, off, exact, s, r, null),
                (s, r) => slcl.slcl_xy_calibration_bit_targets_callback(handle, 4, bits, bits, off, exact, s, r, null, null, null),
            };
            // Runs every variant on the same handle, each with fresh settings and results objects.
            foreach (var call in calls)
                using (var settings = new slcl_xy_calibration_settings())
                using (var results = new slcl_xy_calibration_interpolation_results())
                {
                    Is(slcl_error_codes.NO_ERROR, call(settings, results));
                    // Only one of four x measurements is off, by 0.3, so the x deviation lands
                    // between 0.1 and 0.2 while y stays exact.
                    Assert.InRange(results.StdDeviationXMM, 0.1, 0.2);
                    Assert.Equal(0, results.StdDeviationYMM, 9);
                    Assert.Equal(results.StdDeviationXMM, results.StdDeviationOverallMM, 9);
                    Assert.InRange(results.MaxDeviationOverallMM, results.StdDeviationXMM, 0.3);
                    // The new ranges are the minimum and maximum targets, -10 and 20, on both
                    // axes.
                    Assert.Equal(new[] { -10.0, 20, -10, 20 }, new[] { results.NewXMinMM, results.NewXMaxMM, results.NewYMinMM, results.NewYMaxMM });
                    Assert.Equal(1u, results.MaxPolyOrder);
                }
            // Only x carried residuals, so only x changes at (100, 100).
            Assert.NotEqual(100, Transform2d(handle, 100, 100)[0]);
            Assert.Equal(100, Transform2d(handle, 100, 100)[1]);
            // A single point is too few for the fit.
            using (var settings = new slcl_xy_calibration_settings())
            using (var results = new slcl_xy_calibration_interpolation_results())
                Is(slcl_error_codes.CALCULATION_FAILED, slcl.slcl_xy_calibration_mm_targets(handle, 1, targets, targets, off, exact, settings, results, null));
        }

        /// <summary>
        /// Sets A = 1, B = 1.5, C = 0, then tilts, writing the tilt state to tiltFile, then scales
        /// to 1500.
        /// </summary>
        void Calibrate(ulong handle, string tiltFile)
        {
            uint calFactor;
            using (var abc = new slcl_abc_pol_coefficients { OffsetTermA = 1, LinTermB = 1.5, QuadTermC = 0 })
                Is(slcl_error_codes.NO_ERROR, slcl.slcl_set_abc_manually(handle, abc, null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_beam_tilt_calibration(handle, 0.003, 0.004, tiltFile));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_do_scale_calibration(handle, 1500, out calFactor, null));
        }

        /// <summary>
        /// Overwrites again.ct5 on each call and returns its text for comparison.
        /// </summary>
        string SaveAgain(ulong handle)
        {
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_save_correction_table(handle, PathOf("again.ct5")));
            return File.ReadAllText(PathOf("again.ct5"));
        }

        [Fact]
        public void SavedTablesReloadWithTheirStateAndCt5Parameters()
        {
            ulong handle = Load("t.ct5");
            Calibrate(handle, PathOf("tilt.ct5"));
            using (var p = new slcl_ct5_table_readme_parameters { ZRange = 1, F1 = 2, F2 = 3, F3 = 4, F4 = 5 })
                Is(slcl_error_codes.NO_ERROR, slcl.slcl_set_ct5_parameters_manually(handle, p, null));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_save_correction_table(handle, PathOf("saved.ct5")));
            // The save path needs a table extension, as loading does.
            Is(slcl_error_codes.WRONG_FILE_EXTENSION, slcl.slcl_save_correction_table(handle, PathOf("saved.bin")));

            ulong reloaded = Load("saved.ct5");
            uint before, after;
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_get_current_calibration_factor(handle, out before));
            Is(slcl_error_codes.NO_ERROR, slcl.slcl_get_current_calibration_factor(reloaded, out after));
            Assert.Equal(before, after);
            Assert.Equal(Transform3d(handle, 10, 20, 30), Transform3d(reloaded, 10, 20, 30));
            // tilt.ct5 was written at the tilt step, so it holds the state from before the scale
            // calibration; its z is 1 + 1.5 * 30 = 46.
            Assert.Equal(new[] { 13, 24, 46 }, Transform3d(Load("tilt.ct5"), 10, 20, 30));
            // Saving the reloaded table reproduces the saved text exactly, so a save-load-save
            // loses nothing.
            Assert.Equal(File.ReadAllText(PathOf("saved.ct5")), SaveAgain(reloaded));

            // The same calibrations on a table whose readme holds the parameters save the same file.
            File.WriteAllText(PathOf("readme.txt"), "1 2 3 4 5");
            ulong withReadMe = Load("t.ct5", PathOf("readme.txt"));
            // No tilt file this time, so tilt.ct5 keeps its earlier content.
            Calibrate(withReadMe, null);
            Assert.Equal(File.ReadAllText(PathOf("saved.ct5")), SaveAgain(withReadMe));
        }
    }
}
