// VelvoLix.ReportBuilderLibsLoader (the product maker's own library, absent from the repo): loads
// the report viewer's native SqlServerTypes libraries for the process's architecture.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace VelvoLix.ReportBuilderLibsLoader.SqlServerTypes
{
    public static class Utilities
    {
        /// <summary>
        /// Loads every native library of SqlServerTypes\x64 (or \x86 in a 32-bit process) under the
        /// given folder, in name order; a library that cannot be loaded throws. Nothing is loaded
        /// when the folder is not there.
        /// </summary>
        public static void LoadNativeAssemblies(string rootApplicationPath)
        {
            var folder = Path.Combine(rootApplicationPath, "SqlServerTypes", Environment.Is64BitProcess ? "x64" : "x86");
            if (!Directory.Exists(folder))
                return;

            foreach (var library in Directory.GetFiles(folder, "*.dll").OrderBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase))
                NativeLibrary.Load(library);
        }
    }
}
