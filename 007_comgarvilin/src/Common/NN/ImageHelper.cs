/*
 * Converts batches of images shaped (N, C, H, W) to a matrix with one row per filter window, and
 * converts that matrix back, so that convolution and pooling can work on plain rows. im2col slides
 * a window over each image with the given stride and padding and writes each window's pixels out
 * as one row. col2im visits the same windows in the same order and adds each row back into image
 * positions. Both methods index flat float buffers directly: Size[0] serves as the element count,
 * and Size[1], Size[2] and Size[3] as the spans of one image, one channel and one row.
 */
using System;

namespace com.garvilin.Common.NN
{
	public class ImageHelper
    {
        /// <summary>
        /// The result has shape (N * outHeight * outWidth, C * filterHeight * filterWidth). Rows go
        /// by image, then window row, then window column, and each row holds values in channel,
        /// filter-row, filter-column order.
        /// </summary>
        public static Tensor im2col(Tensor image, int filterHeight, int filterWidth, int stride, int padding)
        {
            int[] imageShape = image.Shape;
            int batchSize = imageShape[0];
            int channels = imageShape[1];
            int height = imageShape[2];
            int width = imageShape[3];
            // For example, height 4, padding 1, filter 3 and stride 1 give (4 + 2 - 3) / 1 + 1 =
            // 4.
            int outHeight = (height + 2 * padding - filterHeight) / stride + 1;
            int outWidth = (width + 2 * padding - filterWidth) / stride + 1;
            int columnWidth = channels * filterHeight * filterWidth;
            int columnHeight = outHeight * outWidth * batchSize;

            Tensor col = new Tensor(new[] { columnHeight, columnWidth });
            var imageRaw = image.GetRaw();
            var img = imageRaw.value;

            // The buffer starts as all zeros and only in-bounds pixels are copied into it, so the
            // padded parts of each window stay zero.
            var result = new float[col.Size[0]];
            for (int i = 0; i < batchSize; i++)
            {
                int x = -padding;
                int hCount = 0;
                // x and y are the window's top-left corner in unpadded coordinates and may be
                // negative. With the example above, x takes -1, 0, 1 and 2, which gives four
                // window rows as outHeight predicts.
                while (x < height + padding - (filterHeight - 1))
                {
                    int y = -padding;
                    int wCount = 0;
                    while (y < width + padding - (filterWidth - 1))
                    {
                        for (int cc = 0; cc < channels; cc++)
                        {
                            for (int fh = 0; fh < filterHeight; fh++)
                            {
                                int filterColIndex = cc * (filterWidth * filterHeight) + fh * filterWidth;
                                int imgOffs = image.Size[1] * i + image.Size[2] * cc + image.Size[3] * (x + fh) + y;
                                // Filter rows that fall above or below the image are skipped and
                                // stay zero.
                                if (fh + x >= 0 && fh + x < height)
                                {
                                    // Widthのはみ出しを防ぐインデックスまでをコピーする
                                    int widthMin = y < 0 ? -y : 0;
                                    // Clips the window's columns to the image. With width 4,
                                    // filter 3 and y = -1, filter columns 1..2 are copied; with y
                                    // = 2, filter columns 0..1 are copied.
                                    int widthMax = y + filterWidth > width ? filterWidth - (y + filterWidth - width) : filterWidth;
                                    // Finds where this window's row starts in result: the block
                                    // for image i, then window row hCount, then window column
                                    // wCount, times the row length.
                                    int ii = (i * (outWidth * outHeight) + hCount * outWidth + wCount) * columnWidth;

                                    int loopCount = widthMax - widthMin;

                                    // Copies the visible part of one filter row in a single call.
                                    // Source and destination are both shifted by widthMin, so each
                                    // pixel lands in its matching filter column.
                                    Array.Copy(img, imgOffs + widthMin,
                                               result, ii + widthMin + filterColIndex,
                                               loopCount);
                                }
                            }
                        }
                        y += stride;
                        wCount++;
                    }
                    x += stride;
                    hCount++;
                }
            }

            col.Fill(result);
            return col;
        }

        /// <summary>
        /// Reverses im2col. columns must have the layout im2col would produce for an image of the
        /// given shape with the same filter, stride and padding, and the result takes that shape.
        /// </summary>
        public static Tensor col2im(Tensor columns, int[] shape, int filterHeight, int filterWidth, int stride, int padding)
        {
            int nSize = shape[0];
            int channels = shape[1];
            int height = shape[2];
            int width = shape[3];
            Tensor image = new Tensor(new[] { nSize, channels, height, width });

            int outHeight = (height + 2 * padding - filterHeight) / stride + 1;
            int outWidth = (width + 2 * padding - filterWidth) / stride + 1;

            int columnWidth = channels * filterHeight * filterWidth;
            int columnHeight = nSize * outWidth * outHeight;

            var columnsRaw = columns.GetRaw();
            var col = columnsRaw.value;

            float[] result = new float[image.Size[0]];
            for (int i = 0; i < nSize; i++)
            {
                int x = -padding;
                int hCount = 0;
                while (x < height + padding - (filterHeight - 1))
                {
                    int y = -padding;
                    int wCount = 0;
                    while (y < width + padding - (filterWidth - 1))
                    {
                        for (int ch = 0; ch < channels; ch++)
                        {
                            for (int fh = 0; fh < filterHeight; fh++)
                            {
                                if (x + fh >= 0 && x + fh < height)
                                {
                                    int imgOffs = image.Size[1] * i + image.Size[2] * ch + image.Size[3] * (x + fh) + y;
                                    int filterColIndex = ch * (filterWidth * filterHeight) + fh * filterWidth;
                                    int ii = i * (outWidth * outHeight) + hCount * outWidth + wCount;
                                    // Reads a row only when its window index and filter column
                                    // fall inside the column matrix.
                                    if (filterColIndex >= 0 && ii >= 0 && filterColIndex < columnWidth && ii < columnHeight)
                                    {
                                        int widthMin = y < 0 ? -y : 0;
                                        int widthMax = y + filterWidth > width ? filterWidth - (y + filterWidth - width) : filterWidth;
                                        for (int j = widthMin; j < widthMax; j++)
                                        {
                                            // Adds rather than assigns because overlapping windows
                                            // cover the same pixel and their contributions must
                                            // sum. Values for padded positions are dropped.
                                            result[imgOffs + j] += col[ii * columnWidth + filterColIndex + j];
                                        }
                                    }
                                }
                            }
                        }
                        y += stride;
                        wCount++;
                    }
                    x += stride;
                    hCount++;
                }
            }

            image.Fill(result);
            return image;
        }
    }
}
