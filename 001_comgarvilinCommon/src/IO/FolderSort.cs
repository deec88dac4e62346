/*
 * Orders a list of separator-delimited paths folder by folder, using a natural sort on digit runs,
 * and produces a permutation of list indices instead of reordering the strings. Sort builds a tree
 * of path components with MakeTree and walks it with Traverse. Traverse sorts a folder's files
 * with SortFile, sorts its subfolders with SortFolder, and places the subfolder results before or
 * after the files. MakeFolderIndex then numbers each sorted entry within its directory. The
 * constructor flags choose the separator, whether folders come first, and whether file names
 * without digits keep their input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace com.garvilin.Common.IO
{
	public class FolderSort
	{
		private char _separator;
		private bool _folderfirst;
		private bool _keeporder;
		/// <summary>
		/// Start value for the smallest leading number among a folder's direct files; a folder with
		/// no direct files keeps it.
		/// </summary>
		private static int Max = 1000000;
		private static Regex _re = new Regex("[0-9]+");

		/// <summary>
		/// Tree node. Index is the list position of the path that first created the node. Folder is
		/// also set by that path: it is true unless the node was that path's last component.
		/// </summary>
		private class SortItem
		{
			public bool Folder { get; set; }
			public string Name { get; set; }
			public int Index { get; set; }
			public List<int> Numbers { get; set; }
			public Dictionary<string, SortItem> Children { get; set; }

			public SortItem()
			{
				Folder = false;
				Name = "";
				Index = 0;
				Numbers = new List<int>();
				Children = new Dictionary<string, SortItem>();
			}
		}

		/// <summary>
		/// Result of traversing one subfolder: its ordered indices, its own name numbers, and the
		/// smallest leading number of its direct files.
		/// </summary>
		private class NumItem
		{
			public int Number { get; set; }
			public List<int> Numbers { get; set; }
			public List<int> Items { get; set; }
			public string Name { get; set; }
		}

		public FolderSort(char separator, bool folderfirst, bool keeporder)
		{
			_separator = separator;
			_folderfirst = folderfirst;
			_keeporder = keeporder;
		}

		/// <summary>
		/// Results are appended to indexMap and folderIndex. indexMap receives list indices in
		/// sorted order, and folderIndex receives each entry's position within its directory.
		/// </summary>
		public void Sort(List<string> list, List<int> indexMap, List<int> folderIndex)
		{
			SortItem tree = MakeTree(list);
			int number = Max;
			Traverse(indexMap, tree, ref number);
			MakeFolderIndex(folderIndex, list, indexMap);
		}

		/// <summary>
		/// ツリー構造を生成する
		/// </summary>
		private SortItem MakeTree(List<string> list)
		{
			SortItem result = new SortItem();
			SortItem current = null;
			int i = 0;
			foreach (string fpath in list)
			{
				current = result;
				string[] parts = fpath.Split(new char[] { _separator });
				for (int j = 0; j < parts.Length; j++)
				{
					string part = parts[j];
					// A repeated path reuses the existing node, so only the first index of a
					// duplicate reaches indexMap.
					if (!current.Children.ContainsKey(part))
					{
						current.Children.Add(part, new SortItem()
						{
							Name = part,
							Index = i,
							Folder = j != parts.Length - 1,
							Numbers = ExtractNumber(part)
						});
					}
					current = current.Children[part];
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// 各フォルダを走査しファイルリストを得る
		/// </summary>
		private void Traverse(List<int> indexMap, SortItem current, ref int number)
		{
			List<SortItem> folderlist = current.Children.Where(x => x.Value.Folder).Select(x => x.Value).ToList();
			List<SortItem> filelist = current.Children.Where(x => !x.Value.Folder).Select(x => x.Value).ToList();
			List<NumItem> foldernum = new List<NumItem>();
			// フォルダ内のファイルをナチュラルソートする
			SortFile(filelist);
			// insertAt marks where this folder's entries begin, so subfolder blocks can be
			// inserted ahead of the files appended afterwards.
			int insertAt = indexMap.Count;

			// フォルダを先にするかどうか
			if (_folderfirst)
			{
				// サブフォルダのリストを作成する
				TraverseFolder(folderlist, foldernum);
				// ファイルのリストを作成する
				TraverseFile(ref number, indexMap, filelist);
			}
			else
			{
				// ファイルのリストを作成する
				TraverseFile(ref number, indexMap, filelist);
				// サブフォルダのリストを作成する
				TraverseFolder(folderlist, foldernum);
			}
			// リストをナチュラルソートする
			SortFolder(foldernum);
			// インデックスリストへ格納する
			foreach (NumItem item in foldernum)
			{
				// Blocks are placed in sorted order. With files [5,6] and subfolder blocks [1,2]
				// and [3], folders first gives [1,2,3,5,6]; otherwise the result is [5,6,1,2,3].
				indexMap.InsertRange(_folderfirst ? insertAt : indexMap.Count, item.Items);
				insertAt += item.Items.Count;
			}
		}

		/// <summary>
		/// ファイルへの走査
		/// </summary>
		private void TraverseFile(ref int number, List<int> result, IEnumerable<SortItem> filelist)
		{
			foreach (SortItem file in filelist)
			{
				// Once any file has no digits, number stays -1. Otherwise it becomes the smallest
				// first number, so files p3 and p9 give 3.
				if (file.Numbers.Count() == 0)
				{
					// 数値を含まないファイルがあればフォルダの番号を無効にする
					number = -1;
				}
				else if (number != -1 && number > file.Numbers[0])
				{
					number = file.Numbers[0];
				}
				result.Add(file.Index);
			}
		}

		/// <summary>
		/// フォルダへの走査
		/// </summary>
		private void TraverseFolder(IEnumerable<SortItem> folderlist, List<NumItem> folders)
		{
			foreach (SortItem folder in folderlist)
			{
				// Each subfolder starts from Max and fills its own list, so its Number reflects
				// only the files directly inside it.
				int number = Max;
				List<int> indexes = new List<int>();
				Traverse(indexes, folder, ref number);
				folders.Add(new NumItem()
				{
					Number = number,
					Items = indexes,
					Name = folder.Name,
					Numbers = folder.Numbers
				});
			}
		}

		/// <summary>
		/// フォルダサブフォルダのナチュラルソート
		/// </summary>
		private void SortFolder(List<NumItem> foldernum)
		{
			if (foldernum.Count() == 0)
			{
				return;
			}
			int max = 0;
			foreach (var file in foldernum)
			{
				if (file.Numbers.Count() > max)
				{
					max = file.Numbers.Count();
				}
			}
			// When any folder name has digits, names are compared run by run, a missing run counts
			// as 0, and ties fall back to CompareTo on the names.
			if (max > 0)
			{
				foldernum.Sort((x, y) =>
				{
					for (int i = 0; i < max; i++)
					{
						int xn = 0;
						int yn = 0;
						if (x.Numbers.Count() > i)
						{
							xn = x.Numbers[i];
						}
						if (y.Numbers.Count() > i)
						{
							yn = y.Numbers[i];
						}
						if (xn < yn)
						{
							return -1;
						}
						else if (xn > yn)
						{
							return 1;
						}
					}
					return x.Name.CompareTo(y.Name);
				});
				return;
			}

			if (foldernum.Count() == 0)
			{
				return;
			}

			// No folder name has digits here. If any folder has Number -1, the sort is by name;
			// otherwise it is by Number, so a folder holding x1 precedes one holding p3.
			foreach (var item in foldernum)
			{
				if (item.Number == -1)
				{
					// 番号を持たないフォルダが１つでもあれば文字列ソート
					foldernum.Sort((x, y) =>
					{
						return x.Name.CompareTo(y.Name);
					});
					return;
				}
			}

			foldernum.Sort((x, y) =>
			{
				return x.Number >= y.Number ? (x.Number <= y.Number ? 0 : 1) : -1;
			});
		}

		/// <summary>
		/// フォルダ内ファイルのナチュラルソート
		/// </summary>
		private void SortFile(List<SortItem> files)
		{
			if (files.Count() == 0)
			{
				return;
			}
			int max = 0;
			foreach (var file in files)
			{
				if (file.Numbers.Count() > max)
				{
					max = file.Numbers.Count();
				}
			}
			// No file name has digits, so the order is either the input order (by Index) or by
			// name.
			if (max == 0)
			{
				// ファイル名に数値が１つも含まれていないなら元の順序または名前順にする
				if (_keeporder)
				{
					files.Sort((x, y) =>
					{
						return x.Index >= y.Index ? (x.Index <= y.Index ? 0 : 1) : -1;
					});
				}
				else
				{
					files.Sort((x, y) =>
					{
						return x.Name.CompareTo(y.Name);
					});
				}
				return;
			}
			// Digit runs are compared in turn, so p2 sorts before p10 because 2 < 10, and a
			// digit-free name counts as 0 and precedes p1.
			files.Sort((x, y) =>
			{
				for (int i = 0; i < max; i++)
				{
					int xn = 0;
					int yn = 0;
					if (x.Numbers.Count() > i)
					{
						xn = x.Numbers[i];
					}
					if (y.Numbers.Count() > i)
					{
						yn = y.Numbers[i];
					}
					if (xn < yn)
					{
						return -1;
					}
					else if (xn > yn)
					{
						return 1;
					}
				}
				return x.Name.CompareTo(y.Name);
			});
		}

		/// <summary>
		/// ファイル名から数値を抽出する
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private List<int> ExtractNumber(string name)
		{
			List<int> result = new List<int>();
			foreach (var match in _re.Matches(name))
			{
				// Each digit run becomes one number, e.g. "v2_p010" gives [2, 10]. A run beyond
				// int range counts as the largest int.
				result.Add(int.TryParse(match.ToString(), out int n) ? n : int.MaxValue);
			}
			return result;
		}

		/// <summary>
		/// フォルダの番号を作る
		/// </summary>
		private void MakeFolderIndex(List<int> folderIndex, List<string> list, List<int> indexMap)
		{
			int count = 0;
			string previous = "";
			for (int i = 0; i < indexMap.Count(); i++)
			{
				string path = list[indexMap[i]];
				string current = "";
				// Groups entries by the text before the last '/'; a path without '/' falls into
				// the empty group. Entries a/1, a/2, b/1 get 0, 1, 0.
				if (path.Contains("/"))
				{
					current = path.Substring(0, path.LastIndexOf('/'));
				}
				if (!previous.Equals(current))
				{
					count = 0;
					previous = current;
				}
				folderIndex.Add(count);
				count++;
			}
		}
	}
}
