using System;

namespace UICommon
{
    /// <summary>
    /// Type of the value a job variable (tap) holds.
    /// </summary>
    public enum DataTypeEnum
    {
        eOpq,
        eInt,
        eDbl,
        eLine,
        eCircle,
        eCross,
        eImage,
        eFlatImage,
        ePt2d,
        eRect,
        eAv4Rect,
        ePrs,
        eORS
    }

    /// <summary>
    /// Conversions between the text sent on the wire and the enumerations.
    /// </summary>
    public class Conversions
    {
        /// <summary>
        /// The DataType text is the enumeration name without its "e" prefix, in any case, for
        /// example "Circle" or "Pt2d". Unknown text gives eOpq.
        /// </summary>
        public static DataTypeEnum StringToDataTypeEnum(string dataType)
        {
            DataTypeEnum result;
            if (!Enum.TryParse("e" + dataType, true, out result))
            {
                result = DataTypeEnum.eOpq;
            }
            return result;
        }
    }
}
