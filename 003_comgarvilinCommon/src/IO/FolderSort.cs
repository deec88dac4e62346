/*
 * Orders separator-delimited paths. MakeTree folds them into a tree keyed by path component.
 * Traverse walks each level, puts its files and sorted subfolders in order and writes the leaves'
 * list indexes to indexMap. MakeFolderIndex then numbers each sorted entry within its directory in
 * folderIndex. Names are ordered by their digit runs, compared number by number, then by name.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace com.garvilin.Common.IO {
	public class FolderSort {

		/// <summary>
		/// Starting Number for each folder; it stays at this value when no direct file has a
		/// smaller leading number.
		/// </summary>
		private static int Max = 1000000;

		private static Regex _re = new Regex("[0-9]+");

		public FolderSort(char separator, bool folderfirst, bool keeporder) {

			_separator = separator;
			_folderfirst = folderfirst;
			_keeporder = keeporder;
		}

		public void Sort(
			List<string> list,
			List<int> indexMap,
			List<int> folderIndex) {

			// Both output lists are appended to, not cleared.
			var tree = MakeTree(list);
			int number = Max;
			Traverse(indexMap, tree, ref number);
			MakeFolderIndex(folderIndex, list, indexMap);
		}

		private SortItem MakeTree(List<string> list) {

			var root = new SortItem();
			SortItem cursor = null;
			var index = 0;
			foreach (var e in list) {

				cursor = root;
				var elem = e.Split(_separator);
				for (int j = 0; j < elem.Length; j++) {

					var s = elem[j];

					// A node is made once, by the first path that reaches it, and that fixes its
					// Index and Folder flag. A repeated path adds nothing, so its later index
					// never reaches indexMap.
					if (!cursor.Children.ContainsKey(s)) {

						cursor.Children.Add(s, new SortItem {
							Name = s,
							Index = index,
							Folder = j != elem.Length - 1,
							Numbers = ExtractNumber(s) });
					}
					cursor = cursor.Children[s];
				}
				index++;
			}
			return root;
		}

		/// <summary>
		/// Lists this node's folders before or after its files, as _folderfirst says.
		/// </summary>
		private void Traverse(List<int> indexMap, SortItem current, ref int number) {

			var folderlist = current.Children.Where(x => x.Value.Folder).Select(x => x.Value).ToList();
			var filelist = current.Children.Where(x => !x.Value.Folder).Select(x => x.Value).ToList();

			var foldernum = new List<NumItem>();
			SortFile(filelist);
			// With _folderfirst, the sorted folders are inserted here, ahead of the files that
			// TraverseFile appends.
			int insertAt = indexMap.Count;
			if (_folderfirst) {

				TraverseFolder(folderlist, foldernum);
				TraverseFile(ref number, indexMap, filelist);
			} else {

				TraverseFile(ref number, indexMap, filelist);
				TraverseFolder(folderlist, foldernum);
			}
			SortFolder(foldernum);

			foreach (var f in foldernum) {
				indexMap.InsertRange(_folderfirst ? insertAt : indexMap.Count, f.Items);
				insertAt += f.Items.Count;
			}
		}

		private void TraverseFile(
			ref int number,
			List<int> result, IEnumerable<SortItem> filelist) {
			foreach (var f in filelist) {

				// number ends as the smallest leading number among these files, or -1 once any
				// file lacks digits: files [5] and [3] give 3, and adding "readme" gives -1.
				if (f.Numbers.Count() == 0) {
					number = -1;
				} else {
					if (number != -1 && number > f.Numbers[0]) {
						number = f.Numbers[0];
					}
				}
				result.Add(f.Index);
			}
		}

		private void TraverseFolder(IEnumerable<SortItem> folderlist, List<NumItem> folders) {

			foreach (var f in folderlist) {

				// Each folder starts at Max and gathers its subtree into its own list, so only its
				// direct files set its Number.
				int number = Max;
				var items = new List<int>();
				Traverse(items, f, ref number);
				folders.Add(new NumItem {
					Number = number,
					Items = items,
					Name = f.Name,
					Numbers = f.Numbers });
			}
		}

		private void SortFolder(List<NumItem> foldernum) {

			if (foldernum.Count() == 0) {
				return;
			}

			int count = 0;
			foreach (var f in foldernum) {
				if (f.Numbers.Count() > count) {
					count = f.Numbers.Count();
				}
			}

			if (count > 0) {

				// Runs are compared in turn, with a missing run counted as 0, so "v2" precedes
				// "v10" and "a" precedes "b1"; equal runs fall back to the name.
				foldernum.Sort((x, y) => {

					for (int i = 0; i < count; i++) {

						int xnum = 0;
						int ynum = 0;
						if (x.Numbers.Count() > i) {
							xnum = x.Numbers[i];
						}
						if (y.Numbers.Count() > i) {
							ynum = y.Numbers[i];
						}

						if (xnum < ynum) {
							return -1;
						} else if (xnum > ynum) {
							return 1;
						}
					}
					return x.Name.CompareTo(y.Name);
				});
			} else {

				if (foldernum.Count() == 0) {
					return;
				}

				// When no folder name has digits, any folder holding an undigited file forces name
				// order. Otherwise folders go by Number, and folders left at Max sort last.
				foreach (var f in foldernum) {
					if (f.Number == -1) {
						foldernum.Sort((x, y) => {
							return x.Name.CompareTo(y.Name);
						});
						return;
					}
				}

				foldernum.Sort((x, y) => {
					if (x.Number < y.Number)
						return -1;
					if (x.Number > y.Number)
						return 1;
					else return 0;
				});
			}
		}

		private void SortFile(List<SortItem> files) {

			if (files.Count() == 0) {
				return;
			}

			int count = 0;
			foreach (var f in files) {
				if (f.Numbers.Count() > count) {
					count = f.Numbers.Count();
				}
			}

			// _keeporder matters only when no file at this level has digits, and then it keeps
			// input order by Index.
			if (count == 0) {

				if (_keeporder) {

					files.Sort((x, y) => {
						if (x.Index < y.Index)
							return -1;
						if (x.Index > y.Index)
							return 1;
						else return 0;
					});
				} else {

					files.Sort((x, y) => {
						return x.Name.CompareTo(y.Name);
					});
				}
			} else {

				files.Sort((x, y) => {

					for (int i = 0; i < count; i++) {

						int xnum = 0;
						int ynum = 0;
						if (x.Numbers.Count() > i) {
							xnum = x.Numbers[i];
						}
						if (y.Numbers.Count() > i) {
							ynum = y.Numbers[i];
						}

						if (xnum < ynum) {
							return -1;
						} else if (xnum > ynum) {
							return 1;
						}
					}

					return x.Name.CompareTo(y.Name);
				});
			}
		}

		private List<int> ExtractNumber(string name) {

			var number = new List<int>();
			var matches = _re.Matches(name);
			// "ch12_p3" gives 12 then 3.
			foreach (var f in matches) {
				// A digit run longer than an int can hold counts as the largest int.
				number.Add(int.TryParse(f.ToString(), out int n) ? n : int.MaxValue);
			}
			return number;
		}

		private void MakeFolderIndex(
			List<int> folderIndex,
			List<string> list, List<int> indexMap) {

			var index = 0;
			var prefix = "";
			// An entry's directory is the text before its last '/'. The count restarts at 0 when
			// the directory changes, so a/1, a/2, b/1 give 0, 1, 0.
			for (int i = 0; i < indexMap.Count(); i++) {

				string entry = list[indexMap[i]];
				string newprefix = "";
				if (entry.Contains("/")) {
					newprefix = entry.Substring(0, entry.LastIndexOf('/'));
				}

				if (!prefix.Equals(newprefix)) {

					index = 0;
					prefix = newprefix;
				}
				folderIndex.Add(index);
				index++;
			}
		}

		private char _separator;
		private bool _folderfirst;
		private bool _keeporder;

		/// <summary>
		/// One path component: Index is the list position of the first path that made it, and
		/// Numbers holds its digit runs.
		/// </summary>
		private class SortItem {

			public bool Folder { get; set; }

			public string Name { get; set; }

			public int Index { get; set; }

			public List<int> Numbers { get; set; }

			public Dictionary<string, SortItem> Children { get; set; }

			public SortItem() {
				Folder = false;
				Name = "";
				Index = 0;
				Numbers = new List<int>();
				Children = new Dictionary<string, SortItem>();
			}

		}

		/// <summary>
		/// A traversed folder: Number comes from its direct files, Numbers from its own name, and
		/// Items holds its subtree's indexes in sorted order.
		/// </summary>
		private class NumItem {

			public int Number { get; set; }

			public List<int> Numbers { get; set; }

			public List<int> Items { get; set; }

			public string Name { get; set; }
		}

	}

}
