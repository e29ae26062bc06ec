/*
 * Runs the example build program as a child dotnet process in feature-extractor mode and checks
 * its exit code, its standard output and the file it writes. Extract writes the requested lines to
 * a new features file and has the library assembly scanned for them.
 */
using System.Diagnostics;
using System.IO;
using PlayerBuildProgramLibrary;
using Xunit;

/// <summary>
/// Runs the example build program as the build backend does: "dotnet example.dll --featureextractor ...".
/// </summary>
public class FeatureExtractorTests
{
    /// <summary>
    /// Created once and shared by every test, so each features file gets a random name to keep
    /// tests from overwriting each other's files.
    /// </summary>
    private static readonly string Folder = Directory.CreateTempSubdirectory().FullName;
    private static readonly string LibraryAssembly = typeof(FeatureExtractor).Assembly.Location;

    private static (int exitCode, string output, string error) RunExample(params string[] args)
    {
        var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        startInfo.ArgumentList.Add(typeof(ExamplePlayerBuildProgram).Assembly.Location);
        startInfo.ArgumentList.Add("--featureextractor");
        foreach (var arg in args)
            startInfo.ArgumentList.Add(arg);
        using var process = Process.Start(startInfo);
        // Standard output is read asynchronously while standard error is read to the end, so
        // neither pipe can fill up and stall the child before WaitForExit.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output.Result, error);
    }

    private static (int exitCode, string output, string checkedFile) Extract(params string[] features)
    {
        var featuresFile = Path.Combine(Folder, Path.GetRandomFileName());
        var checkedFile = featuresFile + ".checked";
        File.WriteAllLines(featuresFile, features);
        // The last two arguments are the library assembly's folder and its bare file name.
        var (exitCode, output, _) = RunExample(featuresFile, checkedFile, Path.GetDirectoryName(LibraryAssembly), Path.GetFileName(LibraryAssembly));
        return (exitCode, output, File.Exists(checkedFile) ? File.ReadAllText(checkedFile) : null);
    }

    [Fact]
    public void WritesOnlyTheReferencedFeatures()
    {
        var (exitCode, _, checkedFile) = Extract("System.Console", "No.Such.Type");

        Assert.Equal(0, exitCode);
        // No.Such.Type is dropped, and only the referenced line is written, ending in a newline.
        Assert.Equal("System.Console\n", checkedFile);
    }

    [Fact]
    public void FoundFlaggedFeature_PrintsFlagAndExitsWithoutWriting()
    {
        var (exitCode, output, checkedFile) = Extract("System.Console,someflag");

        // A line of the form type,flag whose type is found makes the tool print the flag and exit
        // with 255.
        Assert.Equal(255, exitCode);
        Assert.Equal("someflag", output.Trim());
        Assert.Null(checkedFile);
    }

    [Fact]
    public void FewerThanFourArguments_ThrowUsage()
    {
        var (exitCode, _, error) = RunExample("features.txt", "checked.txt", Folder);

        Assert.NotEqual(0, exitCode);
        Assert.Contains("ArgumentException: Usage: FeatureExtractor.exe", error);
    }
}
