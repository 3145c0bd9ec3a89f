/*
 * Tests pin the TStringList rules the merges rely on: key lookup by character position after
 * sorting, sorted insertion that keeps existing rows, and Shift_JIS file round-trips.
 */
using System;
using System.IO;
using System.Text;
using VALTETRA.myClass;
using Xunit;

namespace CyvaVio.Tests
{
    /// <summary>
    /// The list rules the merges rest on.
    /// </summary>
    public class TStringListTests
    {
        [Fact]
        public void IndexOf_FindsFirstRowWithKeyAtPosition()
        {
            TStringList l = new TStringList(new[] { "SE2024B02", "SE2024A03", "SE2024A01", "SE2023A01" });
            l.Sort();
            // Sorted order is SE2023A01, SE2024A01, SE2024A03, SE2024B02, so "2024A" at position 2
            // first matches index 1.
            Assert.Equal(1, l.IndexOf("2024A", 2));
            Assert.Equal(-1, l.IndexOf("2025", 2));
        }

        [Fact]
        public void Insert_RefusesShortRowsKeepsStoredRowAndOrder()
        {
            TStringList l = new TStringList();
            // The row is shorter than position 16, so it is refused with -2.
            Assert.Equal(-2, l.Insert("RA12", 16, 2));
            Assert.Equal(-1, l.Insert("RA2024B", 5, 2));
            Assert.Equal(-1, l.Insert("RA2023A", 5, 2));
            Assert.Equal(-1, l.Insert("RA2024A", 5, 2));
            Assert.Equal(1, l.Insert("RA2024Ax", 5, 2));
            Assert.Equal(new[] { "RA2023A", "RA2024A", "RA2024B" }, l.list);
        }

        [Fact]
        public void Files_RoundTripShiftJisAndMissingFileIsEmpty()
        {
            string file = Path.GetTempFileName();
            TStringList l = new TStringList(new[] { "RA馬トモ", "2" });
            Assert.True(l.SaveToFile(file, null));
            // A null encoding writes Shift_JIS with a newline after every row, the last included.
            Assert.Equal(Encoding.GetEncoding("Shift_JIS").GetBytes("RA馬トモ" + Environment.NewLine + "2" + Environment.NewLine), File.ReadAllBytes(file));
            Assert.Equal(new[] { "RA馬トモ", "2" }, new TStringList(file, null).list);

            File.Delete(file);
            // A missing file still loads successfully but clears the list.
            Assert.True(l.LoadFromFile(file, null));
            Assert.Empty(l.list);
            Assert.False(l.SaveToFile(file + "/x/y", null));
        }
    }
}
