/*
 * Names the library's status codes from 0 to 18, with NO_ERROR as 0. The slcl methods return uint,
 * so comparing against these values needs a cast.
 */
namespace CalLib64 {

public enum slcl_error_codes {
  NO_ERROR = 0,
  ACTIVATION_CODE_INVALID = 1,
  LIB_ACCESS_DENIED = 2,
  WRONG_FILE_EXTENSION = 3,
  COULD_NOT_OPEN_CORR_FILE = 4,
  WRONG_FILE_SIZE = 5,
  CHECKSUM_INVALID = 6,
  BAD_HANDLE = 7,
  WRONG_TABLETYPE = 8,
  TABLE_NOT_3D = 9,
  CALCULATION_FAILED = 10,
  MISSING_README_PARAMS = 11,
  INSUFFICIENT_MEMORY = 12,
  INTERPOLATION_FAILED = 13,
  SPLINE_INVERSION_FAILED = 14,
  BAD_DIRECTION_VECTOR = 15,
  RADIUS_TOO_SMALL = 16,
  FUNCTION_CALL_NOT_ALLOWED = 17,
  ANGLE_OUT_OF_BOUNDS = 18
}

}
