using System;
using NiceIO;

namespace Unity.IL2CPP.Common
{
    /// <summary>
    /// The IL2CPP root is the folder holding LinkerDescriptors: IL2CPP_ROOT when set, else the
    /// nearest such folder above this program. Null where none is found.
    /// </summary>
    public static class CommonPaths
    {
        public static NPath Il2CppRoot
        {
            get
            {
                var il2CppRootFromEnvVar = Environment.GetEnvironmentVariable("IL2CPP_ROOT");
                if (!string.IsNullOrEmpty(il2CppRootFromEnvVar))
                    return il2CppRootFromEnvVar.ToNPath();
                return AppContext.BaseDirectory.ToNPath().ParentContaining("LinkerDescriptors");
            }
        }

        public static string Il2CppPath(string path)
        {
            return Il2CppRoot.Combine(path).ToString();
        }
    }

    /// <summary>
    /// The il2cpp-dependencies folder beside the IL2CPP root: a folder per Mono install,
    /// NetStandard/builds and UnitTest++.
    /// </summary>
    public static class Il2CppDependencies
    {
        public static NPath Root
        {
            get { return CommonPaths.Il2CppRoot?.Parent.Combine("il2cpp-dependencies"); }
        }

        public static bool Available
        {
            get { return Root != null && Root.DirectoryExists(); }
        }

        public static NPath MonoInstall(string installName)
        {
            return Root.Combine(installName);
        }
    }

    public static class TempDir
    {
        public static NPath Il2CppTemporaryDirectoryRoot
        {
            get { return System.IO.Path.GetTempPath().ToNPath(); }
        }
    }
}
