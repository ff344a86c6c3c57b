namespace UICommon
{
    /// <summary>
    /// A point or a displacement in the image plane.
    /// </summary>
    public class Point2D
    {
        public Point2D()
        {
        }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }
}
