/*
 * Reads MNIST-style IDX files into tensors: LoadData takes the training labels and images, then
 * the test labels and images, and ignores the validation streams. Labels become one-hot rows of
 * width 10, and images become rows of rows*columns pixels scaled to 0–1. Both readers share
 * _limit, which LoadData sets before either runs. Any value other than -1 replaces the image count
 * read from each file header. ReadFullyAsync is the only path by which bytes are taken from the
 * streams.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.Common.NN
{
    public class MNISTLoader : ILoader
    {
        public Tensor Train { get; set; }
        public Tensor TrainLabel { get; set; }
        public Tensor Test { get; set; }
        public Tensor TestLabel { get; set; }

        /// <summary>
        /// -1 keeps the count stored in each file header. Any other value, including 0, replaces it
        /// as the number of samples read.
        /// </summary>
        int _limit = 0;
        public async Task LoadData(IAnalyzer analyzer, Stream trainLabel, Stream train, Stream validLabel, Stream valid, Stream testLabel, Stream test, int limit)
        {
            _limit = limit;

            TrainLabel = await LoadLabel(trainLabel);
            Train = await LoadData(train);

            TestLabel = await LoadLabel(testLabel);
            Test = await LoadData(test);
        }

        async Task<Tensor> LoadLabel(Stream fileStream)
        {
            Tensor result;

            // マジックナンバーをスルー
            var magicNumberBuf = new byte[4];
            await ReadFullyAsync(fileStream, magicNumberBuf, 4);

            // デライム的な画像数情報の取得
            var imagesBuf = new byte[4];
            await ReadFullyAsync(fileStream, imagesBuf, 4);
            // Header integers are big-endian. Reversing the four bytes lets BitConverter read them
            // correctly on a little-endian machine, e.g. bytes 00 00 EA 60 give 60000.
            var images = BitConverter.ToInt32(imagesBuf.Reverse().ToArray(), 0);

            //リミット調整
            if (_limit != -1) images = _limit;

            var imageBuf = new byte[images];

            // Labels are one byte each, so the whole block is read at once. With a limit, only the
            // first images labels are taken.
            await ReadFullyAsync(fileStream, imageBuf, images);

            result = new Tensor(new[] { images, 10 });

            var (raw, pos, step) = result.GetRaw();

            for (int i = 0; i < images; i++)
            {
                // One-hot encoding: row i gets a 1 in the column equal to its label, e.g. label 3
                // on row 2 sets raw[23]. Labels must be 0–9 to stay inside their row, and the
                // other cells stay 0 from allocation.
                raw[i * 10 + imageBuf[i]] = 1;
            }
            return result;
        }

        async Task<Tensor> LoadData(Stream fileStream)
        {
            // マジックナンバーをスルー
            var magicNumberBuf = new byte[4];
            await ReadFullyAsync(fileStream, magicNumberBuf, 4);

            // デライム的な画像数情報の取得
            var imagesBuf = new byte[4];
            await ReadFullyAsync(fileStream, imagesBuf, 4);
            var images = BitConverter.ToInt32(imagesBuf.Reverse().ToArray(), 0);

            //リミット調整
            if (_limit != -1) images = _limit;

            // 行という概念がないと思うので
            // ヒント的な情報をスルー
            var rowsBuf = new byte[4];
            await ReadFullyAsync(fileStream, rowsBuf, 4);
            var rows = BitConverter.ToInt32(rowsBuf.Reverse().ToArray(), 0);

            // 列という概念がないのでひとまず
            // ヒント的な情報をスルー
            var columnsBuf = new byte[4];
            await ReadFullyAsync(fileStream, columnsBuf, 4);
            var columns = BitConverter.ToInt32(columnsBuf.Reverse().ToArray(), 0);

            // 画像の数とそのサイズを確定する
            var result = new Tensor(new int[] { images, rows * columns });
            // Rows and columns only size the buffers. The tensor flattens each image into a single
            // row.
            var raw = result.GetRaw().value;

            for (int i = 0; i < images; i++)
            {
                // 画像を格納する配列
                byte[] imageBuf = new byte[rows * columns];
                float[] imageDouble = new float[rows * columns];

                // 画像と正解ラベルのセット
                await ReadFullyAsync(fileStream, imageBuf, rows * columns);
                for (int j = 0; j < rows * columns; j++)
                {
                    // Scales each byte into [0,1], e.g. 255 becomes 1.0 and 51 becomes 0.2.
                    imageDouble[j] = imageBuf[j] / 255f;
                }

                // Places image i at offset i*rows*columns, e.g. the third 28x28 image starts at
                // 1568.
                Array.Copy(imageDouble, 0, raw, i * rows * columns, rows * columns);
            }

            return result;
        }


        /// <summary>
        /// ReadAsync may return fewer bytes than asked, so this keeps reading until count bytes
        /// have arrived. At end of stream it stops early and leaves the rest of the buffer as it
        /// was, which is zeros for a new buffer.
        /// </summary>
        private static async Task ReadFullyAsync(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(buffer, read, count - read);
                if (n == 0) break;
                read += n;
            }
        }

        public void LoadParameter(IAnalyzer analyzer, BinaryReader file)
        {
        }

        public void SaveParameter(BinaryWriter file)
        {
        }
    }
}
