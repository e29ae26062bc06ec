/*
 * Lets the build program run some of its own C# code as build actions by starting itself again
 * with a tool flag. SetupForPlayer must run first to store the runtime path and entry assembly,
 * which SetupActionInvocation uses to register an action that starts that assembly with "--" plus
 * the lowercased subclass name. When the build runs that action, RunActionIfNeeded matches the
 * flag, calls the subclass's Run with the remaining arguments and ends the process with its return
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bee.Core;
using Bee.Tools;
using NiceIO;

namespace PlayerBuildProgramLibrary
{
    public abstract class EmbeddedCSharpCommandLineAction
    {
        private static NPath s_NetCoreRunPath;
        private static Assembly s_EntryPointAssembly;

        protected abstract int Run(string[] args);

        private string GetCommandLineArgument() => "--" + GetType().Name.ToLower();

        /// <summary>
        /// Needs at least one argument, since args[0] is read for every tool. A match never returns
        /// because Environment.Exit ends the process; with no match, control falls through to the
        /// caller.
        /// </summary>
        internal static void RunActionIfNeeded(string[] args, params EmbeddedCSharpCommandLineAction[] tools)
        {
            foreach (var tool in tools)
            {
                if (args[0] == tool.GetCommandLineArgument())
                {
                    int returnCode = tool.Run(args.Skip(1).ToArray());
                    Environment.Exit(returnCode);
                }
            }
        }

        internal static void SetupForPlayer(PlayerBuildProgramBase playerBuildProgramBase)
        {
            s_NetCoreRunPath = playerBuildProgramBase.EditorConfig.NetCoreRunPath;
            // The assembly that holds the concrete build program is the one started again later,
            // so its location becomes the first argument of each action.
            s_EntryPointAssembly = playerBuildProgramBase.GetType().Assembly;
        }

        protected void SetupActionInvocation(IEnumerable<string> args, IEnumerable<NPath> inputs, IEnumerable<NPath> targetFiles, IEnumerable<NPath> targetDirectories = null)
        {
            var commandLineArgs = new List<string>
            {
                s_EntryPointAssembly.Location.ToNPath().InQuotes(),
                GetCommandLineArgument()
            };
            // Caller arguments follow the entry assembly path and the tool flag, so Run sees them
            // from index 0 once RunActionIfNeeded skips the flag.
            commandLineArgs.Add(args);

            Backend.Current.AddAction(
                actionName: GetType().Name,
                targetFiles: targetFiles.ToArray(),
                inputs: new[] { s_EntryPointAssembly.Location.ToNPath() }.Concat(inputs).ToArray(),
                executableStringForDisplay: s_NetCoreRunPath.InQuotes(),
                arguments: commandLineArgs.ToArray(),
                allowUnexpectedOutput: false,
                env: null,
                targetDirectories: targetDirectories?.ToArray());
        }
    }
}
