using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using VALTETRA;

namespace VALTETRA.myClass
{
	/// <summary>
	/// A list of text rows, one per line of a file. Every method works on whatever list holds at
	/// the moment; IndexOf and Insert expect it in Sort() order.
	/// </summary>
	public class TStringList : IDisposable
	{
		public List<string> list;

		public TStringList()
		{
			list = new List<string>();
		}

		public TStringList(string filename, Encoding enc)
		{
			list = new List<string>();
			this.LoadFromFile(filename, enc);
		}

		public TStringList(string[] lines)
		{
			list = new List<string>(lines);
		}

		/// <summary>
		/// Empties the list; the object stays usable.
		/// </summary>
		public void Dispose()
		{
			list.Clear();
		}

		/// <summary>
		/// A null encoding means Shift_JIS, the encoding of the data files.
		/// </summary>
		public bool LoadFromFile(string filename, Encoding enc)
		{
			list = new List<string>();

			// A missing file counts as success and leaves the list empty.
			if (!File.Exists(filename))
				return true;

			try
			{
				list = new List<string>(File.ReadLines(filename, enc ?? Hanyou.dEnc()));
			}
			catch { return false; }

			return true;
		}

		public bool SaveToFile(string filename, Encoding enc)
		{
			try
			{
				File.WriteAllLines(filename, list, enc ?? Hanyou.dEnc());
			}
			catch { return false; }

			return true;
		}

		//序数順に並び替え
		public void Sort()
		{
			list.Sort(string.CompareOrdinal);
		}

		/// <summary>
		/// On a sorted list, the index of the first row whose text at character pos starts with
		/// key, or -1.
		/// </summary>
		public int IndexOf(string key, int pos)
		{
			int idx = LowerBound(key, key.Length, pos);
			if (idx < list.Count && CompareKey(list[idx], key, key.Length, pos) == 0)
			{
				return idx;
			}
			return -1;
		}

		/// <summary>
		/// The key is the keylen characters of str at pos. Returns -2 when str is too short to
		/// hold it, the index of the first row with the same key (which is left as it is), or -1
		/// after inserting str at its sorted place.
		/// </summary>
		public int Insert(string str, int keylen, int pos)
		{
			if (str.Length < pos + keylen)
			{
				return -2;
			}
			string key = str.Substring(pos, keylen);
			int idx = LowerBound(key, keylen, pos);
			if (idx < list.Count && CompareKey(list[idx], key, keylen, pos) == 0)
			{
				return idx;
			}
			list.Insert(idx, str);
			return -1;
		}

		//キーの比較（短い行は前に並ぶ）
		private static int CompareKey(string row, string key, int keylen, int pos)
		{
			if (row.Length < pos)
			{
				return -1;
			}
			return string.CompareOrdinal(row, pos, key, 0, keylen);
		}

		//キー以上となる最初の位置
		private int LowerBound(string key, int keylen, int pos)
		{
			int lo = 0;
			int hi = list.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if (CompareKey(list[mid], key, keylen, pos) < 0)
				{
					lo = mid + 1;
				}
				else
				{
					hi = mid;
				}
			}
			return lo;
		}
	}
}
