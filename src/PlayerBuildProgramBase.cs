namespace PlayerBuildProgramLibrary
{
    public class EditorConfig
    {
        /// <summary>The .NET host that runs the build program, handed in by whoever starts it.</summary>
        public string NetCoreRunPath;
    }

    public abstract class PlayerBuildProgramBase
    {
        public EditorConfig EditorConfig { get; }

        protected PlayerBuildProgramBase(EditorConfig editorConfig) => EditorConfig = editorConfig;

        /// <summary>
        /// Called first from the build program's Main: when the first argument names one of the
        /// tools, runs it and exits; otherwise readies the Setup calls that follow.
        /// </summary>
        public void Start(string[] args, params EmbeddedCSharpCommandLineAction[] tools)
        {
            EmbeddedCSharpCommandLineAction.RunActionIfNeeded(args, tools);
            EmbeddedCSharpCommandLineAction.SetupForPlayer(this);
        }
    }
}
