namespace UICommon
{
    /// <summary>
    /// Greyscale image with one byte per pixel, rows stored top to bottom with no padding.
    /// </summary>
    public class FlatImage
    {
        private int _width;
        private int _height;
        private byte[] _data;

        public int Width { get { return _width; } }
        public int Height { get { return _height; } }
        public byte[] Data { get { return _data; } }

        /// <summary>
        /// Creates a black image of the given size.
        /// </summary>
        public FlatImage(int width, int height)
            : this(width, height, new byte[CalculateStride(width) * height])
        {
        }

        /// <summary>
        /// Wraps the given pixel bytes; the array is used as it is, not copied.
        /// </summary>
        public FlatImage(int width, int height, byte[] data)
        {
            _width = width;
            _height = height;
            _data = data;
        }

        /// <summary>
        /// Bytes from the start of one row to the start of the next: 8 bits a pixel, so the width.
        /// </summary>
        public static int CalculateStride(int width)
        {
            return width;
        }
    }
}
