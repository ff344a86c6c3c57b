/*
 * Wraps a native record of three double coefficients. Every property read or write goes straight
 * through slclPINVOKE to the native object, so nothing is cached on the managed side and the
 * values live only as long as that object.
 */
namespace CalLib64 {

using System;
using System.Runtime.InteropServices;

public class slcl_abc_pol_coefficients : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// Adopts an existing native pointer. With cMemoryOwn false, disposing this wrapper leaves the
  /// native object alive for whoever owns it.
  /// </summary>
  internal slcl_abc_pol_coefficients(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Returns a zero handle for null, so callers can pass a missing object to native calls without
  /// dereferencing a managed null.
  /// </summary>
  internal static HandleRef getCPtr(slcl_abc_pol_coefficients obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slcl_abc_pol_coefficients() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          slclPINVOKE.delete_slcl_abc_pol_coefficients(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double OffsetTermA {
    set {
      slclPINVOKE.slcl_abc_pol_coefficients_OffsetTermA_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_abc_pol_coefficients_OffsetTermA_get(swigCPtr);
      return ret;
    } 
  }

  public double LinTermB {
    set {
      slclPINVOKE.slcl_abc_pol_coefficients_LinTermB_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_abc_pol_coefficients_LinTermB_get(swigCPtr);
      return ret;
    } 
  }

  public double QuadTermC {
    set {
      slclPINVOKE.slcl_abc_pol_coefficients_QuadTermC_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_abc_pol_coefficients_QuadTermC_get(swigCPtr);
      return ret;
    } 
  }

  public slcl_abc_pol_coefficients() : this(slclPINVOKE.new_slcl_abc_pol_coefficients(), true) {
  }

}
}
