using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Unity.IL2CPP.Common.Profiles;

namespace Tests.Il2CppCommon
{
    /// <summary>
    /// Folders made on disk for the library to find. The source tree is the layout this process
    /// uses; the others are read by a fresh copy of the library, since it caches the source tree.
    /// </summary>
    static class Layout
    {
        public static readonly string Base = Path.Combine(Path.GetTempPath(), "il2cpp-tests-" + Guid.NewGuid().ToString("N"));

        // unity/build.pl, unity/repo/il2cpp (the IL2CPP root), unity/repo/MonoBleedingEdge (vendor)
        public static readonly string UnityRoot = Path.Combine(Base, "unity");
        public static readonly string Il2CppRoot = Path.Combine(UnityRoot, "repo", "il2cpp");
        public static readonly string Vendor = Path.Combine(UnityRoot, "repo", "MonoBleedingEdge");

        // deps/il2cpp and deps/il2cpp-dependencies, no source tree
        public static readonly string DependenciesIl2CppRoot = Path.Combine(Base, "deps", "il2cpp");
        public static readonly string Dependencies = Path.Combine(Base, "deps", "il2cpp-dependencies");

        // bare/il2cpp alone
        public static readonly string BareIl2CppRoot = Path.Combine(Base, "bare", "il2cpp");

        /// <summary>
        /// Runs as the test assembly loads, before any test reaches the library.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Make()
        {
            Files(UnityRoot, "build.pl", "External/Mono/builds/monodistribution/lib/mono/unity/mscorlib.dll",
                "External/NetStandard/builds/ref/2.0.0/netstandard.dll", "External/NetStandard/builds/ref/2.0.0/System.Runtime.dll",
                "External/NetStandard/builds/compat/2.0.0/shims/netfx/mscorlib.dll",
                "External/NetStandard/builds/compat/2.0.0/shims/netstandard/System.Runtime.dll");
            Files(Il2CppRoot, "LinkerDescriptors/mscorlib45.xml", "LinkerDescriptors/System45.xml", "LinkerDescriptors/mscorlib20.xml");
            Files(Vendor, "lib/mono/unityaot/mscorlib.dll", "lib/mono/unityaot/System.Xml.Linq.dll", "lib/mono/unityaot/Mono.Posix.dll",
                "lib/mono/unityaot/Facades/netstandard.dll", "lib/mono/unityaot/Facades/System.Runtime.dll");
            Files(DependenciesIl2CppRoot, "LinkerDescriptors/mscorlib45.xml");
            Files(Dependencies, "MonoBleedingEdge/monodistribution/bin/cli", "Mono/monodistribution/bin/cli",
                "NetStandard/builds/ref/2.0/netstandard.dll", "UnitTest++/UnitTest++.h");
            Files(BareIl2CppRoot, "LinkerDescriptors/mscorlib45.xml");
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Base, true);
            Environment.SetEnvironmentVariable("IL2CPP_UNITY_ROOT", null);
            Environment.SetEnvironmentVariable("IL2CPP_ROOT", Il2CppRoot);
        }

        static void Files(string root, params string[] files)
        {
            foreach (var file in files)
            {
                var path = Path.Combine(root, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "");
            }
        }

        /// <summary>
        /// Runs body against a fresh copy of the library pointed at another IL2CPP root.
        /// </summary>
        public static object Isolated(string il2CppRoot, Func<Assembly, object> body)
        {
            var context = new AssemblyLoadContext(null, true);
            Environment.SetEnvironmentVariable("IL2CPP_ROOT", il2CppRoot);
            try
            {
                return body(context.LoadFromAssemblyPath(typeof(Profile).Assembly.Location));
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            finally
            {
                Environment.SetEnvironmentVariable("IL2CPP_ROOT", Il2CppRoot);
                context.Unload();
            }
        }

        public static object Get(Assembly library, string typeName, string property)
        {
            var type = library.GetType(typeName);
            var instance = type.IsAbstract ? null : Activator.CreateInstance(type, true);
            return type.GetProperty(property).GetValue(instance);
        }
    }
}
