using System;
using System.IO;

/// <summary>
/// A fresh copy of the program's sample data in a temporary folder, so that every test starts from
/// the same geodatabases.
/// </summary>
internal static class TestData
{
    internal static readonly string RepositoryRoot = FindRoot();

    internal static string Copy()
    {
        string target = Path.Combine(Path.GetTempPath(), "fgdb-" + Guid.NewGuid().ToString("N"));
        CopyFolder(Path.Combine(RepositoryRoot, "FileGDBProviderTest", "data"), target);
        return target;
    }

    private static void CopyFolder(string source, string target)
    {
        Directory.CreateDirectory(target);
        foreach (string file in Directory.GetFiles(source))
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        foreach (string folder in Directory.GetDirectories(source))
            CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
    }

    private static string FindRoot()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "FileGDBProviderTest", "data")))
            folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
        return folder;
    }
}
