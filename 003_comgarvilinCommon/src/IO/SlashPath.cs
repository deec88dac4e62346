/*
 * Helpers for paths separated by '/'.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace com.garvilin.Common.IO {

	public class SlashPath {

		public static string GetDirectoryName(string path) {

			int last = path.LastIndexOf('/');
			if (last != -1) {
				// Keeps the trailing slash: "a/b/c.txt" gives "a/b/".
				return path.Substring(0, last+1);
			}
			return "";
		}

		public static string Combine(params string[] paths) {

			// Empty parts are dropped and runs of slashes collapse: "a/", "/b", "" and "c" give
			// "a/b/c".
			return Regex.Replace(string.Join("/", paths.Where(x => !x.Equals(""))), "/+", "/");
		}
	}
}
