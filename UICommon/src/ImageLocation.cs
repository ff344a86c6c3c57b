namespace UICommon
{
    /// <summary>
    /// Where a job takes an image: the X and Y of the Image node and the IO number next to it.
    /// </summary>
    public class ImageLocation
    {
        public ImageLocation(double x, double y, int io)
        {
            X = x;
            Y = y;
            IO = io;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public int IO { get; private set; }
    }
}
