/*
 * Checks how SynchronizeFile reads and writes the file at Global.HexFilePath, using a temporary
 * file per test and deleting it afterwards. ReadData(0) yields one string per line, ReadData(1)
 * yields the whole file as a single byte array, and a missing file gives an empty list.
 */
using System;
using System.Collections;
using System.IO;
using ARMS;
using Xunit;

namespace ARMS.Tests
{
    public class SynchronizeFileTests
    {
        private readonly SynchronizeFile file = new SynchronizeFile();

        [Fact]
        public void ReadDataGivesLinesOrBytesAndNothingForMissingFile()
        {
            Global.HexFilePath = Path.GetTempFileName();
            // CRLF and LF endings are mixed; both split into lines without their terminators.
            File.WriteAllText(Global.HexFilePath, "first\r\nsecond\n");
            Assert.Equal(new object[] { "first", "second" }, file.ReadData(0).ToArray());
            ArrayList bytes = file.ReadData(1);
            Assert.Single(bytes);
            Assert.Equal(File.ReadAllBytes(Global.HexFilePath), (byte[])bytes[0]);
            File.Delete(Global.HexFilePath);
            // The file was just deleted, so the read must give an empty list rather than throw.
            Assert.Empty(file.ReadData(1));
        }

        [Fact]
        public void WriteDataWritesOneLinePerKey()
        {
            Global.HexFilePath = Path.GetTempFileName();
            file.WriteData(new Hashtable { { "K1", "v" }, { "K2", "v" } }, "user", "site");
            string[] lines = File.ReadAllLines(Global.HexFilePath);
            // Sorted because Hashtable enumeration order is not defined.
            Array.Sort(lines);
            // Each line holds the date in dd-MMM-yyyy, site, key and user; the Hashtable's values
            // are not written.
            string date = DateTime.Now.ToString("dd-MMM-yyyy");
            Assert.Equal(new[] { date + ",site,K1,user", date + ",site,K2,user" }, lines);
            File.Delete(Global.HexFilePath);
        }
    }
}
