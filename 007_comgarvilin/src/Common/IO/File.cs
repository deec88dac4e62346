/*
 * Wraps a file path with async-shaped helpers for streams, copying, renaming, deleting and
 * metadata; every method does its work synchronously and returns a completed task. Cache sets both
 * FileID and CachedPathName to the path. While FileID is set, Copy to a folder, Rename, Delete and
 * UpdateTime throw NotSupportedException, SetReadOnly does nothing, and GetFolder throws
 * NotImplementedException. Streams and Size use CachedPathName when it is set. Readers and writers
 * are built on the virtual stream methods, so a subclass that overrides those changes what text
 * readers and writers see.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Tool;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace com.garvilin.Common.IO
{
    public class File
    {
        public string PathName { get; set; } = null;
        public string Name { get { return PathName; } }
        public string FileID { get; set; } = null;
        public string CachedPathName { get; set; } = null;
        private Binary Content { get; set; } = null;

        public File(string path)
        {
            PathName = path;
        }
        /// <summary>
        /// Leaves PathName null, so the methods guarded by a PathName check throw, except
        /// SetReadOnly, which just returns.
        /// </summary>
        public File(Binary content)
        {
            Content = content;
        }

        public bool IsExist()
        {
            return System.IO.File.Exists(PathName);
        }

        /// <summary>
        /// Creates the file, or truncates an existing one to zero length, and closes the returned
        /// handle at once so the path is not left open.
        /// </summary>
        public static File Create(string filepath)
        {
            System.IO.File.Create(filepath).Close();
            return new File(filepath);
        }

        public void Copy(string filepath)
        {
            System.IO.File.Copy(PathName, filepath, true);
        }

        /// <summary>
        /// Afterwards stream opening and Size go through CachedPathName. Because FileID is now
        /// non-null, Copy(Folder), Rename, Delete, UpdateTime and SetReadOnly stop working until
        /// DeleteCache clears both values.
        /// </summary>
        public async Task  Cache()
        {
            FileID = PathName;
            CachedPathName = PathName;
            await Task.FromResult<object>(null);
        }
        public async void DeleteCache()
        {
            FileID = null;
            CachedPathName = null;
            await Task.FromResult<object>(null);
        }
        public async Task<Folder> GetFolder()
        {
            if (FileID != null || PathName==null)
            {
                throw new NotImplementedException();
            }
            return await Task.FromResult(new Folder(Path.GetDirectoryName(PathName)));
        }
        /// <summary>
        /// Opens with FileShare.Read, so other readers may open the file at the same time but
        /// writers are refused; a missing file makes File.Open throw FileNotFoundException.
        /// </summary>
        public virtual async Task<Stream> GetInputStream()
        {
            if (PathName != null)
            {
                return await Task.FromResult<Stream>(System.IO.File.Open(CachedPathName==null ? PathName : CachedPathName, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Goes through the virtual GetInputStream, so on a subclass that overrides it the reader
        /// decodes UTF-8 from whatever that stream yields.
        /// </summary>
        public async Task<StreamReader> GetInputReader()
        {
            return new StreamReader(await GetInputStream(), Encoding.GetEncoding("UTF-8"));
        }
        public virtual async Task<Stream> GetOutputStream(bool append = false)
        {
            if (PathName != null)
            {
                // Append opens at the end of an existing file or creates it, while Create
                // truncates, so a plain call discards old contents; the stream is opened without
                // sharing.
                FileMode openFlag;
                if (append)
                {
                    openFlag = FileMode.Append;
                }
                else
                {
                    openFlag = FileMode.Create;
                }
                return await Task.FromResult<Stream>(System.IO.File.Open(CachedPathName == null ? PathName : CachedPathName, openFlag, FileAccess.Write));
            }
            throw new NotSupportedException();

        }
        public virtual async Task<StreamWriter> GetOutputWriter(bool append = false)
        {
            return new StreamWriter(await GetOutputStream(append), Encoding.GetEncoding("UTF-8"));
        }
        /// <summary>
        /// An empty fileName keeps the source file's name; an existing file of that name in dest is
        /// overwritten.
        /// </summary>
        public async Task Copy(Folder dest, string fileName="")
        {
            if (PathName != null && FileID == null)
            {
                string name = Path.GetFileName(PathName);
                System.IO.File.Copy(PathName, Path.Combine(dest.PathName, fileName == "" ? name : fileName), true);
                await Task.FromResult<object>(null);
                return;
            }
            throw new NotSupportedException();
        }

        public async Task Rename(string dest)
        {
            if (PathName != null && FileID == null)
            {
                // dest is a bare name resolved in the file's current directory, so "a/b.txt"
                // renamed with "c.txt" becomes "a/c.txt". File.Move throws IOException if that
                // name is taken. PathName is not updated, so this object still points at the old
                // path afterwards.
                System.IO.File.Move(PathName, Path.Combine(Path.GetDirectoryName(PathName), dest));
                await Task.FromResult<object>(null);
                return;
            }
            throw new NotSupportedException();
        }

        public async Task Delete()
        {
            if (PathName != null && FileID == null)
            {
                System.IO.File.Delete(PathName);
                await Task.FromResult<object>(null);
                return;
            }
            throw new NotSupportedException();
        }

        public async Task<long> Size()
        {
            if (PathName != null)
            {
                // FileInfo.Length throws FileNotFoundException if the file is absent.
                return await Task.FromResult(new FileInfo(CachedPathName==null ? PathName : CachedPathName).Length);
            }
            throw new NotSupportedException();
        }
        public async Task<DateTime> UpdateTime()
        {
            if (PathName != null && FileID==null)
            {
                // Reports the last write time in UTC.
                return await Task.FromResult(new FileInfo(PathName).LastWriteTimeUtc);
            }
            throw new NotSupportedException();
        }
        public async Task SetReadOnly(bool readOnly)
        {
            // Failures from FileInfo, such as a missing file, are logged at Error level and
            // swallowed, so callers never see an exception.
            try
            {
                if (PathName != null && FileID == null)
                {
                    FileInfo finfo = new FileInfo(PathName);
                    finfo.IsReadOnly = readOnly;
                    await Task.FromResult<object>(null);
                    return;
                }
            }
            catch(Exception e)
            {
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.Error);
            }
        }
    }
}
