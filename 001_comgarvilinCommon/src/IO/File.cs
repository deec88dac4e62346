/*
 * Wraps a file path with synchronous and Task-returning helpers for existence, streams, copying,
 * renaming, deleting, size, write time and read-only state, built on System.IO.File and FileInfo.
 * The Task versions do their work synchronously and return an already finished task, so awaiting
 * them does not move the I/O off the calling thread. Readers and writers use UTF-8. The
 * synchronous stream getters are virtual, and FileHash reads through GetInputStreamNoAsync, so a
 * subclass that overrides it changes what is hashed.
 */
namespace com.garvilin.Common.IO
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Text;

    public class File
    {
        private Binary _binary;

        public string PathName { get; set; }

        // ファイル名
        public string Name { get { return PathName; } }

        public File(string filepath)
        {
            this.PathName = filepath;
        }

        /// <summary>
        /// A File built from Binary has no PathName, and GetInputStream refuses it with
        /// NotSupportedException.
        /// </summary>
        public File(Binary binary)
        {
            this._binary = binary;
        }

        private void Init(bool write = false)
        {
        }

        // ファイルの存在確認
        public bool IsExist()
        {
            return System.IO.File.Exists(PathName);
        }

        // フォルダ取得
        public async Task<Folder> GetFolder()
        {
            return await Task.FromResult( new Folder(Path.GetDirectoryName(PathName)) );
        }

        // ファイル入力ストリームを取得する
        public virtual Stream GetInputStreamNoAsync()
        {
            // FileShare.Read lets other readers open the file at the same time, while writers are
            // refused until this stream is closed.
            return System.IO.File.Open(PathName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        // ファイル入力ストリーム
        public virtual async Task<Stream> GetInputStream()
        {
            if (_binary != null)
            {
                throw new System.NotSupportedException();
            }
            return await Task.FromResult<Stream>(System.IO.File.Open(PathName, FileMode.Open, FileAccess.Read, FileShare.Read)) ;
        }

        // ファイル入力ストリームのReader
        public async Task<StreamReader> GetInputReader()
        {
            return new StreamReader(await this.GetInputStream(), Encoding.GetEncoding("UTF-8"));
        }

        // ファイル出力ストリーム
        public virtual Stream GetOutputStreamNoAsync()
        {
            // Deleting first lets CreateNew succeed, since CreateNew throws when the file exists;
            // deleting a missing file is not an error.
            DeleteNoAsync();
            return System.IO.File.Open(PathName, FileMode.CreateNew, FileAccess.Write);
        }

        // ファイル出力ストリーム
        public virtual async Task<Stream> GetOutputStream(bool append = false, bool create = false)
        {
            // create wins over append: Create makes or empties the file, Append adds to the end
            // and creates the file if missing, and the default Truncate empties an existing file
            // and throws if it is missing.
            FileMode mode;
            if (create)
            {
                mode = FileMode.Create;
            }
            else if (append)
            {
                mode = FileMode.Append;
            }
            else
            {
                mode = FileMode.Truncate;
            }
            return await Task.FromResult<Stream>(System.IO.File.Open(PathName, mode, FileAccess.Write)); 
        }

        // ファイル出力ストリームのWriter
        public virtual async Task<StreamWriter> GetOutputWriterAsync(bool append = false)
        {
            // Only append is forwarded, so without it the file must already exist; GetOutputWriter
            // below creates a missing file instead.
            return new StreamWriter(await GetOutputStream(append), Encoding.GetEncoding("UTF-8"));
        }

        // ファイル出力ストリームのWriter
        public virtual StreamWriter GetOutputWriter(bool append = false)
        {
            return new StreamWriter(PathName, append, Encoding.GetEncoding("UTF-8"));
        }


        public static File Create(string filepath)
        {
            // Empties any existing file; the stream is closed at once so no handle stays open.
            System.IO.File.Create(filepath).Close();
            return new File(filepath);
        }

        // ファイル複製
        public void Copy(string filepath)
        {
            System.IO.File.Copy(PathName, filepath, true);
        }
        public async Task Copy(Folder dest)
        {
            string name = Path.GetFileName(PathName);
            // Keeps the file name inside dest and overwrites a file already there.
            System.IO.File.Copy(PathName, Path.Combine(dest.PathName, name), true);
            await Task.FromResult(null as object);
        }

        // ファイル名の変更
        public void RenameNoAsync(string filepath)
        {
            System.IO.File.Move(PathName, filepath);
        }
        public async Task Rename(string dest)
        {
            // dest is just the new name: the file stays in its directory, and Move throws if that
            // name is taken.
            System.IO.File.Move(PathName, Path.Combine(Path.GetDirectoryName(PathName), dest));
            await Task.FromResult(null as object);
        }

        // ファイル削除
        public void DeleteNoAsync()
        {
            System.IO.File.Delete(PathName);
        }
        public async Task Delete()
        {
            System.IO.File.Delete(PathName);
            await Task.FromResult(null as object);
        }


        // ファイルサイズの取得
        public long SizeNoAsync()
        {
            return new FileInfo(PathName).Length;
        }
        public async Task<long> Size()
        {
            return await Task.FromResult(new FileInfo(PathName).Length);
        }

        // ファイルアップデートの取得
        public DateTime UpdateTimeNoAsync()
        {
            return new FileInfo(PathName).LastWriteTimeUtc;
        }
        public async Task<DateTime> UpdateTime()
        {
            return await Task.FromResult(new FileInfo(PathName).LastWriteTimeUtc);
        }

        // 読み取り専用ファイルに
        public async Task SetReadOnly(bool readOnly)
        {
            var x = new FileInfo(PathName);
            x.IsReadOnly = readOnly;
            await Task.FromResult(null as object);
        }
    }
}
