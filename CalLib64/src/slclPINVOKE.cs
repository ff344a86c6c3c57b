/*
 * Declares the P/Invoke surface of the native slcl library: each method is an extern bound from
 * that library on its first call, with no managed logic of its own. Native struct-like objects
 * follow three steps: a new_ call returns a raw pointer, the caller wraps it in a HandleRef for
 * the field _set/_get calls, and the matching delete_ call releases it. Most slcl_ functions
 * return a uint and take a ulong first argument, a type that slcl_load_correction_table and
 * slcl_convert_ctb_to_ct5 write out through out parameters. Results come back only through out
 * parameters and caller-supplied arrays, so callers allocate that storage before each call.
 */
namespace CalLib64 {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native entry points of the slcl module, one per member that the struct wrappers and slcl call.
/// Result and _io arrays are marshalled in and out, so native code fills the caller's arrays.
/// </summary>
internal class slclPINVOKE {
  /// <summary>
  /// Every accessor takes a HandleRef rather than a bare IntPtr, so the managed wrapper stays
  /// reachable until the native call returns and the garbage collector cannot collect it while
  /// native code still reads or writes through the pointer.
  /// </summary>
  [DllImport("slcl")]
  public static extern void VersionInfo_Major_set(HandleRef jarg1, uint jarg2);
  [DllImport("slcl")]
  public static extern uint VersionInfo_Major_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void VersionInfo_Minor_set(HandleRef jarg1, uint jarg2);
  [DllImport("slcl")]
  public static extern uint VersionInfo_Minor_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void VersionInfo_Revision_set(HandleRef jarg1, uint jarg2);
  [DllImport("slcl")]
  public static extern uint VersionInfo_Revision_get(HandleRef jarg1);
  /// <summary>
  /// The pointer comes back as a plain IntPtr that nothing here owns or frees, so each one must
  /// later be passed to delete_VersionInfo, and no getter or setter may use it after that.
  /// </summary>
  [DllImport("slcl")]
  public static extern IntPtr new_VersionInfo();
  [DllImport("slcl")]
  public static extern void delete_VersionInfo(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_abc_pol_coefficients_OffsetTermA_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_abc_pol_coefficients_OffsetTermA_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_abc_pol_coefficients_LinTermB_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_abc_pol_coefficients_LinTermB_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_abc_pol_coefficients_QuadTermC_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_abc_pol_coefficients_QuadTermC_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern IntPtr new_slcl_abc_pol_coefficients();
  [DllImport("slcl")]
  public static extern void delete_slcl_abc_pol_coefficients(HandleRef jarg1);
  /// <summary>
  /// Both stretch factors are doubles, so a setter passes the value unchanged with no rounding.
  /// </summary>
  [DllImport("slcl")]
  public static extern void slcl_stretch_factors_XStretchFactor_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_stretch_factors_XStretchFactor_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_stretch_factors_YStretchFactor_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_stretch_factors_YStretchFactor_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern IntPtr new_slcl_stretch_factors();
  [DllImport("slcl")]
  public static extern void delete_slcl_stretch_factors(HandleRef jarg1);
  /// <summary>
  /// The option and calibration factor fields marshal as 32-bit unsigned values while the scaling
  /// and tolerance fields marshal as double, so a wrapper must pass exactly these widths.
  /// </summary>
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_settings_XYCalibrationOptions_set(HandleRef jarg1, uint jarg2);
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_settings_XYCalibrationOptions_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_settings_NewCalibrationFactor_set(HandleRef jarg1, uint jarg2);
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_settings_NewCalibrationFactor_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_settings_RestrictionScaling_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_settings_RestrictionScaling_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_settings_ToleranceUM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_settings_ToleranceUM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern IntPtr new_slcl_xy_calibration_settings();
  [DllImport("slcl")]
  public static extern void delete_slcl_xy_calibration_settings(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_MaxDeviationOverallMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_MaxDeviationOverallMM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_StdDeviationOverallMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_StdDeviationOverallMM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_StdDeviationXMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_StdDeviationXMM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_StdDeviationYMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_StdDeviationYMM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_RegularizationFactor_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_RegularizationFactor_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_NewXMinMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_NewXMinMM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_NewXMaxMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_NewXMaxMM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_NewYMinMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_NewYMinMM_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_NewYMaxMM_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_xy_calibration_interpolation_results_NewYMaxMM_get(HandleRef jarg1);
  /// <summary>
  /// Unlike the deviation and range fields above, which are doubles, these two fields are 32-bit
  /// unsigned integers.
  /// </summary>
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_MaxPolyOrder_set(HandleRef jarg1, uint jarg2);
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_interpolation_results_MaxPolyOrder_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_xy_calibration_interpolation_results_GalvoLimitsReached_set(HandleRef jarg1, uint jarg2);
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_interpolation_results_GalvoLimitsReached_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern IntPtr new_slcl_xy_calibration_interpolation_results();
  [DllImport("slcl")]
  public static extern void delete_slcl_xy_calibration_interpolation_results(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_ct5_table_readme_parameters_ZRange_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_ct5_table_readme_parameters_ZRange_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_ct5_table_readme_parameters_F1_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_ct5_table_readme_parameters_F1_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_ct5_table_readme_parameters_F2_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_ct5_table_readme_parameters_F2_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_ct5_table_readme_parameters_F3_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_ct5_table_readme_parameters_F3_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern void slcl_ct5_table_readme_parameters_F4_set(HandleRef jarg1, double jarg2);
  [DllImport("slcl")]
  public static extern double slcl_ct5_table_readme_parameters_F4_get(HandleRef jarg1);
  [DllImport("slcl")]
  public static extern IntPtr new_slcl_ct5_table_readme_parameters();
  [DllImport("slcl")]
  public static extern void delete_slcl_ct5_table_readme_parameters(HandleRef jarg1);
  /// <summary>
  /// The result is returned as a raw IntPtr, so no conversion or freeing happens here and the
  /// caller decides how to read the memory behind it.
  /// </summary>
  [DllImport("slcl")]
  public static extern IntPtr slcl_get_lib_version();
  /// <summary>
  /// Takes one ulong and returns a uint; no handle or array is involved.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_activate(ulong jarg1);
  [DllImport("slcl")]
  public static extern uint slcl_disable_logging();
  [DllImport("slcl")]
  public static extern uint slcl_enable_logging();
  /// <summary>
  /// jarg1 is an out parameter, so whatever the caller passes in is ignored and the ulong the
  /// native side writes is copied back. No CharSet is given, so the two strings marshal with the
  /// DllImport default, ANSI.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_load_correction_table(out ulong jarg1, string jarg2, string jarg3);
  [DllImport("slcl")]
  public static extern uint slcl_delete_correction_table_handle(ulong jarg1);
  /// <summary>
  /// jarg3 and jarg4 are only passed in, while jarg5 and jarg6 are copied back. The marshaller
  /// never resizes arrays, so the caller must allocate the result arrays before the call, at least
  /// as long as what native code writes.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_inverse_transform_points_2d(ulong jarg1, uint jarg2, int[] jarg3, int[] jarg4, [In, Out] int[] jarg5, [In, Out] int[] jarg6);
  /// <summary>
  /// In the _io form one pair of arrays serves as both input and result, so the caller's
  /// coordinates are overwritten; keep a copy if the originals are still needed.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_inverse_transform_points_2d_io(ulong jarg1, uint jarg2, [In, Out] int[] jarg3, [In, Out] int[] jarg4);
  /// <summary>
  /// Three input arrays and three result arrays, in X, Y, Z order as in the 2D form with Z
  /// appended.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_inverse_transform_points_3d(ulong jarg1, uint jarg2, int[] jarg3, int[] jarg4, int[] jarg5, [In, Out] int[] jarg6, [In, Out] int[] jarg7, [In, Out] int[] jarg8);
  [DllImport("slcl")]
  public static extern uint slcl_inverse_transform_points_3d_io(ulong jarg1, uint jarg2, [In, Out] int[] jarg3, [In, Out] int[] jarg4, [In, Out] int[] jarg5);
  /// <summary>
  /// Three input arrays but only two result arrays, so no third coordinate is returned.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_inverse_transform_points_3d_fixed_z(ulong jarg1, uint jarg2, int[] jarg3, int[] jarg4, int[] jarg5, [In, Out] int[] jarg6, [In, Out] int[] jarg7);
  /// <summary>
  /// jarg5 is declared as input only, unlike the two arrays before it, so the caller should treat
  /// only those two as results.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_inverse_transform_points_3d_fixed_z_io(ulong jarg1, uint jarg2, [In, Out] int[] jarg3, [In, Out] int[] jarg4, int[] jarg5);
  [DllImport("slcl")]
  public static extern uint slcl_transform_points_2d(ulong jarg1, uint jarg2, int[] jarg3, int[] jarg4, [In, Out] int[] jarg5, [In, Out] int[] jarg6);
  [DllImport("slcl")]
  public static extern uint slcl_transform_points_2d_io(ulong jarg1, uint jarg2, [In, Out] int[] jarg3, [In, Out] int[] jarg4);
  [DllImport("slcl")]
  public static extern uint slcl_transform_points_3d(ulong jarg1, uint jarg2, int[] jarg3, int[] jarg4, int[] jarg5, [In, Out] int[] jarg6, [In, Out] int[] jarg7, [In, Out] int[] jarg8);
  [DllImport("slcl")]
  public static extern uint slcl_transform_points_3d_io(ulong jarg1, uint jarg2, [In, Out] int[] jarg3, [In, Out] int[] jarg4, [In, Out] int[] jarg5);
  /// <summary>
  /// Three ints go in by value and one int comes back through jarg5, separate from the uint return
  /// value.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_get_z_distance(ulong jarg1, int jarg2, int jarg3, int jarg4, out int jarg5);
  /// <summary>
  /// jarg2 points to native memory the caller already holds, so no new object comes back from this
  /// call and the struct behind the handle must still be alive.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_get_current_abc_coeffs(ulong jarg1, HandleRef jarg2);
  /// <summary>
  /// The ushort precedes two int arrays, a string and a struct handle, the same order the stretch
  /// and focus calls below use.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_do_abc_calibration(ulong jarg1, ushort jarg2, int[] jarg3, int[] jarg4, string jarg5, HandleRef jarg6);
  [DllImport("slcl")]
  public static extern uint slcl_set_abc_manually(ulong jarg1, HandleRef jarg2, string jarg3);
  [DllImport("slcl")]
  public static extern uint slcl_get_current_stretch_factors(ulong jarg1, HandleRef jarg2);
  /// <summary>
  /// Five double arrays follow the ushort, all declared as input only, so results can come back
  /// only through the struct behind jarg9.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_do_stretch_calibration(ulong jarg1, ushort jarg2, double[] jarg3, double[] jarg4, double[] jarg5, double[] jarg6, double[] jarg7, string jarg8, HandleRef jarg9);
  [DllImport("slcl")]
  public static extern uint slcl_set_stretch_factors_manually(ulong jarg1, HandleRef jarg2, string jarg3);
  [DllImport("slcl")]
  public static extern uint slcl_do_beam_tilt_calibration(ulong jarg1, double jarg2, double jarg3, string jarg4);
  /// <summary>
  /// The value comes back through jarg2, an out parameter, so it need not be initialised
  /// beforehand.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_get_current_calibration_factor(ulong jarg1, out uint jarg2);
  /// <summary>
  /// One uint goes in by value and another comes back through jarg3, so the caller receives two
  /// values: the return and the out parameter.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_do_scale_calibration(ulong jarg1, uint jarg2, out uint jarg3, string jarg4);
  [DllImport("slcl")]
  public static extern uint slcl_do_focus_calibration(ulong jarg1, ushort jarg2, int[] jarg3, int[] jarg4, int[] jarg5, string jarg6);
  /// <summary>
  /// Three double arrays and a string; unlike the transforms there is no count argument, so the
  /// arrays alone carry the data.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_do_plane_calibration(ulong jarg1, double[] jarg2, double[] jarg3, double[] jarg4, string jarg5);
  [DllImport("slcl")]
  public static extern uint slcl_do_cylinder_calibration(ulong jarg1, double[] jarg2, double[] jarg3, double jarg4, string jarg5);
  /// <summary>
  /// The cone form adds a second double to the cylinder form's arguments.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_do_cone_calibration(ulong jarg1, double[] jarg2, double[] jarg3, double jarg4, double jarg5, string jarg6);
  [DllImport("slcl")]
  public static extern uint slcl_do_freeform_pointcloud_calibration(ulong jarg1, uint jarg2, double[] jarg3, double[] jarg4, double[] jarg5, string jarg6);
  /// <summary>
  /// Reads the ulong in jarg1 and writes a second ulong through jarg2, so the caller ends up
  /// holding two values of that type.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_convert_ctb_to_ct5(ulong jarg1, out ulong jarg2, string jarg3);
  /// <summary>
  /// The _callback forms take four HandleRef arguments where the plain forms take two; the mm forms
  /// pass the first two coordinate arrays as doubles, the bit_targets forms as ints.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_mm_targets_callback(ulong jarg1, ushort jarg2, double[] jarg3, double[] jarg4, double[] jarg5, double[] jarg6, HandleRef jarg7, HandleRef jarg8, HandleRef jarg9, HandleRef jarg10, string jarg11);
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_mm_targets(ulong jarg1, ushort jarg2, double[] jarg3, double[] jarg4, double[] jarg5, double[] jarg6, HandleRef jarg7, HandleRef jarg8, string jarg9);
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_bit_targets_callback(ulong jarg1, ushort jarg2, int[] jarg3, int[] jarg4, double[] jarg5, double[] jarg6, HandleRef jarg7, HandleRef jarg8, HandleRef jarg9, HandleRef jarg10, string jarg11);
  [DllImport("slcl")]
  public static extern uint slcl_xy_calibration_bit_targets(ulong jarg1, ushort jarg2, int[] jarg3, int[] jarg4, double[] jarg5, double[] jarg6, HandleRef jarg7, HandleRef jarg8, string jarg9);
  /// <summary>
  /// Takes the ulong and a string only; no struct handle.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_save_correction_table(ulong jarg1, string jarg2);
  /// <summary>
  /// Same shape as the other manual setters: the ulong, a HandleRef to a struct the caller filled,
  /// and a string.
  /// </summary>
  [DllImport("slcl")]
  public static extern uint slcl_set_ct5_parameters_manually(ulong jarg1, HandleRef jarg2, string jarg3);
}

}
