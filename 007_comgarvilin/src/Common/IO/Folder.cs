/*
 * Wraps a directory path with helpers that test existence, get or create files and subfolders,
 * list files recursively, and copy or delete whole trees. Like File, the async methods run
 * synchronously and return completed tasks. GetFile and GetFiles hand back File objects built from
 * full paths under this folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.Tool;

namespace com.garvilin.Common.IO
{
    public class Folder
    {
        public string PathName { get; set; }
        public Folder(string filepath)
        {
            PathName = filepath;
        }
        public static Folder Create(string filepath)
        {
            Directory.CreateDirectory(filepath);
            return new Folder(filepath);
        }

        public static async Task<Folder> PickFolder(string button)
        {

            return await Task.FromResult((Folder)null);
        }
        public async Task<bool> IsExist()
        {
            return await  Task.FromResult(Directory.Exists(PathName));
        }
        public async Task<bool> IsExist(string fileName)
        {
            return await Task.FromResult(System.IO.File.Exists(Path.Combine(PathName, fileName)));
        }

        /// <summary>
        /// Returns null when the file is missing and create is false. With create true, an empty
        /// file is made and its handle disposed before the File wrapper is returned.
        /// </summary>
        public async Task<File> GetFile(string fileName,bool create=false)
        {
            var fullPath = Path.Combine(PathName, fileName);
            if (!await IsExist(fileName))
            {
                //create or not create
                if (create)
                {
                    using (var file = System.IO.File.Create(fullPath))
                    {
                    }
                }
                else
                {
                    return null;
                }
            }
            return await Task.FromResult(new File(fullPath));
        }

        public async Task<Folder> GetFolder(string folderName,bool create=false)
        {
            var fullPath= Path.Combine(PathName, folderName);
            // CreateDirectory also makes missing parents and leaves an existing directory
            // untouched, so this both opens and creates subfolders.
            Directory.CreateDirectory(fullPath);
            return await Task.FromResult(new Folder(fullPath));
        }

        //search subfolders too
        public async Task<File[]> GetFiles(string filter="")
        {
            try
            {
                List<File> ret = new List<File>();
                // An empty filter becomes "*", matching every file name.
                ret.AddRange(Directory.GetFiles(PathName, filter == "" ? "*" : filter, SearchOption.AllDirectories).Select(x => new File(x)));
                return await Task.FromResult(ret.ToArray());
            }
            catch(DirectoryNotFoundException)
            {
                // A missing folder yields an empty array instead of an exception.
                return new File[] { };
            }
        }
        /// <summary>
        /// Copy directory i/o subdir
        /// From: https://docs.microsoft.com/ja-jp/dotnet/standard/io/how-to-copy-directories
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="destinationDir"></param>
        public static void CopyDirectory(Folder sourceDir, Folder destinationDir)
        {
            var dir = new DirectoryInfo(sourceDir.PathName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException();
            }

            // Subdirectories are listed before the destination is created, so a destination placed
            // inside the source is not itself copied into.
            var subDirs = dir.GetDirectories();
            Directory.CreateDirectory(destinationDir.PathName);

            foreach (var file in dir.GetFiles())
            {
                string targetFilePath = System.IO.Path.Combine(destinationDir.PathName, file.Name);
                // CopyTo without overwrite throws IOException if a target file already exists,
                // which leaves the copy partly done.
                file.CopyTo(targetFilePath);
            }

            foreach (var subDir in subDirs)
            {
                string newDestinationDir = System.IO.Path.Combine(destinationDir.PathName, subDir.Name);
                CopyDirectory(new Folder(subDir.FullName), new Folder(newDestinationDir));
            }

        }

        public static void DeleteDirectory(Folder dir)
        {
            // Deletes the directory with all its contents; a missing directory throws
            // DirectoryNotFoundException.
            Directory.Delete(dir.PathName, true);
        }

    }
}
