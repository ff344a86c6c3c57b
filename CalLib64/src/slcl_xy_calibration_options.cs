namespace CalLib64 {

/// <summary>
/// Each option is a distinct bit from 0x0001 to 0x0040, so options combine with bitwise OR.
/// </summary>
public enum slcl_xy_calibration_options {
  RESTRICT_CORRECTION_FILE = 0x0001,
  USE_POLYGON_RESTRICTION = 0x0002,
  DO_AUTOMATIC_CALIBRATION_TO_RESTRICTION = 0x0004,
  SET_CENTER_OFFSET_TO_ZERO = 0x0008,
  USE_IMPROVE_OLD_FILE_MODE = 0x0010,
  SET_MANUAL_CALIBRATION = 0x0020,
  USE_AUTO_TOLERANCE = 0x0040
}

}
