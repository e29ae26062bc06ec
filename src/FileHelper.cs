/*
 * Holds embedded command-line tools and file helpers used while setting up a player build. Each
 * Setup method registers an action and returns its output path. The action's Run later executes in
 * the started process. FeatureExtractor checks a list of type names against the references of
 * given assemblies and writes the names it finds. FilesHelper registers copy actions through a
 * shared CopyTool and turns arbitrary strings into file names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Bee.Core;
using Bee.Tools;
using NiceIO;

namespace PlayerBuildProgramLibrary
{
    public abstract class EmbeddedCSharpCommandLineActionWithOneInputAndOneOutput : EmbeddedCSharpCommandLineAction
    {
        public NPath Setup(NPath input, NPath output)
        {
            SetupActionInvocation(new[] { input.InQuotes(), output.InQuotes() }, new[] { input }, new[] { output });
            return output;
        }

        /// <summary>
        /// Setup passes the quoted input then the quoted output, so args[0] is the input and
        /// args[1] the output.
        /// </summary>
        protected override int Run(string[] args)
        {
            return Run(args[0], args[1]);
        }

        protected abstract int Run(NPath input, NPath output);
    }

    public class FeatureExtractor : EmbeddedCSharpCommandLineAction
    {
        protected override int Run(string[] args)
        {
            // Expected arguments: feature list file, output file, assembly search directory, then
            // one or more assemblies from index 3 on. Setup always passes exactly one assembly.
            if(args.Length < 4)
                throw new ArgumentException("Usage: FeatureExtractor.exe featuresToCheck.txt featuresCheckedOutput.txt assemblySearchDirectory assembly1 [assembly2 ...]");

            var featuresToCheckFile = args[0].ToNPath();
            var featuresCheckedFile = (NPath)args[1];
            var managedAssemblies = (NPath)args[2];

            var featureNames = featuresToCheckFile.ReadAllLines();

            using(var referenceChecker = new AssemblyReferenceChecker())
            {
                referenceChecker.CollectReferences(args.Skip(3).ToArray(), managedAssemblies.ToString());

                var featuresFound = new List<string>();

                foreach (var featureName in featureNames)
                {
                    // Each line is a type name with an optional flag after a comma; for "A.B,x",
                    // only "A.B" is checked for a reference.
                    var splittedFeatureName = featureName.Split(',');
                    var featureNameWithoutPlatformOutputFlag = splittedFeatureName[0];

                    if (referenceChecker.HasReferenceToType(featureNameWithoutPlatformOutputFlag))
                    {
                        featuresFound.Add(featureNameWithoutPlatformOutputFlag);
                        // A found type with a flag prints the flag and returns -1 at once, so
                        // later lines are not checked and the output file is not written.
                        if (splittedFeatureName.Length > 1)
                        {
                            // Used to tell build scripts we found a feature with a playeroutput flag
                            Console.WriteLine(splittedFeatureName[1]);
                            return -1; // Early out: We do not check for more references in this case
                        }
                    }
                }

                featuresCheckedFile.WriteAllLines(featuresFound.ToArray());
            }
            return 0;
        }

        /// <summary>
        /// The parameter order differs from the argument order: featuresToCheckFile goes first on
        /// the command line and featuresCheckedFile second, matching what Run reads.
        /// </summary>
        public NPath Setup(NPath featuresCheckedFile, NPath featuresToCheckFile, NPath managedAssemblies, NPath assembly)
        {
            SetupActionInvocation(
                args: new[] { featuresToCheckFile.InQuotes(), featuresCheckedFile.InQuotes(), managedAssemblies.InQuotes(), assembly.InQuotes()},
                inputs: new[] { featuresToCheckFile, assembly },
                targetFiles: new[] { featuresCheckedFile});

            return featuresCheckedFile;
        }
    }

    public static class FilesHelper
    {
        private static readonly char[] InvalidFilenameChars;

        static FilesHelper()
        {
            // Path separators are added to the platform's invalid file name characters so that
            // MakeValidFileName also strips them and the result cannot name a subdirectory.
            var tmp = new List<char>();
            tmp.Add(Path.GetInvalidFileNameChars());
            tmp.Add(Path.DirectorySeparatorChar);
            tmp.Add(Path.AltDirectorySeparatorChar);
            InvalidFilenameChars = tmp.ToArray();
        }

        /// <summary>
        /// The instance is fetched again on each access.
        /// </summary>
        private static CopyTool s_CopyTool => CopyTool.Instance();

        public static NPath[] FilesIfNotEmptyOrDummy(this NPath directory, bool recurse = false, string filter = "*", string dummyFileName = "dummy.file")
        {
            var files = directory.FilesIfExists(filter, recurse: recurse);
            // For an empty or missing directory, this returns a single path to the dummy file
            // inside it; that file need not exist.
            return files.Empty() ? new[] { (NPath)$"{directory}/{dummyFileName}" } : files;
        }

        public static bool SkipMetaFiles(NPath path) => path.Extension != "meta";

        public static NPath SetupCopyFile(NPath destinationFile, NPath sourceFile) => s_CopyTool.Setup(destinationFile, sourceFile);

        public static NPath SetupCopyFileTo(NPath destinationDirectory, NPath sourceFile)
        {
            return s_CopyTool.Setup($"{destinationDirectory}/{sourceFile.FileName}", sourceFile);
        }

        public static IEnumerable<NPath> SetupCopyOfGeneratedFilesInDirectory(NPath destinationDirectory, NPath sourceDirectory, Func<NPath, bool> shouldCopy = null)
        {
            // We cannot call .Files() if the directory does not exists, so if it doesn't we return empty array
            if (sourceDirectory.DirectoryExists() == false) return Array.Empty<NPath>();

            // Through the dummy fallback, an existing but empty directory gives one copy of the
            // dummy file rather than no copies.
            return SetupCopyOf(destinationDirectory, sourceDirectory, shouldCopy, sourceDirectory.FilesIfNotEmptyOrDummy(true));
        }

        public static IEnumerable<NPath> SetupCopyOfExistingFilesInDirectory(NPath destinationDirectory, NPath sourceDirectory, Func<NPath, bool> shouldCopy = null)
        {
            // We cannot call .Files() if the directory does not exists, so if it doesn't we return empty array
            if (sourceDirectory.DirectoryExists() == false) return Array.Empty<NPath>();

            return SetupCopyOf(destinationDirectory, sourceDirectory, shouldCopy, sourceDirectory.Files(true));
        }

        private static IEnumerable<NPath> SetupCopyOf(NPath destinationDirectory, NPath sourceDirectory, Func<NPath, bool> shouldCopy, NPath[] files)
        {
            // The query is lazy, so copy actions are set up only when the caller enumerates the
            // result, and Setup is called again on each enumeration.
            var copiedFiles = files
                .Where(sourceFile => shouldCopy == null || shouldCopy(sourceFile))
                .Select(sourceFile =>
            {
                // Keeping the path relative to the source directory keeps the subdirectory layout
                // under the destination.
                var relativeFile = sourceFile.RelativeTo(sourceDirectory);
                return s_CopyTool.Setup($"{destinationDirectory}/{relativeFile}", sourceFile);
            });
            return copiedFiles;
        }

        /// <summary>
        /// Trims the string and decomposes it to FormD. It then walks text elements, drops
        /// single-character elements that are invalid file name characters, and recomposes to
        /// FormC. Example: "Café/x" becomes "Cafe"+accent, "/", "x"; the "/" is dropped and the
        /// result is "Caféx".
        /// </summary>
        public static NPath MakeValidFileName(this string unsafeFileName)
        {
            var normalizedString = unsafeFileName.Trim().Normalize(NormalizationForm.FormD);
            var stringBuilder = new System.Text.StringBuilder();

            var charEnumerator = StringInfo.GetTextElementEnumerator(normalizedString);
            while (charEnumerator.MoveNext())
            {
                var c = charEnumerator.GetTextElement();
                if (c.Length == 1 && InvalidFilenameChars.Contains(c[0]))
                {
                    continue;
                }

                // Only the first character of a text element is checked. A combining mark after a
                // base letter is in the same element and is kept, so a mark is removed only when
                // it starts an element, such as at the start of the string.
                var uc = CharUnicodeInfo.GetUnicodeCategory(c, 0);
                if (uc != UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder
                .ToString()
                .Normalize(NormalizationForm.FormC);
        }
    }
}
