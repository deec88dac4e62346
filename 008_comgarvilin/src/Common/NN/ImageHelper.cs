/*
 * Converts a batch of images [N, C, H, W] to a patch matrix and back, so a convolution can be done
 * as one matrix product. im2col writes one row per output position (batch item, then output row,
 * then output column) holding C × filterHeight × filterWidth values, with padded positions left at
 * zero. col2im walks the same positions and adds each row's values back onto the pixels they came
 * from, so overlapping patches sum.
 */
using System;

namespace com.garvilin.Common.NN
{
	public class ImageHelper
	{
		public static Tensor im2col(Tensor image, int filterHeight, int filterWidth, int stride, int padding)
		{
			int[] shape = image.Shape;
			var Nimage = shape[0];
			var Cimage = shape[1];
			var H = shape[2];
			var W = shape[3];
			// Example: H = 4, padding = 1, filterHeight = 3, stride = 1 gives (4 + 2 − 3) / 1 + 1
			// = 4 rows; the while loop below visits start heights −1, 0, 1, 2, the same four.
			int outHeight = ((H + 2 * padding - filterHeight) / stride) + 1;
			int outWidth = ((W + 2 * padding - filterWidth) / stride) + 1;

			// output tensor
			int columnHeight = Cimage * filterHeight * filterWidth;
			int columnWidth = Nimage * outHeight * outWidth;
			Tensor column = new Tensor(new int[] { columnWidth, columnHeight });

			(float[], int, int[]) imd = image.GetRaw();
			var imdata = imd.Item1;

			// Size[0] is used as the total element count, and Size[1..3] below as the element
			// steps for batch, channel and row.
			var sum = column.Size[0];
			var darks = new float[sum];

			for (var n = 0; n < Nimage; n++)
			{
				var startHeight = -padding;
				var heightIndex = 0;
				while (startHeight < H + padding - (filterHeight - 1))
				{
					var startWidth = -padding;
					var widthIndex = 0;
					while (startWidth < W + padding - (filterWidth - 1))
					{
						for (var c = 0; c < Cimage; c++)
						{
							for (var j = 0; j < filterHeight; j++)
							{
								// Filter rows that fall into the vertical padding are skipped,
								// leaving zeros in their slots.
								if (startHeight + j >= 0 && startHeight + j < H)
								{
									var imindex = image.Size[1] * n; //データのマトリクスセット
									imindex += image.Size[2] * c; //データのチャンネルセット
									imindex += image.Size[3] * (startHeight + j);
									imindex += startWidth;

									var columnIndex = c * (filterWidth * filterHeight) + j * filterWidth;
									var dtaIndex = (n * (outWidth * outHeight) + heightIndex * outWidth + widthIndex) * columnHeight + columnIndex;

									// Only the part of the filter row that lies inside the image
									// is copied. With startWidth = −1, filterWidth = 3 and W = 4,
									// startWD = 1 and stopWD = 3, so two values go to column slots
									// 1 and 2 and slot 0 stays zero as padding.
									var startWD = startWidth < 0 ? -startWidth : 0;
									var stopWD = startWidth + filterWidth > W ? filterWidth - (startWidth + filterWidth - W) : filterWidth;
									Array.Copy(imdata, imindex + startWD, darks, dtaIndex + startWD, (stopWD - startWD));
								}
							}
						}

						startWidth = startWidth + stride;
						widthIndex = widthIndex + 1;
					}
					startHeight = startHeight + stride;
					heightIndex = heightIndex + 1;
				}

			}

			column.Fill(darks);

			return column;
		}

		public static Tensor col2im(Tensor columns, int[] shape, int filterHeight, int filterWidth, int stride, int padding)
		{

			var Nimage = shape[0];
			var Cimage = shape[1];
			var H = shape[2];
			var W = shape[3];

			Tensor image = new Tensor(new int[] { Nimage, Cimage, H, W });

			(float[] data, int offset, int[] gain) ad = columns.GetRaw();
			var adata = ad.data;
			int outHeight = ((H + 2 * padding - filterHeight) / stride) + 1;
			int outWidth = ((W + 2 * padding - filterWidth) / stride) + 1;
			int columnHeight = Cimage * filterHeight * filterWidth;
			int columnWidth = Nimage * outHeight * outWidth;

			// Accumulator for every pixel; it starts at zero and receives the sum of all patch
			// values mapped onto it.
			float[] imD = new float[image.Size[0]];

			for (var n = 0; n < Nimage; n++)
			{
				var startHeight = -padding;
				var heightIndex = 0;
				while (startHeight < H + padding - (filterHeight - 1))
				{
					var startWidth = -padding;
					var widthIndex = 0;
					while (startWidth < W + padding - (filterWidth - 1))
					{
						for (var c = 0; c < Cimage; c++)
						{
							for (var j = 0; j < filterHeight; j++)
							{
								//境界チェック
								if (startHeight + j >= 0 && startHeight + j < H)
								{
									var imindex = image.Size[1] * n; //データのマトリクスセット
									imindex += image.Size[2] * c; //データのチャンネルセット
									imindex += image.Size[3] * (startHeight + j);
									imindex += startWidth;

									var columnIndex = c * (filterWidth * filterHeight) + j * filterWidth;
									// Here dtaIndex is the row number alone; it is multiplied by
									// columnHeight when the column data is read.
									var dtaIndex = n * (outWidth * outHeight) + heightIndex * outWidth + widthIndex;

									//境界＜フィルタ　の場合の対策
									if (columnIndex >= 0 && dtaIndex >= 0 && columnIndex < columnHeight && dtaIndex < columnWidth)
									{
										var startWD = startWidth < 0 ? -startWidth : 0;
										var stopWD = startWidth + filterWidth > W ? filterWidth - (startWidth + filterWidth - W) : filterWidth;
										// Adds rather than assigns, because when stride is smaller
										// than the filter one pixel belongs to several patches.
										for (var kn = startWD; kn < stopWD; kn++)
										{
											imD[imindex + kn] = imD[imindex + kn] + adata[dtaIndex * columnHeight + columnIndex + kn];
										}
									}
								}
							}
						}

						startWidth = startWidth + stride;
						widthIndex = widthIndex + 1;
					}
					startHeight = startHeight + stride;
					heightIndex = heightIndex + 1;
				}
			}
			image.Fill(imD);
			return image;
		}

	}
}
