/*
 * Keeps an opaque native function-pointer address in a HandleRef so that slcl can pass it to
 * native calls. Nothing here calls or frees that pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace CalLib64 {

public class SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_f_p_q_const__char_unsigned_int_p_void__void obj) {
    // A null wrapper becomes a zero handle instead of throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
