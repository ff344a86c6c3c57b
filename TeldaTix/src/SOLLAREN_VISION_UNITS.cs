/*
 * Defines int-backed codes for distance units, angle units and vision task outcomes; zero means no
 * unit in the unit enums and success in the result enum.
 */
namespace TeldaTix
{
    public enum SOLLAREN_VISION_DISTANCE_UNIT : int
    {
       DISTANCE_UNITS_NONE = 0,
       DISTANCE_UNITS_WORKSPACE = 1,
       DISTANCE_UNITS_MMS = 2,
       DISTANCE_UNITS_INCHES = 3
    }

    public enum SOLLAREN_VISION_ANGLE_UNIT : int
    {
        ANGLE_UNITS_NONE = 0,
        ANGLE_UNITS_RADIANS = 1,
        ANGLE_UNITS_DEGREES = 2
    }

    public enum SOLLAREN_VISION_TASK_RESULTS : int
    {
        /// <summary>
        /// A default-initialized result reads as success; every other value gives a reason the task
        /// did not succeed.
        /// </summary>
        SOLLAREN_VISION_SUCCESS = 0,
        SOLLAREN_VISION_FAILED = 1,
        SOLLAREN_VISION_ENGINENOTRUNNING = 2,
        SOLLAREN_VISION_BUSY = 3,
        SOLLAREN_VISION_LOSTCONNECTION = 4,
        SOLLAREN_VISION_TIMEOUT = 5,
        SOLLAREN_VISION_INVALIDSETTINGS = 6
    }
}
