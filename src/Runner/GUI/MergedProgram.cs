/*
 * Starts the WPF application from an entry point that first lets the process load dependent
 * assemblies embedded as manifest resources of the executable. Each one is loaded from its bytes
 * once and then served from a cache.
 */
using System.IO;
namespace Runner.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    public class MergedProgram
    {
        private static Dictionary<string, Assembly> _libs = new Dictionary<string, Assembly>();

        /// <summary>
        /// WPF needs the main thread in a single-threaded apartment.
        /// </summary>
        [STAThread()]
        public static void Main()
        {
            // This is hooked before App.Main, so the first use of an embedded library already
            // finds the resolver.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnResolveAssembly);
            App.Main();
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = new AssemblyName(args.Name);

            string path = assemblyName.Name + ".dll";
            // Satellite assemblies are looked up under their culture: a library named Lib with
            // culture fr maps to the resource fr\Lib.dll.
            if (assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture) == false) path = String.Format(@"{0}\{1}", assemblyName.CultureInfo, path);

            if (HasAssemblyAlreadyBeenLoaded(path)) return GetAssemblyFromDictionary(path);

            using (Stream stream = executingAssembly.GetManifestResourceStream(path))
            {
                // Returning null lets the runtime go on with its usual failure for an assembly it
                // cannot find.
                if (stream == null) return null;

                byte[] assemblyRawBytes = ReadRawAssemblyBytes(stream);
                Assembly assembly = Assembly.Load(assemblyRawBytes);

                StoreAssemblyInstanceInDictionaryForFutureReference(path, assembly);

                return assembly;
            }
        }

        private static byte[] ReadRawAssemblyBytes(Stream stream)
        {
            byte[] assemblyRawBytes = new byte[stream.Length];
            stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
            return assemblyRawBytes;
        }

        private static void StoreAssemblyInstanceInDictionaryForFutureReference(String path, Assembly assembly)
        {
            _libs[path] = assembly;
        }

        private static Assembly GetAssemblyFromDictionary(String path)
        {
            return _libs[path];
        }

        private static bool HasAssemblyAlreadyBeenLoaded(String path)
        {
            return _libs.ContainsKey(path);
        }
    }
}
