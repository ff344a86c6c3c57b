/*
 * Exposes the native calibration library as static methods. Each one forwards its arguments
 * unchanged to the matching slclPINVOKE entry and returns that entry's uint status without
 * inspecting it. A correction table is addressed by a ulong handle: slcl_load_correction_table or
 * slcl_convert_ctb_to_ct5 writes one to an out parameter, and the transform, calibration, save and
 * delete methods take it as their first argument. Struct-like arguments such as
 * slcl_abc_pol_coefficients travel as pointers obtained from their getCPtr, so the native call
 * works on the memory the caller's object wraps rather than on a managed copy.
 */
namespace CalLib64 {
public class slcl {
  public static VersionInfo slcl_get_lib_version() {
    VersionInfo ret = new VersionInfo(slclPINVOKE.slcl_get_lib_version(), true);
    return ret;
  }

  public static uint slcl_activate(ulong Password) {
    uint ret = slclPINVOKE.slcl_activate(Password);
    return ret;
  }

  public static uint slcl_disable_logging() {
    uint ret = slclPINVOKE.slcl_disable_logging();
    return ret;
  }

  public static uint slcl_enable_logging() {
    uint ret = slclPINVOKE.slcl_enable_logging();
    return ret;
  }

  /// <summary>
  /// The handle comes back through the out parameter and the status is passed through unchecked, so
  /// callers should test the status before using the handle.
  /// </summary>
  public static uint slcl_load_correction_table(out ulong Handle, string CorrFilename, string ReadMeFilename) {
    uint ret = slclPINVOKE.slcl_load_correction_table(out Handle, CorrFilename, ReadMeFilename);
    return ret;
  }

  public static uint slcl_delete_correction_table_handle(ulong Handle) {
    uint ret = slclPINVOKE.slcl_delete_correction_table_handle(Handle);
    return ret;
  }

  /// <summary>
  /// NPoints is forwarded as given and never compared with the array lengths. For example, NPoints
  /// 3 with two-element arrays still reaches native code, so every array must hold at least NPoints
  /// entries.
  /// </summary>
  public static uint slcl_inverse_transform_points_2d(ulong Handle, uint NPoints, int[] InputX, int[] InputY, int[] ResultX, int[] ResultY) {
    uint ret = slclPINVOKE.slcl_inverse_transform_points_2d(Handle, NPoints, InputX, InputY, ResultX, ResultY);
    return ret;
  }

  /// <summary>
  /// The _io form passes no separate result arrays, so native code can only report its results
  /// through IOX and IOY. Arrays the caller wants to keep must be copied before the call.
  /// </summary>
  public static uint slcl_inverse_transform_points_2d_io(ulong Handle, uint NPoints, int[] IOX, int[] IOY) {
    uint ret = slclPINVOKE.slcl_inverse_transform_points_2d_io(Handle, NPoints, IOX, IOY);
    return ret;
  }

  /// <summary>
  /// Same contract as the 2D form, with a third input and result array for Z that must also hold at
  /// least NPoints entries.
  /// </summary>
  public static uint slcl_inverse_transform_points_3d(ulong Handle, uint NPoints, int[] InputX, int[] InputY, int[] InputZ, int[] ResultX, int[] ResultY, int[] ResultZ) {
    uint ret = slclPINVOKE.slcl_inverse_transform_points_3d(Handle, NPoints, InputX, InputY, InputZ, ResultX, ResultY, ResultZ);
    return ret;
  }

  public static uint slcl_inverse_transform_points_3d_io(ulong Handle, uint NPoints, int[] IOX, int[] IOY, int[] IOZ) {
    uint ret = slclPINVOKE.slcl_inverse_transform_points_3d_io(Handle, NPoints, IOX, IOY, IOZ);
    return ret;
  }

  /// <summary>
  /// Takes a per-point ImageFieldZ array alongside X and Y but returns only X and Y results. No Z
  /// result array is passed.
  /// </summary>
  public static uint slcl_inverse_transform_points_3d_fixed_z(ulong Handle, uint NPoints, int[] InputX, int[] InputY, int[] ImageFieldZ, int[] ResultX, int[] ResultY) {
    uint ret = slclPINVOKE.slcl_inverse_transform_points_3d_fixed_z(Handle, NPoints, InputX, InputY, ImageFieldZ, ResultX, ResultY);
    return ret;
  }

  public static uint slcl_inverse_transform_points_3d_fixed_z_io(ulong Handle, uint NPoints, int[] IOX, int[] IOY, int[] ImageFieldZ) {
    uint ret = slclPINVOKE.slcl_inverse_transform_points_3d_fixed_z_io(Handle, NPoints, IOX, IOY, ImageFieldZ);
    return ret;
  }

  public static uint slcl_transform_points_2d(ulong Handle, uint NPoints, int[] InputX, int[] InputY, int[] ResultX, int[] ResultY) {
    uint ret = slclPINVOKE.slcl_transform_points_2d(Handle, NPoints, InputX, InputY, ResultX, ResultY);
    return ret;
  }

  public static uint slcl_transform_points_2d_io(ulong Handle, uint NPoints, int[] IOX, int[] IOY) {
    uint ret = slclPINVOKE.slcl_transform_points_2d_io(Handle, NPoints, IOX, IOY);
    return ret;
  }

  public static uint slcl_transform_points_3d(ulong Handle, uint NPoints, int[] InputX, int[] InputY, int[] InputZ, int[] ResultX, int[] ResultY, int[] ResultZ) {
    uint ret = slclPINVOKE.slcl_transform_points_3d(Handle, NPoints, InputX, InputY, InputZ, ResultX, ResultY, ResultZ);
    return ret;
  }

  public static uint slcl_transform_points_3d_io(ulong Handle, uint NPoints, int[] IOX, int[] IOY, int[] IOZ) {
    uint ret = slclPINVOKE.slcl_transform_points_3d_io(Handle, NPoints, IOX, IOY, IOZ);
    return ret;
  }

  /// <summary>
  /// Works on a single point passed by value, and the result comes back through the ZDistance out
  /// parameter.
  /// </summary>
  public static uint slcl_get_z_distance(ulong Handle, int InputX, int InputY, int InputZ, out int ZDistance) {
    uint ret = slclPINVOKE.slcl_get_z_distance(Handle, InputX, InputY, InputZ, out ZDistance);
    return ret;
  }

  public static uint slcl_get_current_abc_coeffs(ulong Handle, slcl_abc_pol_coefficients CurrentCoeffs) {
    uint ret = slclPINVOKE.slcl_get_current_abc_coeffs(Handle, slcl_abc_pol_coefficients.getCPtr(CurrentCoeffs));
    return ret;
  }

  /// <summary>
  /// Here NPoints is a ushort rather than a uint, which caps one call at 65535 points. The stretch,
  /// focus and XY calibrations share this cap.
  /// </summary>
  public static uint slcl_do_abc_calibration(ulong Handle, ushort NPoints, int[] FocalLengthsBit, int[] ZControlBit, string NewFilename, slcl_abc_pol_coefficients CalculatedCoeffs) {
    uint ret = slclPINVOKE.slcl_do_abc_calibration(Handle, NPoints, FocalLengthsBit, ZControlBit, NewFilename, slcl_abc_pol_coefficients.getCPtr(CalculatedCoeffs));
    return ret;
  }

  public static uint slcl_set_abc_manually(ulong Handle, slcl_abc_pol_coefficients NewCoeffs, string NewFilename) {
    uint ret = slclPINVOKE.slcl_set_abc_manually(Handle, slcl_abc_pol_coefficients.getCPtr(NewCoeffs), NewFilename);
    return ret;
  }

  public static uint slcl_get_current_stretch_factors(ulong Handle, slcl_stretch_factors CurrentStretchFactors) {
    uint ret = slclPINVOKE.slcl_get_current_stretch_factors(Handle, slcl_stretch_factors.getCPtr(CurrentStretchFactors));
    return ret;
  }

  /// <summary>
  /// Takes five coordinate arrays that all share the one NPoints count. Results go to
  /// CalculatedStretchFactors through its native pointer, and NewFilename is forwarded alongside.
  /// </summary>
  public static uint slcl_do_stretch_calibration(ulong Handle, ushort NPoints, double[] XTargetsMM, double[] YTargetsMM, double[] ZOffsetMM, double[] XMeasurementsMM, double[] YMeasurementsMM, string NewFilename, slcl_stretch_factors CalculatedStretchFactors) {
    uint ret = slclPINVOKE.slcl_do_stretch_calibration(Handle, NPoints, XTargetsMM, YTargetsMM, ZOffsetMM, XMeasurementsMM, YMeasurementsMM, NewFilename, slcl_stretch_factors.getCPtr(CalculatedStretchFactors));
    return ret;
  }

  public static uint slcl_set_stretch_factors_manually(ulong Handle, slcl_stretch_factors NewStretchFactors, string NewFilename) {
    uint ret = slclPINVOKE.slcl_set_stretch_factors_manually(Handle, slcl_stretch_factors.getCPtr(NewStretchFactors), NewFilename);
    return ret;
  }

  public static uint slcl_do_beam_tilt_calibration(ulong Handle, double OffsetXMM, double OffsetYMM, string NewFilename) {
    uint ret = slclPINVOKE.slcl_do_beam_tilt_calibration(Handle, OffsetXMM, OffsetYMM, NewFilename);
    return ret;
  }

  public static uint slcl_get_current_calibration_factor(ulong Handle, out uint CurrentCalFactor) {
    uint ret = slclPINVOKE.slcl_get_current_calibration_factor(Handle, out CurrentCalFactor);
    return ret;
  }

  /// <summary>
  /// DesiredCalFactor goes in by value, and the factor actually applied is returned separately in
  /// NewCalFactor, so the two values can differ.
  /// </summary>
  public static uint slcl_do_scale_calibration(ulong Handle, uint DesiredCalFactor, out uint NewCalFactor, string NewFilename) {
    uint ret = slclPINVOKE.slcl_do_scale_calibration(Handle, DesiredCalFactor, out NewCalFactor, NewFilename);
    return ret;
  }

  public static uint slcl_do_focus_calibration(ulong Handle, ushort NPoints, int[] XMeasurementBit, int[] YMeasurementBit, int[] ZControlBit, string NewFilename) {
    uint ret = slclPINVOKE.slcl_do_focus_calibration(Handle, NPoints, XMeasurementBit, YMeasurementBit, ZControlBit, NewFilename);
    return ret;
  }

  /// <summary>
  /// No count accompanies ReferencePointMM or the direction arrays. Their expected length is set by
  /// the native function and is not checked here, and the cylinder and cone methods below follow
  /// the same pattern.
  /// </summary>
  public static uint slcl_do_plane_calibration(ulong Handle, double[] ReferencePointMM, double[] NewXDirection, double[] NewYDirection, string NewFilename) {
    uint ret = slclPINVOKE.slcl_do_plane_calibration(Handle, ReferencePointMM, NewXDirection, NewYDirection, NewFilename);
    return ret;
  }

  public static uint slcl_do_cylinder_calibration(ulong Handle, double[] ReferencePointMM, double[] CylinderDirection, double CylinderRadiusMM, string NewFilename) {
    uint ret = slclPINVOKE.slcl_do_cylinder_calibration(Handle, ReferencePointMM, CylinderDirection, CylinderRadiusMM, NewFilename);
    return ret;
  }

  public static uint slcl_do_cone_calibration(ulong Handle, double[] ReferencePointMM, double[] ConeDirection, double ConeRadiusAtOriginMM, double ConeInclinationAngleRad, string NewFilename) {
    uint ret = slclPINVOKE.slcl_do_cone_calibration(Handle, ReferencePointMM, ConeDirection, ConeRadiusAtOriginMM, ConeInclinationAngleRad, NewFilename);
    return ret;
  }

  public static uint slcl_do_freeform_pointcloud_calibration(ulong Handle, uint NPoints, double[] XValuesMM, double[] YValuesMM, double[] ZValuesMM, string NewFilename) {
    uint ret = slclPINVOKE.slcl_do_freeform_pointcloud_calibration(Handle, NPoints, XValuesMM, YValuesMM, ZValuesMM, NewFilename);
    return ret;
  }

  /// <summary>
  /// Reads through CtbHandle and writes a second, distinct handle to Ct5HandleNew. If the call
  /// succeeds, the two handles exist side by side.
  /// </summary>
  public static uint slcl_convert_ctb_to_ct5(ulong CtbHandle, out ulong Ct5HandleNew, string NewCt5Filename) {
    uint ret = slclPINVOKE.slcl_convert_ctb_to_ct5(CtbHandle, out Ct5HandleNew, NewCt5Filename);
    return ret;
  }

  /// <summary>
  /// Callback and Context go through their wrapper types' getCPtr, so passing null sends zero
  /// pointers. The overload below has the same inputs without these two arguments.
  /// </summary>
  public static uint slcl_xy_calibration_mm_targets_callback(ulong Handle, ushort NPoints, double[] XTargetsMM, double[] YTargetsMM, double[] XMeasurementsMM, double[] YMeasurementsMM, slcl_xy_calibration_settings OtherParameters, slcl_xy_calibration_interpolation_results InterpolationResults, SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void Callback, SWIGTYPE_p_void Context, string NewFilename) {
    uint ret = slclPINVOKE.slcl_xy_calibration_mm_targets_callback(Handle, NPoints, XTargetsMM, YTargetsMM, XMeasurementsMM, YMeasurementsMM, slcl_xy_calibration_settings.getCPtr(OtherParameters), slcl_xy_calibration_interpolation_results.getCPtr(InterpolationResults), SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void.getCPtr(Callback), SWIGTYPE_p_void.getCPtr(Context), NewFilename);
    return ret;
  }

  public static uint slcl_xy_calibration_mm_targets(ulong Handle, ushort NPoints, double[] XTargetsMM, double[] YTargetsMM, double[] XMeasurementsMM, double[] YMeasurementsMM, slcl_xy_calibration_settings OtherParameters, slcl_xy_calibration_interpolation_results InterpolationResults, string NewFilename) {
    uint ret = slclPINVOKE.slcl_xy_calibration_mm_targets(Handle, NPoints, XTargetsMM, YTargetsMM, XMeasurementsMM, YMeasurementsMM, slcl_xy_calibration_settings.getCPtr(OtherParameters), slcl_xy_calibration_interpolation_results.getCPtr(InterpolationResults), NewFilename);
    return ret;
  }

  /// <summary>
  /// The targets here are int arrays, while the measurements stay as double arrays, unlike the
  /// mm-target variants, where both are doubles.
  /// </summary>
  public static uint slcl_xy_calibration_bit_targets_callback(ulong Handle, ushort NPoints, int[] XTargetsBit, int[] YTargetsBit, double[] XMeasurementsMM, double[] YMeasurementsMM, slcl_xy_calibration_settings OtherParameters, slcl_xy_calibration_interpolation_results InterpolationResults, SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void Callback, SWIGTYPE_p_void Context, string NewFilename) {
    uint ret = slclPINVOKE.slcl_xy_calibration_bit_targets_callback(Handle, NPoints, XTargetsBit, YTargetsBit, XMeasurementsMM, YMeasurementsMM, slcl_xy_calibration_settings.getCPtr(OtherParameters), slcl_xy_calibration_interpolation_results.getCPtr(InterpolationResults), SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void.getCPtr(Callback), SWIGTYPE_p_void.getCPtr(Context), NewFilename);
    return ret;
  }

  public static uint slcl_xy_calibration_bit_targets(ulong Handle, ushort NPoints, int[] XTargetsBit, int[] YTargetsBit, double[] XMeasurementsMM, double[] YMeasurementsMM, slcl_xy_calibration_settings OtherParameters, slcl_xy_calibration_interpolation_results InterpolationResults, string NewFilename) {
    uint ret = slclPINVOKE.slcl_xy_calibration_bit_targets(Handle, NPoints, XTargetsBit, YTargetsBit, XMeasurementsMM, YMeasurementsMM, slcl_xy_calibration_settings.getCPtr(OtherParameters), slcl_xy_calibration_interpolation_results.getCPtr(InterpolationResults), NewFilename);
    return ret;
  }

  public static uint slcl_save_correction_table(ulong Handle, string NewFilename) {
    uint ret = slclPINVOKE.slcl_save_correction_table(Handle, NewFilename);
    return ret;
  }

  /// <summary>
  /// Params is passed by native pointer, together with a file name, as in the other methods that
  /// take NewFilename.
  /// </summary>
  public static uint slcl_set_ct5_parameters_manually(ulong Handle, slcl_ct5_table_readme_parameters Params, string NewFilename) {
    uint ret = slclPINVOKE.slcl_set_ct5_parameters_manually(Handle, slcl_ct5_table_readme_parameters.getCPtr(Params), NewFilename);
    return ret;
  }

}

}
