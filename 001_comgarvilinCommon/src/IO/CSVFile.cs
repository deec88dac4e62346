/*
 * Reads and writes comma-separated text held as a buffer of rows of strings. Read parses a
 * StreamReader line by line and keeps its quote state across lines, so a quoted field can span
 * line breaks. It then pads every row with empty strings to the width of the widest row. Write
 * serializes the buffer and quotes fields that contain commas or quotes. Rows, At, Set and AddRow
 * work on the same buffer. The column count given to the constructor is used only as a list
 * capacity and as the value Columns returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading.Tasks;

namespace com.garvilin.Common.IO
{
	public class CSVFile
	{
		/// <summary>
		/// 列数
		/// </summary>
		private int columns;
		/// <summary>
		/// 行バッファ
		/// </summary>
		private List<List<string>> buf = new List<List<string>>();

		public CSVFile(int column)
		{
			columns = column;
		}

		/// <summary>
		/// CSVファイルを読み込む
		/// </summary>
		/// <param name="sr"></param>
		/// <returns></returns>
		public async Task Read(StreamReader sr)
		{
			// クォーテーション状態かどうか
			bool quote = false;
			// 現在読み込んでいる行
			string fline = string.Empty;
			// 現在読み込んでいるフィールド
			StringBuilder field = new StringBuilder();

			// Read discards every earlier row, including rows added through AddRow.
			buf = new List<List<string>>();

			for (string line = await sr.ReadLineAsync(); line != null; line = await sr.ReadLineAsync())
			{
				fline = line;
				// While a quoted field is still open, the line continues the current row.
				List<string> newline = quote ? buf[buf.Count - 1] : new List<string>(columns);
				// A continuation line inside an open quote adds no row; its text goes into the
				// last row.
				if (!quote) { buf.Add(newline); }
				for (int i = 0; i < fline.Length; i++)
				{
					if (quote)
					{
						// Inside quotes, a doubled quote gives one literal quote, so "a""b" reads
						// as a"b.
						if (fline[i] == '\"' && i + 1 < fline.Length && fline[i + 1] == '\"')
						{
							field.Append("\"");
							i++;
						}
						else if (fline[i] == '\"')
						{
							// A closing quote ends the field. Blanks after it are skipped, and the
							// loop's i++ then consumes the next character as the separator, so
							// "x", "y" reads as x and a field starting with a space.
							newline.Add(field.ToString());
							field = new StringBuilder();
							quote = false;
							i++;
							while (i < fline.Length && (fline[i] == ' ' || fline[i] == '\t')) { i++; }
							if (i >= fline.Length)
							{
								break;
							}
							continue;
						}
						else
						{
							field.Append(fline[i]);
						}
					}
					else
					{
						// A quote opens quoting only at the start of a field; a quote later in a
						// field is kept as text.
						if (field.ToString() == string.Empty && fline[i] == '\"')
						{
							quote = true;
						}
						else if (fline[i] == ',')
						{
							// The i++ and i-- pair leaves i on the last blank, so the loop's
							// increment lands on the next field's first non-blank character. "a,
							// b" therefore reads as a and b.
							newline.Add(field.ToString());
							field = new StringBuilder();
							i++;
							while (i < fline.Length && (fline[i] == ' ' || fline[i] == '\t')) { i++; }
							i--;
						}
						else
						{
							field.Append(fline[i]);
						}
					}
				}
				// The line ended inside quotes, so a newline is added to the field and the row
				// stays open for the next line.
				if (quote)
				{
					field.Append("\n");
					continue;
				}
				// A trailing field is added only if it is not empty, so "a,b," yields two fields
				// until padding adds more.
				if (field.ToString() != string.Empty)
				{
					newline.Add(field.ToString());
					field = new StringBuilder();
				}
			}

			// 最大カラム数を調査
			int maxColumn = 0;
			for (int i = 0; i < buf.Count; i++)
			{
				if (maxColumn < buf[i].Count)
				{
					maxColumn = buf[i].Count;
				}
			}

			// Rows are padded to the widest row; with rows of 3 and 1 fields, the short row gets
			// two empty strings.
			for (int i = 0; i < buf.Count; i++)
			{
				if (buf[i].Count < maxColumn)
				{
					int addColumn = maxColumn - buf[i].Count;
					for (int j = 0; j < addColumn; j++)
					{
						buf[i].Add(string.Empty);
					}
				}
			}
		}

		/// <summary>
		/// CSV文字列の書き出し
		/// </summary>
		/// <param name="sw"></param>
		public void Write(StreamWriter sw)
		{
			int count = 0;

			foreach (List<string> line in buf)
			{
				StringBuilder sb = new StringBuilder();

				int i = 0;
				foreach (string column in line)
				{
					if (column == string.Empty)
					{
						bool isContinue = true;
						for (int j = i; j < line.Count; j++)
						{
							if (line[j] == string.Empty)
							{
								isContinue = false;
							}
						}
						if (isContinue)
						{
							break;
						}
					}

					bool containsQuote = false;

					if (i != 0)
					{
						sb.Append(",");
					}

					// A field containing a quote or a comma is wrapped in quotes and its quotes
					// are doubled: a"b is written as "a""b".
					if (column.IndexOf('\"') != -1 || column.IndexOf(',') != -1)
					{
						sb.Append("\"");
						containsQuote = true;
					}

					for (int j = 0; j < column.Length; j++)
					{
						if (column[j] == '\"')
						{
							sb.Append("\"\"");
						}
						else
						{
							sb.Append(column[j]);
						}
					}

					if (containsQuote)
					{
						sb.Append("\"");
					}
					i++;
				}

				// Every row, including the last one, ends with CRLF.
				sb.Append("\r\n");
				sw.Write(sb.ToString());
				count++;
			}
			sw.Flush();
		}

		/// <summary>
		/// 行数の取得
		/// </summary>
		/// <returns></returns>
		public int Rows()
		{
			return buf.Count;
		}

		/// <summary>
		/// 桁数の取得
		/// </summary>
		/// <returns></returns>
		public int Columns()
		{
			return columns;
		}

		/// <summary>
		/// 行バッファへ新しくデータを追加する
		/// </summary>
		public void AddRow(List<string> data)
		{
			// Stores a copy of the list, which is not padded to match other rows.
			buf.Add(new List<string>(data));
		}

		/// <summary>
		/// 行と桁を指定してデータを取得する
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public string At(int row, int column)
		{
			// Indices outside the buffer throw ArgumentOutOfRangeException from the list indexer;
			// Set behaves the same way.
			return buf[row][column];
		}

		/// <summary>
		/// 行と桁を指定してデータを記録する
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <param name="data"></param>
		public void Set(int row, int column, string data)
		{
			buf[row][column] = data;
		}
	}
}
