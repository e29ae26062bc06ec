/*
 * Checks the FilesHelper copy setups by reading the Copy actions they register on Backend.Current,
 * along with two string helpers. Because that action list is static and shared, test
 * parallelization is turned off for the assembly, and each test copies into its own new temp
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bee.Core;
using NiceIO;
using PlayerBuildProgramLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HelperTests
{
    private static string NewFolder() => Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Keeps the Copy actions whose first target lies under the given folder, formats them as
    /// "source -&gt; target" and sorts them, so actions from other tests and registration order
    /// don't matter.
    /// </summary>
    private static string[] CopiesTo(string destinationDirectory) => Backend.Current.Actions
        .Where(action => action.ActionName == "Copy" && action.TargetFiles[0].ToString().StartsWith(destinationDirectory + "/"))
        .Select(action => $"{action.Inputs[0]} -> {action.TargetFiles[0]}")
        .OrderBy(copy => copy)
        .ToArray();

    [Fact]
    public void SetupCopyFileTo_RegistersCopyIntoDirectory()
    {
        var destination = FilesHelper.SetupCopyFileTo("/out", "/in/sub/a.txt");

        // Only the file name is kept, so /in/sub/a.txt lands at /out/a.txt.
        Assert.Equal("/out/a.txt", destination.ToString());
        Assert.Equal(new[] { "/in/sub/a.txt -> /out/a.txt" }, CopiesTo("/out"));
    }

    [Fact]
    public void SetupCopyOfExistingFilesInDirectory_KeepsRelativePathsAndSkipsMetaFiles()
    {
        var source = NewFolder();
        Directory.CreateDirectory($"{source}/sub");
        File.WriteAllText($"{source}/a.txt", "");
        File.WriteAllText($"{source}/a.txt.meta", "");
        File.WriteAllText($"{source}/sub/b.txt", "");
        var destination = NewFolder();

        var copied = FilesHelper.SetupCopyOfExistingFilesInDirectory(destination, source, FilesHelper.SkipMetaFiles).ToArray();

        // a.txt.meta is skipped, which leaves a.txt and sub/b.txt with their relative paths.
        Assert.Equal(2, copied.Length);
        Assert.Equal(new[] { $"{source}/a.txt -> {destination}/a.txt", $"{source}/sub/b.txt -> {destination}/sub/b.txt" }, CopiesTo(destination));
    }

    [Fact]
    public void SetupCopyOfGeneratedFilesInDirectory_CopiesDummyForEmptyAndNothingForMissingFolder()
    {
        var empty = NewFolder();
        var destination = NewFolder();

        Assert.Empty(FilesHelper.SetupCopyOfGeneratedFilesInDirectory(destination, $"{empty}/missing").ToArray());
        FilesHelper.SetupCopyOfGeneratedFilesInDirectory(destination, empty).ToArray();

        // Only the empty folder produced a copy, of dummy.file.
        Assert.Equal(new[] { $"{empty}/dummy.file -> {destination}/dummy.file" }, CopiesTo(destination));
    }

    [Fact]
    public void MakeValidFileName_DropsInvalidCharsAndLeadingMarksAndRecomposes()
    {
        // Both spaces, the leading combining accent, '/' and '\0' are dropped, and the e followed
        // by a combining acute becomes é.
        Assert.Equal("abé", " \u0301a/b\0e\u0301 ".MakeValidFileName().ToString());
    }

    [Fact]
    public void Replace_RunsPairsInOrderOnThePreviousResult()
    {
        var pairs = new Dictionary<string, string> { ["cat"] = "dog", ["dog"] = "fox" };

        // "cat dog" becomes "dog dog" after the first pair and "fox fox" after the second.
        Assert.Equal("fox fox", "cat dog".Replace(pairs));
    }
}
