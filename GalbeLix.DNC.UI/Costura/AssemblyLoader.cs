/*
 * Supplies assemblies the runtime cannot find by loading them from this assembly's manifest
 * resources. Attach hooks AppDomain.AssemblyResolve once. ResolveAssembly first checks a cache of
 * names that already failed, then assemblies already loaded in the domain, then the name tables
 * filled by the static constructor. Resources ending in ".compressed" are inflated into memory,
 * and a matching symbol resource is loaded with the assembly when one is listed. Failed names are
 * cached under a lock, and the name tables are only read after the static constructor fills them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    internal static class AssemblyLoader
    {
        /// <summary>
        /// Guards nullCache only; the resolve handler can run on several threads at once.
        /// </summary>
        static readonly object nullCacheLock = new object();
        /// <summary>
        /// Full display names that could not be resolved; only the keys matter, since every stored
        /// value is true.
        /// </summary>
        static readonly Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Maps a lowercase assembly name, prefixed with its culture for satellite assemblies, to
        /// the manifest resource holding the assembly.
        /// </summary>
        static readonly Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Same keys as assemblyNames, but only for assemblies that also ship a symbol resource.
        /// </summary>
        static readonly Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        /// <summary>
        /// Zero until Attach first runs, then 1; it is changed only through Interlocked.
        /// </summary>
        static int isAttached;

        static string CultureToString(CultureInfo culture)
        {
            // Mapping null to "" makes a missing culture compare equal to the invariant culture,
            // whose Name is also "".
            if (culture == null)
            {
                return "";
            }

            return culture.Name;
        }

        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();

                // Only the simple name and culture are compared, ignoring case, so any loaded
                // version or public key counts as a match, and the first one found wins.
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.OrdinalIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;
            // Copies in 81920-byte chunks until Read returns 0 at the end of the source.
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        static Stream LoadStream(string fullname)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            if (fullname.EndsWith(".compressed"))
            {
                // The resource and deflate streams are disposed on leaving this block, but the
                // returned MemoryStream holds the inflated bytes independently of them.
                using (var arsStream = executingAssembly.GetManifestResourceStream(fullname))
                using (var decompressStream = new DeflateStream(arsStream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(decompressStream, memStream);
                    // Rewound so that callers read the inflated data from the start instead of
                    // from the end left by the copy.
                    memStream.Position = 0;
                    return memStream;
                }
            }
            // Uncompressed resources come back as the raw manifest stream, or null when no
            // resource has that name.
            return executingAssembly.GetManifestResourceStream(fullname);
        }

        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }
            // Null means the name is not in the table; callers treat that as "not embedded".
            return null;
        }

        static byte[] ReadStream(Stream stream)
        {
            // Sizing the buffer by Length requires a stream that knows its length, which the
            // MemoryStream from the compressed path does.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !String.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                // Only the simple name is lowercased; the culture prefix keeps its case. For
                // example, Xceed.Wpf.AvalonDock.resources with culture pt-BR becomes the key
                // "pt-BR.xceed.wpf.avalondock.resources", as listed in the table.
                assemblyName = String.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyName);
            }

            byte[] assemblyData;
            using (var stream = LoadStream(assemblyNames, assemblyName))
            {
                // Without an assembly resource there is nothing to load, so the symbol table is
                // not consulted.
                if (stream == null)
                {
                    return null;
                }
                assemblyData = ReadStream(stream);
            }

            // A null stream is allowed in a using statement, so a missing symbol resource just
            // falls through to loading without symbols.
            using (var stream = LoadStream(symbolNames, assemblyName))
            {
                if (stream != null)
                {
                    var symbolData = ReadStream(stream);
                    return Assembly.Load(assemblyData, symbolData);
                }
            }
            return Assembly.Load(assemblyData);
        }

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                // Names that failed before return immediately, so repeated requests skip the
                // domain scan and resource lookups.
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            // e.Name is the full display name, so the failure cache keys by version and culture as
            // well as the simple name.
            var requestedAssemblyName = new AssemblyName(e.Name);
            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var loadFromEmbeddedResources = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (loadFromEmbeddedResources == null)
            {
                lock (nullCacheLock)
                {
                    nullCache[e.Name] = true;
                }
                // When the request's flags are exactly Retargetable, the runtime's own
                // Assembly.Load is tried as well, and its result is returned even though the name
                // has just been cached as failed.
                if (requestedAssemblyName.Flags == AssemblyNameFlags.Retargetable)
                {
                    loadFromEmbeddedResources = Assembly.Load(requestedAssemblyName);
                }
            }

            return loadFromEmbeddedResources;
        }

        /// <summary>
        /// Fills both name tables before any resolve can run. Resource names are "costura." plus
        /// the key plus ".dll.compressed" or ".pdb.compressed".
        /// </summary>
        static AssemblyLoader()
        {
            assemblyNames.Add("de.xceed.wpf.avalondock.resources", "costura.de.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("pelvolin.data.filedatabases", "costura.pelvolin.data.filedatabases.dll.compressed");
            symbolNames.Add("pelvolin.data.filedatabases", "costura.pelvolin.data.filedatabases.pdb.compressed");
            assemblyNames.Add("galbelix.compression", "costura.galbelix.compression.dll.compressed");
            symbolNames.Add("galbelix.compression", "costura.galbelix.compression.pdb.compressed");
            assemblyNames.Add("galbelix.dnc.dncengine", "costura.galbelix.dnc.dncengine.dll.compressed");
            symbolNames.Add("galbelix.dnc.dncengine", "costura.galbelix.dnc.dncengine.pdb.compressed");
            assemblyNames.Add("entityframework", "costura.entityframework.dll.compressed");
            assemblyNames.Add("entityframework.sqlserver", "costura.entityframework.sqlserver.dll.compressed");
            assemblyNames.Add("es.xceed.wpf.avalondock.resources", "costura.es.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("fontawesome.wpf", "costura.fontawesome.wpf.dll.compressed");
            assemblyNames.Add("fr.xceed.wpf.avalondock.resources", "costura.fr.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("hu.xceed.wpf.avalondock.resources", "costura.hu.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("icsharpcode.sharpziplib", "costura.icsharpcode.sharpziplib.dll.compressed");
            assemblyNames.Add("it.xceed.wpf.avalondock.resources", "costura.it.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("lumenworks.framework.io", "costura.lumenworks.framework.io.dll.compressed");
            assemblyNames.Add("mantin.controls.wpf.notification", "costura.mantin.controls.wpf.notification.dll.compressed");
            symbolNames.Add("mantin.controls.wpf.notification", "costura.mantin.controls.wpf.notification.pdb.compressed");
            assemblyNames.Add("microsoft.hockeyapp.core45", "costura.microsoft.hockeyapp.core45.dll.compressed");
            assemblyNames.Add("microsoft.hockeyapp.kit", "costura.microsoft.hockeyapp.kit.dll.compressed");
            assemblyNames.Add("ookii.dialogs.wpf", "costura.ookii.dialogs.wpf.dll.compressed");
            assemblyNames.Add("pt-BR.xceed.wpf.avalondock.resources", "costura.pt-BR.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("ro.xceed.wpf.avalondock.resources", "costura.ro.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("ru.xceed.wpf.avalondock.resources", "costura.ru.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("sv.xceed.wpf.avalondock.resources", "costura.sv.xceed.wpf.avalondock.resources.dll.compressed");
            assemblyNames.Add("system.data.sqlite", "costura.system.data.sqlite.dll.compressed");
            assemblyNames.Add("system.data.sqlite.ef6", "costura.system.data.sqlite.ef6.dll.compressed");
            assemblyNames.Add("system.data.sqlite.linq", "costura.system.data.sqlite.linq.dll.compressed");
            assemblyNames.Add("system.valuetuple", "costura.system.valuetuple.dll.compressed");
            assemblyNames.Add("xceed.wpf.avalondock", "costura.xceed.wpf.avalondock.dll.compressed");
            assemblyNames.Add("xceed.wpf.avalondock.themes.aero", "costura.xceed.wpf.avalondock.themes.aero.dll.compressed");
            assemblyNames.Add("xceed.wpf.avalondock.themes.metro", "costura.xceed.wpf.avalondock.themes.metro.dll.compressed");
            assemblyNames.Add("xceed.wpf.avalondock.themes.vs2010", "costura.xceed.wpf.avalondock.themes.vs2010.dll.compressed");
            assemblyNames.Add("xceed.wpf.datagrid", "costura.xceed.wpf.datagrid.dll.compressed");
            assemblyNames.Add("xceed.wpf.toolkit", "costura.xceed.wpf.toolkit.dll.compressed");
            assemblyNames.Add("zh-Hans.xceed.wpf.avalondock.resources", "costura.zh-Hans.xceed.wpf.avalondock.resources.dll.compressed");
        }

        public static void Attach()
        {
            // Exchange returns the previous value, so only the first caller sees 0 and adds the
            // handler; every later call returns at once.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}
