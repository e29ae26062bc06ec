/*
 * Checks that Setup calls on the build tools register the expected actions with the build backend,
 * and that a one-input-one-output tool run from its command line receives the paths its Setup
 * registered. Every test reads the last entry of Backend.Current.Actions, a static list shared by
 * all tests, so the assembly runs tests one at a time.
 */
using System.Linq;
using Bee.Core;
using NiceIO;
using PlayerBuildProgramLibrary;
using Xunit;

public class BuildProgramTests
{
    private class TestBuildProgram : PlayerBuildProgramBase
    {
        public TestBuildProgram() : base(new EditorConfig { NetCoreRunPath = "/host/dotnet" }) { }
    }

    private class CopyText : EmbeddedCSharpCommandLineActionWithOneInputAndOneOutput
    {
        public NPath[] RunWith;

        public int RunCommandLine(string[] args) => Run(args);

        protected override int Run(NPath input, NPath output)
        {
            RunWith = new[] { input, output };
            return 0;
        }
    }

    private static readonly string EntryAssembly = typeof(TestBuildProgram).Assembly.Location;

    /// <summary>
    /// Each test first calls Start with "build", which names no tool, so Start readies the Setup
    /// calls instead of running a tool and exiting.
    /// </summary>
    public BuildProgramTests() => new TestBuildProgram().Start(new[] { "build" }, new FeatureExtractor());

    [Fact]
    public void FeatureExtractorSetup_RegistersActionThatRunsTheEntryAssembly()
    {
        var result = new FeatureExtractor().Setup("/out/checked.txt", "/in/features.txt", "/in", "/in/player.dll");

        var action = Backend.Current.Actions.Last();
        Assert.Equal("/out/checked.txt", result.ToString());
        Assert.Equal("\"/host/dotnet\"", action.Executable);
        // The command line puts the features file before the output file, the reverse of the order
        // of Setup's first two parameters.
        Assert.Equal(new[] { $"\"{EntryAssembly}\"", "--featureextractor", "\"/in/features.txt\"", "\"/out/checked.txt\"", "\"/in\"", "\"/in/player.dll\"" }, action.Arguments);
        Assert.Equal(new[] { EntryAssembly, "/in/features.txt", "/in/player.dll" }, action.Inputs.Select(input => input.ToString()));
        Assert.Equal(new[] { "/out/checked.txt" }, action.TargetFiles.Select(target => target.ToString()));
    }

    [Fact]
    public void OneInputOneOutputTool_RunsWithThePathsItsSetupRegistered()
    {
        var tool = new CopyText();
        tool.Setup("/in/a.txt", "/out/b.txt");

        var arguments = Backend.Current.Actions.Last().Arguments;
        // Skip(1) drops the quoted entry assembly, and the tool's flag is expected as
        // "--copytext".
        Assert.Equal(new[] { "--copytext", "\"/in/a.txt\"", "\"/out/b.txt\"" }, arguments.Skip(1));
        // The shell strips the quotes before the tool sees its arguments.
        Assert.Equal(0, tool.RunCommandLine(arguments.Skip(2).Select(argument => argument.Trim('"')).ToArray()));
        Assert.Equal(new[] { "/in/a.txt", "/out/b.txt" }, tool.RunWith.Select(path => path.ToString()));
    }
}
