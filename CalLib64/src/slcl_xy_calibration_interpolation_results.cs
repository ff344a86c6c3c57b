/*
 * Wraps a native record of nine double fields and two unsigned integer fields. Every property
 * forwards to slclPINVOKE with the stored handle, so a value read back is whatever the native
 * object holds at that moment. An instance created by the public constructor owns and later
 * deletes its native object, while one created through the internal constructor deletes it only if
 * cMemoryOwn was true. Disposal is guarded by a lock and a zeroed handle, so deletion happens at
 * most once.
 */
namespace CalLib64 {

using System;
using System.Runtime.InteropServices;

public class slcl_xy_calibration_interpolation_results : IDisposable {
  /// <summary>
  /// Private, so other types in the library reach the native object through getCPtr, which also
  /// maps a null wrapper to a zero handle.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True while this wrapper must delete the native object. It is protected, so derived types can
  /// read or change it.
  /// </summary>
  protected bool swigCMemOwn;

  internal slcl_xy_calibration_interpolation_results(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slcl_xy_calibration_interpolation_results obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slcl_xy_calibration_interpolation_results() {
    Dispose(false);
  }

  /// <summary>
  /// Suppresses finalization after cleanup, since a second release would find a zero handle and do
  /// nothing anyway.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          slclPINVOKE.delete_slcl_xy_calibration_interpolation_results(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double MaxDeviationOverallMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_MaxDeviationOverallMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_MaxDeviationOverallMM_get(swigCPtr);
      return ret;
    } 
  }

  public double StdDeviationOverallMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_StdDeviationOverallMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_StdDeviationOverallMM_get(swigCPtr);
      return ret;
    } 
  }

  public double StdDeviationXMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_StdDeviationXMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_StdDeviationXMM_get(swigCPtr);
      return ret;
    } 
  }

  public double StdDeviationYMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_StdDeviationYMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_StdDeviationYMM_get(swigCPtr);
      return ret;
    } 
  }

  public double RegularizationFactor {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_RegularizationFactor_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_RegularizationFactor_get(swigCPtr);
      return ret;
    } 
  }

  public double NewXMinMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_NewXMinMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_NewXMinMM_get(swigCPtr);
      return ret;
    } 
  }

  public double NewXMaxMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_NewXMaxMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_NewXMaxMM_get(swigCPtr);
      return ret;
    } 
  }

  public double NewYMinMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_NewYMinMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_NewYMinMM_get(swigCPtr);
      return ret;
    } 
  }

  public double NewYMaxMM {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_NewYMaxMM_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_NewYMaxMM_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Held as an unsigned integer, so a negative value cannot be stored. The getter returns the
  /// native value unchanged.
  /// </summary>
  public uint MaxPolyOrder {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_MaxPolyOrder_set(swigCPtr, value);
    } 
    get {
      uint ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_MaxPolyOrder_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Also unsigned and forwarded unchanged; the wrapper attaches no meaning to particular values.
  /// </summary>
  public uint GalvoLimitsReached {
    set {
      slclPINVOKE.slcl_xy_calibration_interpolation_results_GalvoLimitsReached_set(swigCPtr, value);
    } 
    get {
      uint ret = slclPINVOKE.slcl_xy_calibration_interpolation_results_GalvoLimitsReached_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Allocates a new native record and owns it, so Dispose or the finalizer will delete it.
  /// </summary>
  public slcl_xy_calibration_interpolation_results() : this(slclPINVOKE.new_slcl_xy_calibration_interpolation_results(), true) {
  }

}
}
