/*
 * Wraps a native pair of double stretch factors for X and Y, reached only through slclPINVOKE with
 * the stored handle.
 */
namespace CalLib64 {

using System;
using System.Runtime.InteropServices;

public class slcl_stretch_factors : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slcl_stretch_factors(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slcl_stretch_factors obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slcl_stretch_factors() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Frees the native object only when this wrapper owns it, and clears the flag first. The handle
  /// is zeroed either way, so any property used after this passes a zero handle to slclPINVOKE.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          slclPINVOKE.delete_slcl_stretch_factors(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double XStretchFactor {
    set {
      slclPINVOKE.slcl_stretch_factors_XStretchFactor_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_stretch_factors_XStretchFactor_get(swigCPtr);
      return ret;
    } 
  }

  public double YStretchFactor {
    set {
      slclPINVOKE.slcl_stretch_factors_YStretchFactor_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_stretch_factors_YStretchFactor_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Allocates a fresh native object and takes ownership of it.
  /// </summary>
  public slcl_stretch_factors() : this(slclPINVOKE.new_slcl_stretch_factors(), true) {
  }

}
}
