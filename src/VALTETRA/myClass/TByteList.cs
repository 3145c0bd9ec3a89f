/*
 * Keeps a text file as a list of byte arrays, one per line, encoding and decoding each line with
 * Hanyou.dEnc() on load and save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using VALTETRA;

namespace VALTETRA.myClass
{
	public class TByteList : IDisposable
	{		
		public List<byte[]> list;

		public TByteList()
		{
			list = new List<byte[]>();
		}

		public TByteList(string filename)
		{
			list = new List<byte[]>();
			this.LoadFromFile(filename);
		}

		~TByteList()
		{
			list.Clear();
			list.Capacity = 0;
		}

		public void Dispose()
		{
			list.Clear();
			list.Capacity = 0;
		}

		public bool LoadFromFile(string filename)
		{
			if (list.Count > 0)
			{
				list.Clear();
				list = new List<byte[]>();
			}

			// A missing file counts as success and leaves the list empty.
			if (!File.Exists(filename))
				return true;

			// On a read error, the lines already added stay in the list and false is returned.
			try
			{
				foreach (var s in File.ReadLines(filename, Hanyou.dEnc()))
				{
					list.Add(Hanyou.dEnc().GetBytes(s));
				}
			}
			catch { return false; }

			return true;
		}

		public bool SaveToFile(string filename)
		{
			try
			{
				List<string> strlist = new List<string>();

				foreach(var b in list)
				{
					strlist.Add(Hanyou.dEnc().GetString(b));
				}

				File.WriteAllLines(filename, strlist.ToArray(), Hanyou.dEnc());
			}
			catch { return false; }

			return true;
		}

		public byte[] Get(int idx)
		{
			// With three lines, Get(3) returns null instead of throwing.
			if (list.Count <= idx)
			{
				return null;
			}
			return list[idx];
		}

		public bool Set(byte[] b, int pos)
		{
			if (list.Count <= pos)
			{
				return false;
			}
			// Stores the caller's array itself, so later changes to that array show in the list.
			list[pos] = b;
			return true;
		}
	}
}
