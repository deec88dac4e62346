/*
 * Wraps a directory path with helpers to test for, create and open files and subfolders, and to
 * list files. Both listing methods search every subdirectory and turn each path into a File; a
 * missing directory gives an empty array rather than an exception. The Task-returning methods
 * complete synchronously, as in File.
 */
namespace com.garvilin.Common.IO
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class Folder
    {
        public string PathName { get; set; }

        public Folder(string filepath)
        {
            this.PathName = filepath;
        }

        private void Init(bool write = false)
        {
        }

        // ファイルの存在確認
        public async Task<bool> IsExist(string fileName)
        {
            // fileName is joined to the folder path and may reach into subfolders; a directory of
            // that name counts as missing.
            return await Task.FromResult(System.IO.File.Exists(Path.Combine(PathName, fileName)));
        }

        public bool IsExistNoAsync()
        {
            return Directory.Exists(PathName);
        }

        public static Folder Create(string filepath)
        {
            Directory.CreateDirectory(filepath);
            return new Folder(filepath);
        }

        // 配下のファイルをリストで取得する
        public File[] ListFiles(string filter = "*")
        {
            List<File> list = new List<File>();
            try
            {
                // filter takes Directory.GetFiles wildcards, e.g. "*.txt", matched in this folder
                // and in every folder below it.
                list.AddRange(Directory.GetFiles(PathName, filter, SearchOption.AllDirectories).Select(x => new File(x)));
            }
            catch(DirectoryNotFoundException)
            {
                // 対象フォルダが存在しない場合は通さない
            }
            return list.ToArray();
        }

        // ファイル
        public async Task<File> GetFile(string fileName, bool create = false)
        {
            var path = Path.Combine(PathName, fileName);
            if (!(await this.IsExist(fileName)))
            {
                // A missing file gives null unless create is set; then an empty file is made and
                // its handle closed before the File is returned.
                if (!create) return null;
                using (var fp = System.IO.File.Create(path))
                {
                }
            }
            return await Task.FromResult(new File(path));
        }

        // サブフォルダー
        public async Task<Folder> GetFolder(string folderName, bool create = false)
        {
            string cp = Path.Combine(PathName, folderName);
            // The subfolder is made whatever create says; CreateDirectory does nothing if it
            // already exists.
            Directory.CreateDirectory(cp);
            return await Task.FromResult(new Folder(cp));
        }

        // すべてのファイル
        public async Task<File[]> GetFiles(string filter = "")
        {
            // The default filter "" is treated as "*", matching ListFiles.
            try
            {
                List<File> list = new List<File>();
                list.AddRange(Directory.GetFiles(PathName, filter == "" ? "*" : filter, SearchOption.AllDirectories).Select(x => new File(x)));
                return await Task.FromResult(list.ToArray());
            }
            catch(DirectoryNotFoundException)
            {
                return new File[0];
            }
        }
    }
}
