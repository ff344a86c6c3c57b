/*
 * Wraps a native settings record with two unsigned and two double fields, each forwarded through
 * slclPINVOKE on the stored handle. The managed side keeps no copy of any value.
 */
namespace CalLib64 {

using System;
using System.Runtime.InteropServices;

public class slcl_xy_calibration_settings : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// Stores ownership before the handle. Passing false leaves deletion to whoever created the
  /// native object.
  /// </summary>
  internal slcl_xy_calibration_settings(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slcl_xy_calibration_settings obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slcl_xy_calibration_settings() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The disposing parameter is not consulted, so explicit disposal and finalization do the same
  /// work.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          slclPINVOKE.delete_slcl_xy_calibration_settings(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Held as a plain unsigned integer. This wrapper does no checking or decoding of its bits, so
  /// any value reaches native code as given.
  /// </summary>
  public uint XYCalibrationOptions {
    set {
      slclPINVOKE.slcl_xy_calibration_settings_XYCalibrationOptions_set(swigCPtr, value);
    } 
    get {
      uint ret = slclPINVOKE.slcl_xy_calibration_settings_XYCalibrationOptions_get(swigCPtr);
      return ret;
    } 
  }

  public uint NewCalibrationFactor {
    set {
      slclPINVOKE.slcl_xy_calibration_settings_NewCalibrationFactor_set(swigCPtr, value);
    } 
    get {
      uint ret = slclPINVOKE.slcl_xy_calibration_settings_NewCalibrationFactor_get(swigCPtr);
      return ret;
    } 
  }

  public double RestrictionScaling {
    set {
      slclPINVOKE.slcl_xy_calibration_settings_RestrictionScaling_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_settings_RestrictionScaling_get(swigCPtr);
      return ret;
    } 
  }

  public double ToleranceUM {
    set {
      slclPINVOKE.slcl_xy_calibration_settings_ToleranceUM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_settings_ToleranceUM_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Creates a new native record and owns it.
  /// </summary>
  public slcl_xy_calibration_settings() : this(slclPINVOKE.new_slcl_xy_calibration_settings(), true) {
  }

}
}
