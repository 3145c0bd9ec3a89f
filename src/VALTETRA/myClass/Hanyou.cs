/*
 * Text, file, number and date helpers used across the program, most of them static and independent
 * of each other. Byte-length work goes through dEnc(), so widths, cuts and padding are counted in
 * Shift_JIS bytes rather than in characters. The ToXxxDef extensions turn unparseable text into a
 * default value, and the date, byte-field and URL helpers rely on them for that. The NoSort
 * overloads order an array of item numbers by a separate value array, and NoSortJyun then turns
 * that order into ranks. The rest covers folder checks, Windows Forms list boxes and control
 * trees, and fixed-width number and date strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

using System.Linq;
using System.Windows.Forms;

namespace VALTETRA.myClass
{
    static class Hanyou
    {
        //encoding
        public static Encoding dEnc() { return Encoding.GetEncoding("Shift_JIS"); }

        //フォルダ一覧
        public static string[] GetDirectory(string path, string se)
        {
            // A missing folder gives an empty array instead of the exception
            // Directory.GetDirectories would throw; se is passed through as the search pattern.
            if (Directory.Exists(path) == false)
                return new string[] { };
            return Directory.GetDirectories(path, se);
        }
        //ファイル一覧
        public static string[] GetFile(string path, string se)
        {
            // Same guard as GetDirectory: an absent folder yields an empty list, not an exception.
            if (Directory.Exists(path) == false)
                return new string[] { };
            return Directory.GetFiles(path, se);
        }
        //サブディレクトリを含めたファイルリストを返す
        public static string[] GetAllFile(string path, string se)
        {
            if (Directory.Exists(path) == false)
                return new string[] { };
            // AllDirectories walks every subfolder below path, so the result can be large for a
            // deep tree.
            return Directory.GetFiles(path, se, SearchOption.AllDirectories);
        }
        // ディレクトリ作成
        public static bool MakeDirectory(string path, bool message = false)
        {
            // An existing folder counts as success, so the method can be called on every use
            // without checking first.
            if (Directory.Exists(path))
                return true;
            try
            {
                Directory.CreateDirectory(path);
            }
            catch
            {
                // Any exception from CreateDirectory is caught; the dialog appears only when
                // message is true, and in both cases the caller just sees false.
                if (message) MessageBox.Show("フォルダの作成に、失敗しました。\r\n\r\n" + path);
                return false;
            }
            return true;
        }
        //ドライブの空き容量チェック
        public static bool CheckDiskSpace(string path, long msize)
        {
            // The drive comes from the root of path, so path needs a root such as a drive letter.
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
            if (drive.IsReady)
            {
                // msize is multiplied by 1024 before comparing with bytes free, so it is given in
                // units of 1024 bytes: msize 500 needs at least 512000 bytes. A drive that is not
                // ready always fails the check.
                if (drive.AvailableFreeSpace >= (msize * 1024))
                    return true;
            }
            return false;
        }
        //パス名の文字チェック
        public static bool CheckPathName(string pathname, bool virtualstoreflag)
        {
            if (virtualstoreflag)
            {
                // With the flag set, any path that contains one of these system folders is
                // refused. Contains is case-sensitive, so a lower-case "c:\windows" passes this
                // test.
                if (pathname.Contains(@"C:\Program Files") || pathname.Contains(@"C:\Program Files (x86)") || pathname.Contains(@"C:\ProgramData") || pathname.Contains(@"C:\Windows"))
                    return false;
            }
            //無効な文字が含まれているか調べる
            char[] chars = Path.GetInvalidPathChars();
            // Only characters the platform lists as invalid in a path are tested; the path is not
            // checked for existence or length.
            return (pathname.IndexOfAny(chars) < 0);
        }
        //フォルダの作成
        public static int CheckCreateDirectory(string path)
        {
            // Returns 0 when the folder already exists, 1 when it was just created and -1 when
            // creation threw, so callers can tell all three cases apart.
            if (Directory.Exists(path))
                return 0;
            try
            {
                Directory.CreateDirectory(path);
            }
            catch
            {
                return -1;
            }
            return 1;
        }
        //ファイル名に禁止文字が含まれていないかにチェック
        public static bool CheckFileName(string filename)
        {
            // Uses the stricter file-name set, which also contains path separators, so a value
            // with a folder part fails here.
            char[] chars = Path.GetInvalidFileNameChars();
            return (filename.IndexOfAny(chars) < 0);
        }

        //generic constructor (１つの引数をもつコンストラクタ用)
        public static T Construct<T, P1>(P1 p1) { return ((T)typeof(T).GetConstructor(new Type[] { typeof(P1) }).Invoke(new object[] { p1 })); }
        /// <summary>
        /// Each overload asks for a public constructor whose parameter types match the static
        /// generic types exactly, not the runtime types of the arguments. When no such constructor
        /// exists, GetConstructor returns null and the Invoke call throws.
        /// </summary>
        public static T Construct<T, P1, P2>(P1 p1, P2 p2) { return ((T)typeof(T).GetConstructor(new Type[] { typeof(P1), typeof(P2) }).Invoke(new object[] { p1, p2 })); }
        public static T Construct<T, P1, P2, P3>(P1 p1, P2 p2, P3 p3) { return ((T)typeof(T).GetConstructor(new Type[] { typeof(P1), typeof(P2), typeof(P3) }).Invoke(new object[] { p1, p2, p3 })); }

        //値交換
        public static void Swap<T>(ref T x, ref T y) { T temp = x; x = y; y = temp; }
        //最小値をp1に持ってくる
        public static void SwapMin(ref byte p1, ref byte p2)
        {
            // After the call p1 holds the smaller value; when they are equal nothing moves. The
            // overloads below follow the same rule for each numeric type.
            if (p1 > p2) Swap<byte>(ref p1, ref p2);
        }
        public static void SwapMin(ref sbyte p1, ref sbyte p2)
        {
            if (p1 > p2) Swap<sbyte>(ref p1, ref p2);
        }
        public static void SwapMin(ref int p1, ref int p2)
        {
            if (p1 > p2) Swap<int>(ref p1, ref p2);
        }
        public static void SwapMin(ref short p1, ref short p2)
        {
            if (p1 > p2) Swap<short>(ref p1, ref p2);
        }
        public static void SwapMin(ref ushort p1, ref ushort p2)
        {
            if (p1 > p2) Swap<ushort>(ref p1, ref p2);
        }
        public static void SwapMin(ref long p1, ref long p2)
        {
            if (p1 > p2) Swap<long>(ref p1, ref p2);
        }
        public static void SwapMin(ref float p1, ref float p2)
        {
            if (p1 > p2) Swap<float>(ref p1, ref p2);
        }
        public static void SwapMin(ref double p1, ref double p2)
        {
            if (p1 > p2) Swap<double>(ref p1, ref p2);
        }
        public static void SwapMin(ref int p1, ref int p2, ref int p3)
        {
            // Three compare-and-swap steps leave p1 <= p2 <= p3. Trace for 3,1,2: the first swap
            // gives 1,3,2, the second step changes nothing, and the third swap gives 1,2,3.
            if (p1 > p2) Swap<int>(ref p1, ref p2);
            if (p1 > p3) Swap<int>(ref p1, ref p3);
            if (p2 > p3) Swap<int>(ref p2, ref p3);
        }
        //include
        public static bool CheckParams<T>(T x, params T[] par) { return par.Contains(x); }
        //範囲チェック
        public static bool CheckMinMax(int ch, int min, int max) { return (ch >= min && ch <= max); }
        /// <summary>
        /// Unlike the int overload, the upper bound is excluded here: CheckMinMax(5f, 0f, 5f) is
        /// false, while CheckMinMax(5, 0, 5) is true.
        /// </summary>
        public static bool CheckMinMax(float ch, float min, float max) { return (ch >= min && ch < max); }
        //丸数字
        public static string MaruSuuji(int no)
        {
            // Only 1 to 20 have a circled form; every other value, zero and negatives included,
            // comes back as plain decimal text.
            if (no <= 0 || no >= 21)
                return no.ToString();
            // The table is indexed from zero, so no - 1 selects the character: 3 picks the third
            // entry.
            return "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".Substring(no - 1, 1);
        }
        /// <summary>
        /// This is the reverse of the method above: a one-character string gives its 1-based place
        /// in the table. A character that is not found makes IndexOf return -1, so the result is 0,
        /// and any string of another length also gives 0.
        /// </summary>
        public static int MaruSuuji(string str) { return str.Length == 1 ? "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(str, StringComparison.Ordinal) + 1 : 0; }
        //全角数字
        public static string Suuji(int no)
        {
            // Only single digits 0 to 9 are mapped to full-width digits; 10 and above, or
            // negatives, stay as plain decimal text.
            if (no < 0 || no >= 10)
                return no.ToString();
            return "０１２３４５６７８９".Substring(no, 1);
        }
        //日付関係
        public static string ChangeDateString(string date)
        {
            // date must be yyyyMMdd text with at least 8 characters, or Substring throws. Parts
            // that do not parse become 0, and each part is space-padded, so "20240305" gives
            // "2024/ 3/ 5".
            int y = ToIntDef(date.Substring(0, 4), 0);
            int m = ToIntDef(date.Substring(4, 2), 0);
            int d = ToIntDef(date.Substring(6, 2), 0);
            return string.Format("{0, 4}/{1, 2}/{2, 2}", y, m, d);
        }
        //曜日の漢字を返す
        public static string GetYoubi(string date)
        {
            int y = ToIntDef(date.Substring(0, 4), 0);
            int m = ToIntDef(date.Substring(4, 2), 0);
            int d = ToIntDef(date.Substring(6, 2), 0);
            DateTime dt = new DateTime(y, m, d);
            // DayOfWeek formatted with "d" gives its number, with Sunday as 0, which indexes the
            // seven-character table. An impossible date, or one with 0 from a failed parse, makes
            // the DateTime constructor throw.
            return "日月火水木金土".Substring(int.Parse(dt.DayOfWeek.ToString("d")), 1);
        }
        //メンバー名を取得
        public static string GetMemberName<T>(Expression<Func<T>> e) { return ((MemberExpression)e.Body).Member.Name; }
        //バイト長を取得
        public static int ByteLength(string str) { return dEnc().GetByteCount(str); }
        //byte配列から文字列取得
        public static string LeftS(byte[] b, int pos, int length) { return dEnc().GetString(b, pos, length); }

        /// <summary>
        /// The string is encoded to Shift_JIS first, so pos and length count bytes. They are not
        /// clamped, unlike LeftSC.
        /// </summary>
        public static string LeftS(string bstr, int pos, int length)
        {
            byte[] b = StrToByte(ref bstr);
            return dEnc().GetString(b, pos, length);
        }
        // バイト配列から指定位置から指定長の文字列取得（２バイト文字対応）
        public static string LeftSC(byte[] b, int pos, int length)
        {
            // A start at or past the end gives an empty string, and a length running past the end
            // is cut to the bytes left.
            if (pos >= b.Length) return "";
            if (pos + length > b.Length)
                length = b.Length - pos;
            return dEnc().GetString(b, pos, length);
        }
        public static string LeftSC(string bstr, int pos, int length)
        {
            byte[] b = StrToByte(ref bstr);
            if (pos >= b.Length) return "";
            if (pos + length > b.Length)
                length = b.Length - pos;
            return dEnc().GetString(b, pos, length);
        }
        //指定位置から指定長のbyte配列作成
        public static byte[] LeftB(ref byte[] b, int pos, int length)
        {
            // Copies length bytes starting at pos. There is no clamping, so pos + length beyond
            // b.Length throws IndexOutOfRangeException.
            byte[] by = new byte[length];
            int j = 0;
            for (int i = pos; i < pos + length; i++)
            {
                by[j] = b[i];
                j++;
            }
            return by;
        }
        //指定文字位置の文字列取得（漢字で終わらない）
        public static string LeftSL(string str, int length)
        {
            // Returns the longest prefix of str that fits in length Shift_JIS bytes without
            // cutting a two-byte character in half.
            byte[] b = dEnc().GetBytes(str);
            // A string that already fits is returned unchanged, even when it is shorter than
            // length.
            if(b.Length <= length) return str;
            // Decoding the first length bytes gives a first guess at the character count. If the
            // cut fell inside a two-byte character, the decoded text may still count that half as
            // a character.
            string ret = str.Substring(0, dEnc().GetString(b, 0, length).Length);
            // Characters are dropped from the end until the byte count fits. Example with a length
            // of 3: three two-byte characters first decode to about two characters (4 bytes), and
            // one is dropped to reach 2 bytes.
            while (dEnc().GetByteCount(ret) > length)
            {
                ret = ret.Substring(0, ret.Length - 1);
            }
            return ret;
        }
        //文字列をbyte化する文字コード
        public static byte[] StrToByte(ref string str) { return dEnc().GetBytes(str); }
        //ｂｙｔｅ列に値をセットする
        public static void SJISToByte(ref byte[] b, Type t, byte[] s, int spos, int slen, int bpos)
        {
            // slen bytes at spos are read as Shift_JIS text, parsed as type t, and the binary form
            // of the number is written into b at bpos. Text that does not parse writes 0.
            string str = Encoding.GetEncoding("Shift_JIS").GetString(s, spos, slen);
            // The byte count written follows the type: 1 for byte, 2 for short and ushort, 4 for
            // int, uint and float, 8 for long and double. BitConverter uses the machine's byte
            // order, and any other type writes nothing.
            if(t == typeof(byte))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToByteDef(0)), 0, b, bpos, 1);
            }
            else if (t == typeof(short))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToShortDef(0)), 0, b, bpos, 2);
            }
            else if (t == typeof(ushort))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToUshortDef(0)), 0, b, bpos, 2);
            }

            if (t == typeof(int))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToIntDef(0)), 0, b, bpos, 4);
            }
            else if (t == typeof(uint))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToUintDef(0)), 0, b, bpos, 4);
            }
            else if (t == typeof(float))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToFloatDef(0)), 0, b, bpos, 4);
            }
            else if (t == typeof(long))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToLongDef(0)), 0, b, bpos, 8);
            }
            else if (t == typeof(double))
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(str.ToDoubleDef(0)), 0, b, bpos, 8);
            }
        }
        //指定位置の１バイトだけ変更
        public static void ByteChange(int pos, string c, ref string str)
        {
            // Despite the name, pos is a character index. c replaces exactly one character, and a
            // longer c makes the string grow.
            StringBuilder sb = new StringBuilder(str);
            sb.Remove(pos, 1);
            sb.Insert(pos, c);
            str = sb.ToString();
        }
        /// <summary>
        /// Changes the builder the caller passed in, in place; the ref does not create a new
        /// builder.
        /// </summary>
        public static void ByteChange(int pos, string c, ref StringBuilder sb)
        {
            sb.Remove(pos, 1);
            sb.Insert(pos, c);
        }
        //指定位置の指定長を置き換える
        public static void StringChange(int pos, int length, string c, ref string str)
        {
            // A pos outside 0..str.Length leaves str untouched, and a length running past the end
            // is cut. Example: "ABCDE", pos 3, length 5, "xy" gives length 2 and the result
            // "ABCxy".
            if(pos < 0 || pos > str.Length) return;
            if (pos + length > str.Length)
                length = str.Length - pos;
            StringBuilder sb = new StringBuilder(str);
            sb.Remove(pos, length);
            sb.Insert(pos, c);
            str = sb.ToString();
        }
        /// <summary>
        /// Replaces only the first ordinal match of before and returns whether one was found. An
        /// empty before matches at 0, so after is then inserted at the start.
        /// </summary>
        public static bool StringChange(ref string str, string before, string after)
        {
            int pos = str.IndexOf(before, StringComparison.Ordinal);
            if (pos >= 0)
            {
                StringBuilder sb = new StringBuilder(str);
                sb.Remove(pos, before.Length);
                sb.Insert(pos, after);
                str = sb.ToString();
            }
            return (pos >= 0);
        }
        //先頭のスペースを0に置き換える
        public static string spacezero(string str)
        {
            // Each leading space becomes '0' until the first other character: " 12" gives "012". A
            // string of only spaces becomes all zeros.
            for (int i = 0; i < str.Length; i++)
            {
                if (str.Substring(i, 1) != " ")
                    break;
                ByteChange(i, "0", ref str);
            }
            return str;
        }
        //先頭の0をスペースに置き換える
        public static string zerospace(string str)
        {
            // This mirrors spacezero: "0012" gives "  12", and an all-zero string such as "000"
            // becomes all spaces with no digit kept.
            for (int i = 0; i < str.Length; i++)
            {
                if (str.Substring(i, 1) != "0")
                    break;
                ByteChange(i, " ", ref str);
            }
            return str;
        }
        //全角から半角に変換(英字と数字のみ)
        public static string AlphaHalf(string str)
        {
            // The two tables line up by position, so the index found in before picks the
            // half-width character in after. Every other character, kana and symbols included, is
            // kept as it is.
            string before = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ０１２３４５６７８９";
            string after = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            int ch;
            StringBuilder sb = new StringBuilder(str);
            for (int i = 0; i < str.Length; i++)
            {
                // Each swap replaces one character with one character, so positions in str and sb
                // stay the same while the loop runs.
                ch = before.IndexOf(str.Substring(i, 1), StringComparison.Ordinal);
                if (ch >= 0)
                {
                    sb.Remove(i, 1);
                    sb.Insert(i, after.Substring(ch, 1));
                }
            }
            return sb.ToString();
        }
        //指定位置ｐｏｓから指定長ｌｅｋｎｇｔｈの文字列を返す
        public static string SetString(string str, int pos, int length, int size)
        {
            // length is cut at the end of str and the piece is padded with spaces to size. Longer
            // pieces are not trimmed: "ABCDE", 3, 4, 5 gives "DE   ".
            if (str.Length < pos + length)
                length = str.Length - pos;
            string buf = str.Substring(pos, length);
            if (buf.Length < size)
                buf = buf.PadRight(size, ' ');
            return buf;
        }

        //文字検索
        public static int CountChar(string s, char c)
        {
            // The count is the drop in length after every c is removed.
            return s.Length - s.Replace(c.ToString(), "").Length;
        }
        //指定バイト長の文字列にする（長い場合は切り詰め、不足分はスペースで埋める）
        public static string FormatStringEx(string str, int length, bool topflag)
        {
            // Works in Shift_JIS bytes, not characters. A string that is too long is cut by
            // LeftSL; because LeftSL will not split a two-byte character, the result can be one
            // byte short, and the padding below fills that gap.
            int ch = ByteLength(str);
            if (ch > length)
            {
                str = Hanyou.LeftSL(str, length);
                ch = ByteLength(str);
            }
            if (ch < length)
            {
                // topflag puts the spaces in front, aligning right; otherwise they go after.
                // Example: "あB" is 3 bytes, so with length 5 it becomes "あB" followed by two
                // spaces.
                if (topflag)
                    str = string.Format("{0}{1}", "".PadRight(length - ch, ' '), str);
                else
                    str = string.Format("{0}{1}", str, "".PadRight(length - ch, ' '));
            }
            return str;
        }
        //末尾の指定文字をスペースに置き換える
        public static void TrimEndString(ref string str, string ch)
        {
            // Strings under two characters are left alone.
            if (str.Length < 2) return;
            int len = ByteLength(ch);
            if (str.Substring(str.Length - 1, 1) == ch)
            {
                str = str.Remove(str.Length - 1, 1) + " ";
                return;
            }
            // When ch is followed by a trailing space, both are replaced by len + 1 spaces. This
            // keeps the byte width: a two-byte ch plus one space is 3 bytes, replaced by 3 spaces.
            if (str.Substring(str.Length - 2, 2) == ch + " ")
                str = str.Remove(str.Length - 2, 2) + "".PadRight(len + 1, ' ');
        }
        //文字列変数に浮動小数点で数値をセット
        public static string SetStringFloat(int p, int length, int pos)
        {
            // p is right-aligned to width length, and a dot is inserted at character pos. Example:
            // p 123, length 3, pos 2 gives "12.3".
            string buf = string.Format("{0," + length.ToString() + "}", p);
            buf = buf.Insert(pos, ".");
            // A space just before the dot becomes '0', so a small value keeps a leading digit: p
            // 5, length 3, pos 2 gives " 0.5".
            if (pos >= 1 && buf.Substring(pos - 1, 1) == " ")
            {
                buf = buf.Remove(pos - 1, 1);
                buf = buf.Insert(pos - 1, "0");
            }
            return buf;
        }
        //パラメータの拡張
        public static int ToIntDef(this string s, int def) { int i; if (!int.TryParse(s, out i)) return def; return i; }
        /// <summary>
        /// Like ToIntDef, these overloads fall back to def whenever TryParse fails: on null, empty,
        /// out-of-range or non-numeric text. TryParse uses the current culture, so for float and
        /// double the decimal separator follows the machine's settings.
        /// </summary>
        public static uint ToUintDef(this string s, uint def) { uint i; if (!uint.TryParse(s, out i)) return def; return i; }
        public static short ToShortDef(this string s, short def) { short i; if (!short.TryParse(s, out i)) return def; return i; }
        public static ushort ToUshortDef(this string s, ushort def) { ushort i; if (!ushort.TryParse(s, out i)) return def; return i; }
        public static long ToLongDef(this string s, long def) { long i; if (!long.TryParse(s, out i)) return def; return i; }
        public static float ToFloatDef(this string s, float def) { float i; if (!float.TryParse(s, out i)) return def; return i; }
        public static double ToDoubleDef(this string s, double def) { double i; if (!double.TryParse(s, out i)) return def; return i; }
        //文字数 < 位置 だったら、既定値が返る
        public static bool ToBoolDef(this string str, int pos, bool def) { if (str.Length < pos + 1) return def; return str.Substring(pos, 1) == "1"; }
        /// <summary>
        /// This sits apart from the other parsers but follows the same fallback rule. It is the
        /// parser SJISToByte uses for byte fields.
        /// </summary>
        public static byte ToByteDef(this string s, byte def) { byte i; if (!byte.TryParse(s, out i)) return def; return i; }

        //数値を配列化したｂｉｔ値を返す
        public static bool[] IntToBits(int p, int size)
        {
            // Bits come most significant first and are padded on the left to size: p 5 with size 4
            // gives "0101", so false, true, false, true. If the binary text is longer than size,
            // only its first size characters are read.
            string buf = Convert.ToString(p, 2).PadLeft(size, '0');
            bool[] ret = new bool[size];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = buf.Substring(i, 1) == "1";
            }
            return ret;
        }
        //ｂｉｔ値を配列化したものを数値に直す
        public static int BitsToInt(bool[] bit, int size)
        {
            // This is the reverse of IntToBits when bit.Length equals size.
            string str = string.Empty;
            foreach (bool b in bit)
            {
                str += (b) ? "1" : "0";
            }
            // The padding goes on the right, so a short array is read as the high bits: true,
            // false, true with size 4 gives "1010", which is 10.
            return System.Convert.ToInt32(str.PadRight(size, '0'), 2);
        }

        //param配列の値でmax件までの番号配列sortを並べ替える
        public static void NoSort(ref int[] sort, int[] param, int max, bool mintomax)
        {
            // An exchange sort over the first max entries of sort. The items are not moved; their
            // numbers in sort are reordered by the values param[sort[i]]. It is not stable, so
            // equal values may change order.
            for (int i = 0; i < max - 1; i++)
            {
                for (int j = i + 1; j < max; j++)
                {
                    //昇順
                    if (mintomax)
                    {
                        // When the flag is true, a pair swaps if the earlier entry has the larger
                        // value, which gives ascending order; otherwise it gives descending order.
                        if (param[sort[i]] > param[sort[j]])
                            Hanyou.Swap<int>(ref sort[i], ref sort[j]);
                    }
                    //降順
                    else
                    {
                        if (param[sort[i]] < param[sort[j]])
                            Hanyou.Swap<int>(ref sort[i], ref sort[j]);
                    }
                }
            }
        }
        /// <summary>
        /// Here too, down set to true swaps when the earlier value is larger, so true gives
        /// ascending order, the same as mintomax in the int overload.
        /// </summary>
        public static void NoSort(ref int[] sort, float[] param, int max, bool down)
        {
            for (int i = 0; i < max - 1; i++)
            {
                for (int j = i + 1; j < max; j++)
                {
                    //昇順
                    if (down)
                    {
                        if (param[sort[i]] > param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                    //降順
                    else
                    {
                        if (param[sort[i]] < param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                }
            }
        }
        public static void NoSort(ref int[] sort, double[] param, int max, bool down)
        {
            for (int i = 0; i < max - 1; i++)
            {
                for (int j = i + 1; j < max; j++)
                {
                    //昇順
                    if (down)
                    {
                        if (param[sort[i]] > param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                    //降順
                    else
                    {
                        if (param[sort[i]] < param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                }
            }
        }
        public static void NoSort(ref int[] sort, long[] param, int max, bool mintomax)
        {
            for (int i = 0; i < max - 1; i++)
            {
                for (int j = i + 1; j < max; j++)
                {
                    //昇順
                    if (mintomax)
                    {
                        if (param[sort[i]] > param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                    //降順
                    else
                    {
                        if (param[sort[i]] < param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                }
            }
        }
        public static void NoSort(ref int[] sort, byte[] param, int max, bool mintomax)
        {
            for (int i = 0; i < max - 1; i++)
            {
                for (int j = i + 1; j < max; j++)
                {
                    //昇順
                    if (mintomax)
                    {
                        if (param[sort[i]] > param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                    //降順
                    else
                    {
                        if (param[sort[i]] < param[sort[j]])
                            Swap<int>(ref sort[i], ref sort[j]);
                    }
                }
            }
        }
        //max以下の配列jyunに順位を作る
        public static void NoSortJyun(int[] sort, int[] param, ref int[] jyun, int max)
        {
            // sort must already be ordered, for example by NoSort. jyun is indexed by item number,
            // not by position. Equal values share a rank and the next different value takes its
            // position number, so sorted values 90, 80, 80, 70 get ranks 1, 2, 2, 4.
            for (int i = 0; i < max; i++)
            {
                if (i == 0) jyun[sort[i]] = 1;
                else jyun[sort[i]] = (param[sort[i]] != param[sort[i - 1]]) ? i + 1 : jyun[sort[i - 1]];
            }
        }
        public static void NoSortJyun(int[] sort, float[] param, ref int[] jyun, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (i == 0) jyun[sort[i]] = 1;
                else jyun[sort[i]] = (param[sort[i]] != param[sort[i - 1]]) ? i + 1 : jyun[sort[i - 1]];
            }
        }
        public static void NoSortJyun(int[] sort, double[] param, ref int[] jyun, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (i == 0) jyun[sort[i]] = 1;
                else jyun[sort[i]] = (param[sort[i]] != param[sort[i - 1]]) ? i + 1 : jyun[sort[i - 1]];
            }
        }
        /// <summary>
        /// This overload writes byte ranks, so a position past 255 wraps when cast to byte.
        /// </summary>
        public static void NoSortJyun(int[] sort, float[] param, ref byte[] jyun, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (i == 0) jyun[sort[i]] = 1;
                else jyun[sort[i]] = (param[sort[i]] != param[sort[i - 1]]) ? (byte)(i + 1) : jyun[sort[i - 1]];
            }
        }
        public static void NoSortJyun(int[] sort, long[] param, ref int[] jyun, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (i == 0) jyun[sort[i]] = 1;
                else jyun[sort[i]] = (param[sort[i]] != param[sort[i - 1]]) ? i + 1 : jyun[sort[i - 1]];
            }
        }

        //距離による分離
        public static int NoFuriwake(int start, int par, int[] pars)
        {
            // start is raised once for each entry of pars that par is at or above, stopping at the
            // first larger entry, so pars should be ascending. Example: start 0, pars {100, 200,
            // 300}, par 250 gives 2; a par equal to a boundary counts as past it.
            int ret = start;
            for (int i = 0; i < pars.Length; i++)
            {
                if (par < pars[i])
                    break;
                ret++;
            }
            return ret;
        }
        //距離による分離(浮動小数点型)
        public static int NoFuriwake(int start, float par, float[] pars)
        {
            // This follows the int overload with float values; the same boundary rule applies.
            int ret = start;
            for (int i = 0; i < pars.Length; i++)
            {
                if (par < pars[i])
                    break;
                ret++;
            }
            return ret;
        }
        //距離によるパラメータの取得
        public static double SetParam(int par, int[] hani, double[] pars, int def)
        {
            // hani lists the edges of half-open intervals, and the first interval with hani[i-1]
            // <= par < hani[i] chooses pars[i-1]. If no interval matches, including a par at or
            // above the last edge, the result is def. Example: hani {0, 10, 20}, pars {1, 2}, par
            // 15 gives 2, while par 20 gives def.
            double ret = def;
            for (int i = 1; i < hani.Length; i++)
            {
                if (par >= hani[i - 1] && par < hani[i])
                {
                    // When pars has fewer entries than the intervals, its last value is reused for
                    // the remaining intervals.
                    if (pars.Length <= i - 1)
                    {
                        ret = pars[pars.Length - 1];
                        break;
                    }
                    ret = pars[i - 1];
                    break;
                }
            }
            return ret;
        }
        //距離によるパラメータの取得
        public static double SetParam(double par, int[] hani, double[] pars, int def)
        {
            // Same search with a double par compared against integer edges.
            double ret = def;
            for (int i = 1; i < hani.Length; i++)
            {
                if (par >= hani[i - 1] && par < hani[i])
                {
                    if (pars.Length <= i - 1)
                    {
                        ret = pars[pars.Length - 1];
                        break;
                    }
                    ret = pars[i - 1];
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Same search with double edges.
        /// </summary>
        public static double SetParam(double par, double[] hani, double[] pars, int def)
        {
            double ret = def;
            for (int i = 1; i < hani.Length; i++)
            {
                if (par >= hani[i - 1] && par < hani[i])
                {
                    if (pars.Length <= i - 1)
                    {
                        ret = pars[pars.Length - 1];
                        break;
                    }
                    ret = pars[i - 1];
                    break;
                }
            }
            return ret;
        }

        //リストボックスの自動スクロール
        public static void ListBoxScrollAdd(ListBox lb, string str)
        {
            //表示領域内の行数取得
            int lines = (lb.Height - 2) / lb.ItemHeight;
            // lines is how many rows fit in the box, after a 2-pixel allowance: a height of 102
            // with 20-pixel items gives 5. The item is followed, meaning selected and scrolled
            // into view, only when the view is already at or within two rows of the bottom.
            // Otherwise the text is added without moving the user's scroll position.
            if (lb.TopIndex + lines >= lb.Items.Count - 2 && lb.TopIndex + lines <= lb.Items.Count)
            {
                //再描画を一時停止
                lb.BeginUpdate();

                //項目を追加
                lb.Items.Add(str);

                //追加された項目をフォーカス
                lb.SelectedIndex = lb.Items.Count - 1;

                //再描画を再開
                lb.EndUpdate();
                //追加した項目で表示領域内を埋める
                lb.TopIndex = lb.Items.Count - 1;
            }
            else
            {
                // When the user has scrolled away from the end, the selection and view are left as
                // they are.
                lb.Items.Add(str);
            }
        }

        /// <summary>
        /// Collects depth-first: each child comes right before its own descendants. parentControl
        /// itself is not in the result.
        /// </summary>
        public static Control[] GetAllControls(Control parentControl)
        {
            List<Control> arrCtrl = new List<Control>();
            foreach (Control childControl in parentControl.Controls)
            {
                arrCtrl.Add(childControl);
                // HasChildren stops the recursion at leaf controls.
                if (childControl.HasChildren)
                {
                    arrCtrl.AddRange(GetAllControls(childControl));
                }
            }

            return arrCtrl.ToArray();
        }
        //月の距離
        public static int GetMonths(int nowyear, int nowmon, int lastyear, int lastmon)
        {
            // Only year and month matter, since both dates are the 1st. The result is the month
            // distance in either order and is never negative.
            DateTime d1 = new DateTime(nowyear, nowmon, 1);
            DateTime d2 = new DateTime(lastyear, lastmon, 1);
            DateTime old = DateTime.MinValue;
            DateTime young = DateTime.MaxValue;

            if (d1 < d2)
            {
                old = d1;
                young = d2;
            }
            else
            {
                old = d2;
                young = d1;
            }

            // Example: 2024-03 and 2023-11 give 3 + 1 * 12 - 11 = 4.
            return young.Month + (young.Year - old.Year) * 12 - old.Month;
        }
        //システム日付
        public static string GetDateString()
        {
            DateTime dt = System.DateTime.Now;
            // The local date as eight digits, yyyyMMdd, the same layout the date parsers in this
            // class read.
            string buf = string.Format("{0:0000}{1:00}{2:00}", dt.Year, dt.Month, dt.Day);
            return buf;
        }

        //日数比
        public static int GetDays(string now, string last)
        {
            // When now is empty or shorter than 8 characters, the current time is used, including
            // the time of day. ts.Days drops the part of a day, truncating toward zero, so the
            // result counts whole days and is negative when last comes later.
            DateTime d1 = (now == string.Empty || now.Length < 8) ? System.DateTime.Now : new DateTime(now.Substring(0, 4).ToIntDef(0), now.Substring(4, 2).ToIntDef(0), now.Substring(6, 2).ToIntDef(0));
            DateTime d2 = new DateTime(last.Substring(0, 4).ToIntDef(0), last.Substring(4, 2).ToIntDef(0), last.Substring(6, 2).ToIntDef(0));
            TimeSpan ts = d1 - d2;
            return ts.Days;
        }
        //分比
        public static int GetMinutes(string now, string last)
        {
            // Both strings need yyyyMMddHHmm, 12 characters; seconds are always 0. Parts that do
            // not parse become 0 and may make the constructor throw.
            DateTime d1 = new DateTime(now.Substring(0, 4).ToIntDef(0), now.Substring(4, 2).ToIntDef(0), now.Substring(6, 2).ToIntDef(0), now.Substring(8, 2).ToIntDef(0), now.Substring(10, 2).ToIntDef(0), 0);
            DateTime d2 = new DateTime(last.Substring(0, 4).ToIntDef(0), last.Substring(4, 2).ToIntDef(0), last.Substring(6, 2).ToIntDef(0), last.Substring(8, 2).ToIntDef(0), last.Substring(10, 2).ToIntDef(0), 0);
            TimeSpan ts = d1 - d2;
            // The cast drops any fraction toward zero.
            return (int)ts.TotalMinutes;
        }
        //日付変換
        public static string StringDate(string date)
        {
            // Unlike ChangeDateString, the year is copied as text and not parsed, while month and
            // day are parsed and space-padded.
            return string.Format("{0, 4}/{1, 2}/{2, 2}", date.Substring(0, 4), date.Substring(4, 2).ToIntDef(0), date.Substring(6, 2).ToIntDef(0));
        }
        //時刻の文字列化
        public static string ChangeTimeString(int time, bool minflag = true)
        {
            // Zero or negative values are shown as a single space, so they fill a column but show
            // nothing.
            if (time <= 0)
                return " ";
            if (minflag)
            {
                // time is split into blocks of 600 and a remainder shown as three digits with a
                // dot after the second. Example: 1234 gives 2 and 34, so "2." + "03.4" = "2.03.4".
                int min = time / 600;
                string ret = min.ToString() + ".";
                min = time - (min * 600);
                return ret + string.Format("{0:D3}", min).Insert(2, ".");
            }
            // Without minflag, the value is divided by 10 with one decimal: 1234 gives "123.4".
            return (time / 10f).ToString("0.0");
        }
        //数値を文字列に
        public static string KazuMoji(long p)
        {
            // p is right-aligned in 16 characters and read as four 4-character groups, followed by
            // 兆, 億 and 万, with the last group bare. Spaces parse as whitespace, so "   1" counts
            // as 1.
            string buf = string.Format("{0, 16}", p);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 16; i += 4)
            {
                int n = buf.Substring(i, 4).ToIntDef(0);
                // A zero group is written only after something has been written, and never for the
                // last group. Example: 123450006 gives "1億2345万6", and 100000000 gives "1億0万".
                if (n > 0 || (sb.Length != 0 && (i != 12 || sb.Length == 0)))
                {
                    switch (i)
                    {
                        case 0: sb.Append(n.ToString() + "兆"); break;
                        case 4: sb.Append(n.ToString() + "億"); break;
                        case 8: sb.Append(n.ToString() + "万"); break;
                        default: sb.Append(n.ToString()); break;
                    }
                }
            }
            // A value made only of zero groups would leave the builder empty, so "0" is written
            // instead.
            if (sb.Length == 0)
                sb.Append("0");
            return sb.ToString();
        }
        //比率を求める
        public static float CalcRitu(int total, int point)
        {
            // A non-positive total or point gives 0 rather than a division; otherwise point is a
            // percentage of total: 3 of 4 gives 75.
            if (total <= 0 || point <= 0) return 0f;
            return ((float)point / (float)total) * 100f;
        }
        public static float CalcRitu(long total, long point)
        {
            if (total <= 0 || point <= 0) return 0f;
            return ((float)point / (float)total) * 100f;
        }
        public static float CalcRitu(float total, float point)
        {
            if (total <= 0 || point <= 0) return 0f;
            return ((float)point / (float)total) * 100f;
        }
        //割合を求める
        public static float CalcWari(int par, int max)
        {
            // par 1 maps to 100 and par equal to max maps to 0, with a straight line between them:
            // par 3 of max 5 gives 100 - (2 / 4) * 100 = 50. par is tested for 1 first, so max 1
            // with par 1 gives 100 and never divides by zero.
            float ret;
            if (par == 1) ret = 100f;
            else if (par == max) ret = 0f;
            else ret = 100f - ((float)(par - 1) / (float)(max - 1)) * 100f;
            return ret;
        }
        //ＵＲＬを置き換える
        public static void ChangeURLString(ref string url, string code)
        {
            // url is rewritten in place, with each % code filled from code, a fixed-position digit
            // string: characters 0-3, 4-5, 6-7, 8-9, 10-11, 12-13 and 14-15 are read by y, m, d,
            // j, k, h and r. code has to be long enough for every field used, or Substring throws.
            int pos = 0;
            int max = url.Length;
            int pad = 0;
            StringBuilder sb = new StringBuilder();
            // The lambda reads pad from the enclosing method, so each code's width applies only to
            // that code. With hexflag the field is written as lowercase hex, so "10" gives "a".
            // Text that does not parse as a number is copied as it is. Otherwise the number is
            // written either plain or zero-padded to pad digits.
            Action<string, bool> acta = (addstr, hexflag) =>
            {
                if (hexflag)
                    sb.Append(addstr.ToIntDef(0).ToString("x1"));
                else if (addstr.ToIntDef(-1) < 0)
                    sb.Append(addstr);
                else if (pad <= 0)
                    sb.Append(addstr.ToIntDef(0).ToString());
                else
                    sb.Append(string.Format("{0:D" + pad.ToString() + "}", addstr.ToIntDef(0)));
            };
            // Example: with code "20240305…", the url "a%y/%2m/%d" becomes "a2024/03/5", because
            // %2m pads 3 to two digits and %d writes 5 without padding.
            while (pos < url.Length)
            {
                // A % that is the last character cannot start a code, so it is copied as plain
                // text.
                if (url.Substring(pos, 1) != "%" || pos + 1 == max)
                {
                    sb.Append(url.Substring(pos, 1));
                    pos++;
                    continue;
                }
                pos++;
                // The width is reset for each code so that an earlier width does not carry over.
                pad = 0;
                // A single digit right after % sets the zero-padding width for a decimal field. It
                // has no effect on hex output or on non-numeric text, which is copied as it
                // stands. A digit that ends url is copied as text, like an unknown letter.
                if (pos + 1 < max && url.Substring(pos, 1).ToIntDef(-1) >= 0)
                {
                    pad = url.Substring(pos, 1).ToIntDef(0);
                    pos++;
                }
                switch (url.Substring(pos, 1))
                {
                    case "%": sb.Append("%"); break;
                    // y writes the four-digit year field and Y the two characters after its first
                    // two.
                    case "y": acta(code.Substring(0, 4), false); break;
                    case "Y": acta(code.Substring(2, 2), false); break;
                    case "M": case "m": acta(code.Substring(4, 2), false); break;
                    case "D": case "d": acta(code.Substring(6, 2), false); break;
                    case "j": acta(code.Substring(8, 2), false); break;
                    case "J": acta(code.Substring(8, 2), true); break;
                    case "k": acta(code.Substring(10, 2), false); break;
                    case "K": acta(code.Substring(10, 2), true); break;
                    case "h": acta(code.Substring(12, 2), false); break;
                    case "H": acta(code.Substring(12, 2), true); break;
                    case "r": acta(code.Substring(14, 2), false); break;
                    case "R": acta(code.Substring(14, 2), true); break;
                    // For an unknown letter, pos is not advanced. The % and any width digit are
                    // dropped, and the letter is then copied as plain text on the next pass.
                    default: continue;
                }
                // Moves past the code letter that was just handled.
                pos++;
            }
            url = sb.ToString();
        }
    }
}
