/*
 * Runs the built FileGDBProviderTest.exe under mono as a separate process. It judges the program
 * by its exit code, its combined output, and the geodatabases and XML files it leaves in its data
 * folder. The data is a fresh TestData copy moved into a temporary root, which is deleted at the
 * end. Editing.gdb is reopened through the provider to check the program's edits.
 */
using System.Diagnostics;
using System.IO;
using DordeZa.Data.FileGDBClient;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// Runs the console program as run-program.sh does, in a folder holding a fresh copy of the
    /// data at C:/FileGDBProvider/data, and checks what it prints and leaves behind.
    /// </summary>
    [Fact]
    public void ProgramRunsItsEightScenarios()
    {
        string root = Path.Combine(Path.GetTempPath(), "run-" + System.Guid.NewGuid().ToString("N"));
        // Root becomes the working directory and the data sits at root/C:/FileGDBProvider/data,
        // matching where the summary says the program looks.
        Directory.CreateDirectory(Path.Combine(root, "C:", "FileGDBProvider"));
        Directory.Move(TestData.Copy(), Path.Combine(root, "C:", "FileGDBProvider", "data"));
        ProcessStartInfo start = new ProcessStartInfo("mono", '"' + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "FileGDBProviderTest.exe") + '"')
        {
            WorkingDirectory = root,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        // MONO_IOMAP=all has Mono map Windows-style paths, with backslashes and differing letter
        // case, onto the host file system.
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process program = Process.Start(start);
        string output = program.StandardOutput.ReadToEnd() + program.StandardError.ReadToEnd();
        program.WaitForExit();

        Assert.Equal(0, program.ExitCode);
        // Carriage returns are stripped so the check holds for either line ending.
        Assert.StartsWith("Table\n", output.Replace("\r", ""));
        Assert.Contains("The streets table has been created.", output);
        Assert.Contains("City name is Moncton population is 59313 and Location is <Point><X>-64.78</X><Y>46.09</Y>", output);

        string data = Path.Combine(root, "C:", "FileGDBProvider", "data");
        FileGDBConnection editing = new FileGDBConnection("database=" + Path.Combine(data, "Editing.gdb"));
        editing.Open();
        // These queries check the editing scenario: Cabazonkh is a city, Cabazon a town at the
        // given point, and Apple Valley a city.
        Assert.Equal("city", new FileGDBCommand("Select CLASS from cities where AREANAME = 'Cabazonkh'", editing).ExecuteScalar().ToString());
        Assert.Equal("town", new FileGDBCommand("Select CLASS from cities where AREANAME = 'Cabazon'", editing).ExecuteScalar().ToString());
        DordeZa.Data.GeoDataTypes.Point cabazon = (DordeZa.Data.GeoDataTypes.Point)new FileGDBCommand("Select Shape from cities where AREANAME = 'Cabazon'", editing).ExecuteScalar();
        Assert.Equal(new[] { -116.78443, 33.919902 }, new[] { cabazon.X, cabazon.Y });
        Assert.Equal("city", new FileGDBCommand("Select CLASS from cities where AREANAME = 'Apple Valley'", editing).ExecuteScalar().ToString());
        // Assert.Null expects none of the four listed cities to remain.
        Assert.Null(new FileGDBCommand("Select AREANAME from cities where AREANAME IN ('Hemet', 'San Jacinto', 'Perris', 'Lake Elsinore')", editing).ExecuteScalar());
        editing.Close();

        // Streets.def.xml must show a subtype on StreetType, an index named StreetTypeIdx, and no
        // SpeedLimit field.
        string streets = File.ReadAllText(Path.Combine(data, "TableSchema", "TableSchemaDemo.gdb", "Streets.def.xml"));
        Assert.Contains("<SubtypeFieldName>StreetType</SubtypeFieldName>", streets);
        Assert.Contains("StreetTypeIdx", streets);
        Assert.DoesNotContain("SpeedLimit", streets);
        Assert.Contains(@"\Transit\BusStops", File.ReadAllText(Path.Combine(data, "FeatureDatasets", "FeatureDatasets.gdb", "BusStops.def.xml")));
        Assert.Contains("<MaxValue xsi:type=\"xs:int\">20</MaxValue>", File.ReadAllText(Path.Combine(data, "domains.gdb", "MedianType.domain.xml")));
        Assert.Contains("esriMPTSumValues", File.ReadAllText(Path.Combine(data, "domains.gdb", "SpeedLimit.domain.xml")));
        Directory.Delete(root, true);
    }
}
