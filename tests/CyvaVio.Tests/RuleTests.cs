/*
 * Checks single rules that Form1 keeps. Two tests run a full NewSetup over a changed copy of the
 * store. The others call Form1's own steps by name with app.Call after Start(false), setting the
 * static Form1.DataPath themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace CyvaVio.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through Form1's own steps.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Conversion_RecordOfWrongLengthStopsTheRead()
        {
            string store = App.CopyStore();
            string ra = store + "RACE/RA20240407170000.txt";
            List<byte> b = File.ReadAllBytes(ra).ToList();
            // Removing the byte at index 1000 shifts every later byte, so a record no longer has
            // the length the reader expects.
            b.RemoveAt(1000);
            File.WriteAllBytes(ra, b.ToArray());
            using (App app = JobTests.NewSetup(true, store))
            {
                Assert.Contains(app.Log, l => l.Contains("データ不備 : RA (0)"));
                Assert.Contains(app.Log, l => l.Contains("データ更新 中止"));
                // The read stops before any RA data file is written.
                Assert.False(File.Exists(App.Data("RA/RA202404a.dat")));
            }
        }

        [Fact]
        public void TrackCorrection_SkipsDayWhoseRunnersDifferFromRegistered()
        {
            string store = App.CopyStore();
            // Writing "06" at offset 881 of the sample race file is what makes that day's runners
            // differ from those registered.
            App.Patch(store + "RACE/RA20240407170000.txt", 881, "06");
            using (App app = JobTests.NewSetup(true, store))
            {
                Assert.Contains(app.Log, l => l.Contains("馬場補正データ作成完了"));
                // The track-correction step still logs completion, but for the skipped day it
                // writes neither T2024.dat nor P2024.dat.
                Assert.False(File.Exists(App.Data("Time/T2024.dat")));
                Assert.False(File.Exists(App.Data("Time/P2024.dat")));
            }
        }

        [Fact]
        public void GetDataFileName_ChoosesFileByIdKeyAndKind()
        {
            using (App app = new App(false))
            {
                app.Start(false);
                Form1.DataPath = "D\\";
                Func<string, string, string, string> name = (did, code, kind) => (string)app.Call("GetDataFileName", did, code, kind);
                // Key 2024040705020611 with kind " " gives file a for 202404; the key with "45" at
                // positions 8 and 9 and kind "7" gives file b in the SE folder.
                Assert.Equal("D\\RA\\RA202404a.dat", name("RA", "2024040705020611", " "));
                Assert.Equal("D\\SE\\SE202404b.dat", name("SE", "2024040745020611", "7"));
                // Kind "1" sends SE to the fixed file SEnn.dat whatever the key.
                Assert.Equal("D\\SE\\SEnn.dat", name("SE", "2024040705020611", "1"));
                // A 1985 key falls into the all-zero file RA000000a.
                Assert.Equal("D\\RA\\RA000000a.dat", name("RA", "1985040705020611", " "));
                Assert.Equal("D\\UM\\UM00000.dat", name("UM", "1976104501", " "));
                Assert.Equal("D\\UM\\UM20205.dat", name("UM", "2020104501", " "));
                Assert.Equal("D\\HN\\HN27.dat", name("HN", "20001234567", " "));
                Assert.Equal("D\\SK\\SK20205.dat", name("SK", "2020104567", " "));
                // An id with no rule gives an empty name.
                Assert.Equal("", name("TT", "2020104567", " "));
            }
        }

        [Fact]
        public void Merge_ReplacesByDateThenKindAndDeletes()
        {
            using (App app = new App(false))
            {
                app.Start(false);
                Form1.DataPath = App.NewDir();
                string file = App.Data("RA/RA202404a.dat");
                Func<string, string, string, string> row = (kind, date, tag) => "RA2024040705020611" + kind + date + tag;
                Action<string> merge = r =>
                {
                    // Each row is passed to AddBuff and then followed by an empty row into the
                    // same buffer before the file is read.
                    object[] args = { new List<string>(), r, 0L };
                    Assert.True((bool)app.Call("AddBuff", args));
                    args[1] = "";
                    Assert.True((bool)app.Call("AddBuff", args));
                };
                // stored() returns what follows the 18-character key: kind, date and tag.
                Func<string> stored = () => File.ReadAllLines(file).First().Substring(18);

                // A row with a different key (ending 12) is stored first; it stays in the file
                // under the rows being changed.
                merge("RA2024040705020612" + "120240401x");
                merge(row("1", "20240401", "a"));
                merge(row("2", "20240401", "b"));
                // Same date, kind 2 replaces kind 1.
                Assert.Equal("220240401b", stored());
                merge(row("1", "20240401", "c"));
                merge(row("A", "20240331", "e"));
                // Neither kind 1 on the same date nor kind A on an older date replaces the stored
                // kind 2.
                Assert.Equal("220240401b", stored());
                merge(row("1", "20240402", "d"));
                // A newer date replaces the stored row whatever its kind.
                Assert.Equal("120240402d", stored());
                merge(row("A", "20240402", "g"));
                // On the same date, kind A replaces kind 1.
                Assert.Equal("A20240402g", stored());
                merge(row("0", "20240401", "f"));
                // Kind 0 with an older date does nothing.
                Assert.Equal("A20240402g", stored());
                merge(row("0", "20240402", "f"));
                // Kind 0 with the stored date deletes the row, leaving the other key's row first.
                Assert.Equal("120240401x", stored());
            }
        }

        [Fact]
        public void FromDate_KeepsOnlyWellFormedLinesOfKnownDataspecs()
        {
            using (App app = new App(false))
            {
                app.Start(false);
                Form1.DataPath = App.NewDir();
                string file = Form1.DataPath + "in.dat";
                // Kept: the well-formed RACE line. Dropped: DIFN (one digit short), YSCH (a letter
                // in its date) and ABCD (an unknown dataspec). BLDN has a letter as its kind.
                File.WriteAllLines(file, new[] { "RACE120240101000000", "DIFN12024010100000", "YSCH12024010x000000",
                    "ABCD120240101000000", "BLDNx20240102030405" }, Encoding.UTF8);
                app.Call("LoadFromDate", file);
                // SaveFromDate(false) returns true and writes Fromdate.dat into DataPath.
                Assert.True((bool)app.Call("SaveFromDate", false));
                // BLDN is kept with its kind rewritten as 0.
                Assert.Equal(new[] { "RACE120240101000000", "BLDN020240102030405" }, File.ReadAllLines(Form1.DataPath + "Fromdate.dat"));
            }
        }
    }
}
