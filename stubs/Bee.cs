// Stand-in for the build backend, a host program that is not rebuilt here: it keeps each action
// it is given in a list and prints it as a command line, and runs none of them.
using System;
using System.Collections.Generic;
using System.Linq;
using NiceIO;

namespace Bee.Core
{
    public record BackendAction(string ActionName, NPath[] TargetFiles, NPath[] Inputs, string Executable, string[] Arguments);

    public class Backend
    {
        public static Backend Current { get; } = new Backend();

        public List<BackendAction> Actions { get; } = new List<BackendAction>();

        public void AddAction(string actionName, NPath[] targetFiles, NPath[] inputs, string executableStringForDisplay, string[] arguments,
            bool allowUnexpectedOutput = false, Dictionary<string, string> env = null, NPath[] targetDirectories = null)
        {
            Actions.Add(new BackendAction(actionName, targetFiles, inputs, executableStringForDisplay, arguments));
            Console.WriteLine($"{actionName}: {executableStringForDisplay} {string.Join(" ", arguments)}");
        }
    }

    public static class CollectionExtensions
    {
        public static void Add<T>(this List<T> list, IEnumerable<T> items) => list.AddRange(items);

        public static bool Empty<T>(this IEnumerable<T> items) => !items.Any();
    }
}

namespace Bee.Tools
{
    using Bee.Core;

    public class CopyTool
    {
        private static readonly CopyTool s_Instance = new CopyTool();

        public static CopyTool Instance() => s_Instance;

        public NPath Setup(NPath destination, NPath source)
        {
            Backend.Current.AddAction("Copy", new[] { destination }, new[] { source }, "cp", new[] { source.InQuotes(), destination.InQuotes() });
            return destination;
        }
    }
}
