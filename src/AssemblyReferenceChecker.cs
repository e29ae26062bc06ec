using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;

namespace PlayerBuildProgramLibrary
{
    /// <summary>
    /// Collects the full names of the types that assemblies reference, read with Mono.Cecil.
    /// </summary>
    public class AssemblyReferenceChecker : IDisposable
    {
        private readonly DefaultAssemblyResolver _resolver = new DefaultAssemblyResolver();
        private readonly List<AssemblyDefinition> _assemblies = new List<AssemblyDefinition>();
        private readonly HashSet<string> _referencedTypes = new HashSet<string>();

        /// <summary>
        /// Each assembly is a path, or a file name in the search directory, where its own
        /// references are resolved too.
        /// </summary>
        public void CollectReferences(string[] assemblies, string searchDirectory)
        {
            _resolver.AddSearchDirectory(searchDirectory);
            foreach (var assembly in assemblies)
            {
                var definition = AssemblyDefinition.ReadAssembly(Path.Combine(searchDirectory, assembly), new ReaderParameters { AssemblyResolver = _resolver });
                _assemblies.Add(definition);
                foreach (var module in definition.Modules)
                    _referencedTypes.UnionWith(module.GetTypeReferences().Select(type => type.FullName));
            }
        }

        public bool HasReferenceToType(string typeName) => _referencedTypes.Contains(typeName);

        public void Dispose()
        {
            foreach (var assembly in _assemblies)
                assembly.Dispose();
            _resolver.Dispose();
        }
    }
}
