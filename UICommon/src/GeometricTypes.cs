namespace UICommon
{
    /// <summary>
    /// A line given by its normal angle and its distance from the origin.
    /// </summary>
    public class Line
    {
        public double Angle { get; set; }
        public double Radius { get; set; }
    }

    /// <summary>
    /// A circle given by its centre and radius.
    /// </summary>
    public class Circle
    {
        public Point2D Center { get; set; } = new Point2D();
        public double Radius { get; set; }
    }

    /// <summary>
    /// A cross given by its centre, the rotation of its first arm and the skew of its second arm.
    /// </summary>
    public class Cross
    {
        public Point2D Center { get; set; } = new Point2D();
        public double Rotation { get; set; }
        public double Skew { get; set; }
    }

    /// <summary>
    /// Position, rotation and scale of a found pattern.
    /// </summary>
    public class PRS
    {
        public Point2D Offset { get; set; } = new Point2D();
        public double Rotation { get; set; }
    }

    /// <summary>
    /// Origin, rotation and scale of a located frame: the numbers of a PRS, as a type of its own.
    /// </summary>
    public class OrsStruct : PRS
    {
    }
}
