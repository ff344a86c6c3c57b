/*
 * Holds three unsigned version fields in a native object that is reached only through slclPINVOKE.
 * The managed instance keeps a handle to that object and a flag saying whether it must free it,
 * and Dispose or the finalizer releases it at most once.
 */
namespace CalLib64 {

using System;
using System.Runtime.InteropServices;

public class VersionInfo : IDisposable {
  /// <summary>
  /// Pairs the native pointer with this wrapper so the wrapper stays reachable until each native
  /// call returns. It is reset to a zero pointer once released.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VersionInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(VersionInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~VersionInfo() {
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
          slclPINVOKE.delete_VersionInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Major {
    set {
      slclPINVOKE.VersionInfo_Major_set(swigCPtr, value);
    } 
    get {
      uint ret = slclPINVOKE.VersionInfo_Major_get(swigCPtr);
      return ret;
    } 
  }

  public uint Minor {
    set {
      slclPINVOKE.VersionInfo_Minor_set(swigCPtr, value);
    } 
    get {
      uint ret = slclPINVOKE.VersionInfo_Minor_get(swigCPtr);
      return ret;
    } 
  }

  public uint Revision {
    set {
      slclPINVOKE.VersionInfo_Revision_set(swigCPtr, value);
    } 
    get {
      uint ret = slclPINVOKE.VersionInfo_Revision_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Allocates a new native object and takes ownership of it.
  /// </summary>
  public VersionInfo() : this(slclPINVOKE.new_VersionInfo(), true) {
  }

}
}
