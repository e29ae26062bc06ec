using System;
using System.IO;
using System.Linq;
using NiceIO;
using PlayerBuildProgramLibrary;

/// <summary>
/// A short build program: from a features list, a player assembly and an output folder, it sets up
/// the feature extraction and the copies of the assembly's folder. Started again with
/// "--featureextractor ...", it runs that tool instead.
/// </summary>
public class ExamplePlayerBuildProgram : PlayerBuildProgramBase
{
    private ExamplePlayerBuildProgram() : base(new EditorConfig { NetCoreRunPath = "dotnet" }) { }

    public static void Main(string[] args)
    {
        if (args.Length < 3)
            throw new ArgumentException("Usage: ExamplePlayerBuildProgram featuresToCheck.txt assembly.dll outputFolder");

        var featureExtractor = new FeatureExtractor();
        new ExamplePlayerBuildProgram().Start(args, featureExtractor);

        var assembly = Path.GetFullPath(args[1]).ToNPath();
        var assemblyFolder = Path.GetDirectoryName(assembly.ToString()).ToNPath();
        var outputFolder = args[2].ToNPath();

        featureExtractor.Setup($"{outputFolder}/featuresChecked.txt", args[0].ToNPath(), assemblyFolder, assembly);
        FilesHelper.SetupCopyOfExistingFilesInDirectory(outputFolder, assemblyFolder, FilesHelper.SkipMetaFiles).ToArray();
    }
}
