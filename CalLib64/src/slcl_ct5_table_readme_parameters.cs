/*
 * Wraps a native record of five double parameters, each read and written through slclPINVOKE on
 * the stored handle with no managed copy. A wrapper built by the public constructor owns its
 * native object; one built internally owns it only when cMemoryOwn is true.
 */
namespace CalLib64 {

using System;
using System.Runtime.InteropServices;

public class slcl_ct5_table_readme_parameters : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slcl_ct5_table_readme_parameters(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slcl_ct5_table_readme_parameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only if Dispose was never called, because Dispose suppresses finalization. It passes
  /// false to mark the finalizer path, although the cleanup performed is the same.
  /// </summary>
  ~slcl_ct5_table_readme_parameters() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Locks on the instance so a finalizer and an explicit Dispose cannot both delete the native
  /// object. After the first pass the handle is zero, so later calls do nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          slclPINVOKE.delete_slcl_ct5_table_readme_parameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double ZRange {
    set {
      slclPINVOKE.slcl_ct5_table_readme_parameters_ZRange_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_ct5_table_readme_parameters_ZRange_get(swigCPtr);
      return ret;
    } 
  }

  public double F1 {
    set {
      slclPINVOKE.slcl_ct5_table_readme_parameters_F1_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_ct5_table_readme_parameters_F1_get(swigCPtr);
      return ret;
    } 
  }

  public double F2 {
    set {
      slclPINVOKE.slcl_ct5_table_readme_parameters_F2_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_ct5_table_readme_parameters_F2_get(swigCPtr);
      return ret;
    } 
  }

  public double F3 {
    set {
      slclPINVOKE.slcl_ct5_table_readme_parameters_F3_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_ct5_table_readme_parameters_F3_get(swigCPtr);
      return ret;
    } 
  }

  public double F4 {
    set {
      slclPINVOKE.slcl_ct5_table_readme_parameters_F4_set(swigCPtr, value);
    } 
    get {
      double ret = slclPINVOKE.slcl_ct5_table_readme_parameters_F4_get(swigCPtr);
      return ret;
    } 
  }

  public slcl_ct5_table_readme_parameters() : this(slclPINVOKE.new_slcl_ct5_table_readme_parameters(), true) {
  }

}
}
