/*
 * Checks that export writes the captured frames either grouped by identifier or in the order they
 * arrived.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace CanMonitor.Tests
{
    /// <summary>
    /// The "ui" collection makes xUnit run these tests one after another, never in parallel, while
    /// the monitor keeps static state.
    /// </summary>
    [Collection("ui")]
    public class ExportTests
    {
        [Fact]
        public void Export_writes_the_capture_by_ID_or_in_arrival_order()
        {
            Form_maitre f = Monitor.Open(true, "x", 0, 6, Program.Interface.GODIAG_J2534);
            foreach (string line in new[] { "7E8 03 41 0D 00", "123 01", "7E8 03 41 0D 01" })
                Monitor.Call(f, "ajoute_message", new ELM_MSG(line, (uint)line.Length));
            string path = Path.GetTempFileName();

            Form_Export.Ecrire_fichier(path, true);
            // Grouped form: an "ID;count" line, then "length;frame" for each frame of that ID.
            // Here 15 is the length of "7E8 03 41 0D 00".
            Assert.Equal(new[] { "7E8;2", "15;7E8 03 41 0D 00", "15;7E8 03 41 0D 01", "123;1", "6;123 01" }, File.ReadAllLines(path));
            Form_Export.Ecrire_fichier(path, false);
            Assert.Equal(new[] { "15;7E8 03 41 0D 00", "6;123 01", "15;7E8 03 41 0D 01" }, File.ReadAllLines(path));
            File.Delete(path);
            f.Dispose();
        }
    }
}
