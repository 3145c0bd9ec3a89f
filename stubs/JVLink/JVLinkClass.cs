// Stand-in for JV-Link, the COM server of a paid horse-racing data service (its COM wrapper is
// src/JVDTLabLib/jvlink_comf.cs, which Mono cannot load). It has the wrapper's signatures and only
// the members Form1 calls, and serves records from a local store instead of the service: the
// folder named by JVLINK_STORE, one sub-folder per dataspec, each file holding raw records one per
// line in Shift_JIS, named by its two-character record id and 14-digit timestamp
// (RA20240407170000.txt). The subscription stays in force: without it JVOpen refuses with -303,
// and no service key is ever stored. Like JV-Link, it refuses a JVOpen before JVClose (-202).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace JVDTLabLib
{
    public class JVLinkClass
    {
        /// <summary>
        /// Whether a Data Lab. subscription is in force. Only a test's own call sets it.
        /// </summary>
        public static bool Subscribed = false;

        private static readonly Encoding sjis = Encoding.GetEncoding("Shift_JIS");

        private bool inited;
        private bool opened;
        private List<string> files = new List<string>();
        private int fileIndex;
        private string[] lines;
        private int lineIndex;

        public string m_JVLinkVersion { get { return "0490"; } }

        public string m_servicekey { get { return ""; } }

        public int JVInit(string sid)
        {
            if (string.IsNullOrEmpty(sid))
                return -101;
            inited = true;
            return 0;
        }

        /// <summary>
        /// The settings dialog of the real JV-Link is not rebuilt.
        /// </summary>
        public int JVSetUIProperties()
        {
            return 0;
        }

        public int JVOpen(string dataspec, string fromdate, int option, ref int readcount, ref int downloadcount, out string lastfiletimestamp)
        {
            lastfiletimestamp = "";
            if (!inited)
                return -201;
            if (opened)
                return -202;
            if (!Subscribed)
                return -303;
            if (dataspec == null || !Regex.IsMatch(dataspec, "^([A-Z0-9]{4})+$"))
                return -111;
            Match m = Regex.Match(fromdate ?? "", @"^(\d{14})(?:-(\d{14}))?$");
            if (!m.Success)
                return -112;
            if (option < 1 || option > 4)
                return -115;

            string from = m.Groups[1].Value;
            string to = m.Groups[2].Success ? m.Groups[2].Value : null;
            string store = Environment.GetEnvironmentVariable("JVLINK_STORE") ?? "";
            List<string> found = new List<string>();
            for (int i = 0; i < dataspec.Length; i += 4)
            {
                string dir = Path.Combine(store, dataspec.Substring(i, 4));
                if (!Directory.Exists(dir))
                    continue;
                foreach (string f in Directory.GetFiles(dir))
                {
                    string stamp = Stamp(f);
                    if (stamp == null)
                        continue;
                    if (to == null ? string.CompareOrdinal(stamp, from) > 0
                        : string.CompareOrdinal(stamp, from) >= 0 && string.CompareOrdinal(stamp, to) <= 0)
                        found.Add(f);
                }
            }
            if (found.Count == 0)
                return -1;

            files = found.OrderBy(f => Stamp(f), StringComparer.Ordinal).ThenBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToList();
            fileIndex = 0;
            lines = null;
            opened = true;
            readcount = files.Count;
            downloadcount = files.Count;
            lastfiletimestamp = Stamp(files[files.Count - 1]);
            return 0;
        }

        //ファイル名のタイムスタンプ（id 2文字の後の14桁）
        private static string Stamp(string path)
        {
            Match m = Regex.Match(Path.GetFileName(path), @"^[A-Z0-9]{2}(\d{14})");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// Every file is local, so all of them count as downloaded.
        /// </summary>
        public int JVStatus()
        {
            if (!inited)
                return -201;
            if (!opened)
                return -203;
            return files.Count;
        }

        public int JVRead(out string buff, out int size, out string filename)
        {
            buff = "";
            size = 0;
            filename = "";
            if (!inited)
                return -201;
            if (!opened)
                return -203;
            if (fileIndex >= files.Count)
                return 0;

            filename = Path.GetFileName(files[fileIndex]);
            if (lines == null)
            {
                lines = File.ReadAllLines(files[fileIndex], sjis);
                lineIndex = 0;
            }
            if (lineIndex >= lines.Length)
            {
                fileIndex++;
                lines = null;
                return -1;
            }
            buff = lines[lineIndex++] + "\r\n";
            size = sjis.GetByteCount(buff);
            return size;
        }

        /// <summary>
        /// Skips the rest of the current file; no -1 is returned for it.
        /// </summary>
        public void JVSkip()
        {
            if (opened && fileIndex < files.Count)
            {
                fileIndex++;
                lines = null;
            }
        }

        public int JVClose()
        {
            opened = false;
            files = new List<string>();
            lines = null;
            return 0;
        }

        public int JVFiledelete(string filename)
        {
            string store = Environment.GetEnvironmentVariable("JVLINK_STORE") ?? "";
            if (Directory.Exists(store))
            {
                foreach (string f in Directory.GetFiles(store, filename, SearchOption.AllDirectories))
                    File.Delete(f);
            }
            return 0;
        }
    }
}
