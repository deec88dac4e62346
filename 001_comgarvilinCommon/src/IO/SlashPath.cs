/*
 * Handles paths that always use '/' as the separator, regardless of the platform's own separator
 * character.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace com.garvilin.Common.IO
{
	public class SlashPath
	{
		/// <summary>
		/// スラッシュ区切りパスを取得する
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string GetDirectoryName(string path)
		{
			// The directory part keeps its trailing slash, so "a/b/c.txt" gives "a/b/", and a path
			// without a slash gives "".
			int index = path.LastIndexOf('/');
			if (index != -1)
			{
				return path.Substring(0, index + 1);
			}
			return "";
		}

		/// <summary>
		/// スラッシュ区切りパスを結合する
		/// </summary>
		/// <param name="paths"></param>
		/// <returns></returns>
		public static string Combine(params string[] paths)
		{
			// Empty parts are dropped and runs of slashes collapse to one, so ("a/", "", "/b")
			// joins to "a///b" and becomes "a/b".
			return Regex.Replace(string.Join("/", paths.Where(x => !x.Equals(""))), "/+", "/");
		}
	}
}
