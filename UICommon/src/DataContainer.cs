using System.Globalization;
using System.Linq;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// Holds the value of one job variable (tap) together with its type. The class types (Line,
    /// Circle, Cross, Point2D, PRS, OrsStruct, FlatImage) are handed out as the held object itself.
    /// </summary>
    public class DataContainer
    {
        private DataTypeEnum _dataType = DataTypeEnum.eOpq;
        private object _data = null;

        public DataTypeEnum DataType { get { return _dataType; } }

        public DataContainer()
        {
        }

        public DataContainer(DataTypeEnum dataType, object data)
        {
            _dataType = dataType;
            _data = data;
        }

        /// <summary>
        /// Copies the held value into rData and returns true when it is of type T; otherwise
        /// rData is left unchanged and false is returned.
        /// </summary>
        public bool GetData<T>(ref T rData)
        {
            if (_data == null || _data.GetType() != typeof(T))
            {
                return false;
            }
            rData = (T)_data;
            return true;
        }

        /// <summary>
        /// Writes the value as a Data child of the given element: the type name (as the DataType
        /// attribute of a data source reply writes it) and its numbers
        /// in the invariant culture (an image's width and height). Returns the image pixels to
        /// send as the attachment, or null.
        /// </summary>
        public byte[] Write(XmlElement parent)
        {
            XmlElement e = parent.OwnerDocument.CreateElement("Data");
            e.SetAttribute("DataType", _dataType.ToString().Substring(1));
            e.SetAttribute("Values", string.Join(" ", Numbers().Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
            parent.AppendChild(e);
            FlatImage image = _data as FlatImage;
            return image == null ? null : image.Data;
        }

        /// <summary>
        /// Reads back what Write wrote; a missing or unknown value gives an empty (eOpq) container.
        /// </summary>
        public static DataContainer Read(XmlElement parent, byte[] attachment)
        {
            XmlElement e = parent == null ? null : parent["Data"];
            if (e == null)
            {
                return new DataContainer();
            }
            DataTypeEnum type = Conversions.StringToDataTypeEnum(e.GetAttribute("DataType"));
            double[] v = e.GetAttribute("Values").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)
                          .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return FromNumbers(type, v, attachment);
        }

        /// <summary>
        /// Builds a container of the given type from its numbers, in the order Numbers gives
        /// them; an image takes its pixels from the given bytes.
        /// </summary>
        public static DataContainer FromNumbers(DataTypeEnum type, double[] v, byte[] pixels)
        {
            switch (type)
            {
                case DataTypeEnum.eInt: return new DataContainer(type, (int)v[0]);
                case DataTypeEnum.eDbl: return new DataContainer(type, v[0]);
                case DataTypeEnum.ePt2d: return new DataContainer(type, new Point2D(v[0], v[1]));
                case DataTypeEnum.eLine: return new DataContainer(type, new Line { Angle = v[0], Radius = v[1] });
                case DataTypeEnum.eCircle:
                    return new DataContainer(type, new Circle { Center = new Point2D(v[0], v[1]), Radius = v[2] });
                case DataTypeEnum.eCross:
                    return new DataContainer(type, new Cross { Center = new Point2D(v[0], v[1]), Rotation = v[2], Skew = v[3] });
                case DataTypeEnum.ePrs:
                    return new DataContainer(type, new PRS { Offset = new Point2D(v[0], v[1]), Rotation = v[2] });
                case DataTypeEnum.eORS:
                    return new DataContainer(type, new OrsStruct { Offset = new Point2D(v[0], v[1]), Rotation = v[2] });
                case DataTypeEnum.eImage:
                case DataTypeEnum.eFlatImage:
                    return new DataContainer(type, new FlatImage((int)v[0], (int)v[1], pixels));
                default:
                    return new DataContainer();
            }
        }

        /// <summary>
        /// The numbers that describe the held value: int or double; X, Y; Angle, Radius;
        /// centre X, Y then Radius, or Rotation and Skew; offset X, Y, Rotation; image Width, Height.
        /// </summary>
        public double[] Numbers()
        {
            if (_data is int) return new double[] { (int)_data };
            if (_data is double) return new double[] { (double)_data };
            Point2D p = _data as Point2D;
            if (p != null) return new[] { p.X, p.Y };
            Line l = _data as Line;
            if (l != null) return new[] { l.Angle, l.Radius };
            Circle c = _data as Circle;
            if (c != null) return new[] { c.Center.X, c.Center.Y, c.Radius };
            Cross x = _data as Cross;
            if (x != null) return new[] { x.Center.X, x.Center.Y, x.Rotation, x.Skew };
            PRS r = _data as PRS;   // an OrsStruct too
            if (r != null) return new[] { r.Offset.X, r.Offset.Y, r.Rotation };
            FlatImage i = _data as FlatImage;
            if (i != null) return new double[] { i.Width, i.Height };
            return new double[0];
        }
    }
}
