/*
 * Builds synthetic grayscale FlatImage test patterns of a given size, one byte per pixel: a framed
 * pattern split by a diagonal, a horizontal edge ramping bright to dark, and a vertical edge
 * ramping dark to bright. Each method fills Data directly and returns the image.
 */
using System;


namespace UICommon
{
    public class FlatImageTestImageCreator
    {
        public static FlatImage CreateFlatBitmapForTesting1(int w, int h)
        {
            FlatImage testImage = new FlatImage(w, h);
            byte[] data = testImage.Data;
            // Row stride equals the width, so pixel (x, y) sits at index y * w + x with no row
            // padding.
            int stride = w;

            for (int y = 0; y < h; y++)
            {
                byte value = 255;
                for (int x = 0; x < w; x++)
                {
                    // The checks run from the outside in, and the first match wins. The order is a
                    // white border about 5 pixels wide, then a black band up to 15 pixels in.
                    // Inside that, pixels are white where x and y differ by under 3, 100 where x >
                    // y and 150 where x < y. For w = h = 100, (60, 40) gets 100.
                    if (x<5 || x > w - 5)
                        value = 255;
                    else if (y < 5 || y > h - 5)
                        value = 255;
                    else if (x < 15 || x > w - 15)
                        value = 0;
                    else if (y < 15 || y > h - 15)
                        value = 0;
                    else if (Math.Abs(x - y) < 3)
                        value = 255;
                    else if (x > y)
                        value = 100;
                    else if (x < y)
                        value = 150;
                    data[y * stride + x] = value;
                }
            }
            return testImage;
        }

        public static FlatImage CreateFlatBitmapForTestingTopEdge(int w, int h)
        {
            FlatImage testImage = new FlatImage(w, h);
            byte[] data = testImage.Data;
            int stride = w;
            // The ramp begins at 55% of the height; for example, h = 200 gives row 110.
            int edgeLocation = (int)(h * 0.55);
            byte background =  240;
            byte foreground =  30;
            //edge aproximatly 15 pixel wide
            double edgePixelWidth = 15;
            for (int y = 0; y < h; y++)
            {
                
                byte value = foreground;
                // Inside the 15-row ramp the value falls from 240 by offset / 15 of 210, so offset
                // 5 gives 240 - 70 = 170.
                if (y - edgeLocation >= 0 && y - edgeLocation < edgePixelWidth)
                {
                    int delta = background - foreground;
                    int intValue = (int)((double)(y - edgeLocation) / edgePixelWidth * delta);
                    value =(byte)( background - intValue );
                }
                else if (y < edgeLocation)
                    value = background;
                else value = foreground;
                int offset = y * stride;
                for (int x = 0; x < w; ++x)
                    data[offset + x] = value;
            }
            return testImage;
        }

        public static FlatImage CreateFlatBitmapForTestingRightEdge(int w, int h)
        {
            FlatImage testImage = new FlatImage(w, h);
            byte[] data = testImage.Data;
            int stride = w;
            int edgeLocation = (int)(w * 0.55);
            byte background = 240;
            byte foreground = 30;
            double edgePixelWidth = 6;
            for (int x = 0; x < w; x++)
            {
                byte value = foreground;
                // This is a six-column ramp rising from 30, so offset 3 gives 30 + 105 = 135.
                // Columns left of it stay 30 and columns right of it are 240.
                if (x - edgeLocation >= 0 && x - edgeLocation < edgePixelWidth)
                {
                    int delta = background - foreground;
                    int intValue = (int)((double)(x - edgeLocation) / edgePixelWidth * delta);
                    value = (byte)(foreground + intValue);
                }
                else if (x < edgeLocation)
                    value = foreground;
                else value = background;
                for (int y = 0; y < h; y++)
                {
                    data[y * stride + x] = value;
                }
            }
            return testImage;
        }
    }
}
