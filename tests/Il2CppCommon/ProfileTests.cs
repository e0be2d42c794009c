/*
 * Checks how Profile resolves runtime and compile-time profiles by name or by type, and what each
 * profile reports about defines, compiler arguments, linker files, references and search
 * directories. Lookups are tested for ignoring case and for the exceptions they raise on empty,
 * null, unknown or wrong-kind input. Concrete file lists are then checked for the UnityAot,
 * LegacyUnity and netstandard profiles. The last test changes the process-wide MONO_PATH variable
 * and restores it afterwards, so its value cannot leak into other tests.
 */
using System;
using System.IO;
using System.Linq;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Common.Profiles;
using Xunit;

namespace Tests.Il2CppCommon
{
    public class ProfileTests
    {
        /// <summary>
        /// Root of the unityaot profile under Layout.Vendor; expected search directories and facade
        /// paths are built from it.
        /// </summary>
        static readonly string Aot = Path.Combine(Layout.Vendor, "lib", "mono", "unityaot");

        /// <summary>
        /// Reduces paths to bare file names sorted ordinally, so lists whose order the profile does
        /// not fix can be compared. Ordinal order puts uppercase before lowercase, which is why
        /// "System45.xml" is expected before "mscorlib45.xml".
        /// </summary>
        static string[] Names(System.Collections.Generic.IEnumerable<NiceIO.NPath> paths)
        {
            return paths.Select(p => Path.GetFileName(p.ToString())).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void ProfilesAreFoundByNameIgnoringCaseAndByType()
        {
            Assert.IsType<UnityAotProfile>(Profile.GetRuntimeProfile("unityaot"));
            Assert.IsType<NetStandard20Profile>(Profile.GetCompileTimeProfile("NetStandard2.0"));
            // Upper-casing each name shows lookup ignores case, and the returned Name keeps its
            // own casing, for example "UNITYAOT" gives "UnityAot".
            foreach (var name in new[] { "LegacyUnity", "Net20", "Net45", "UnityAot", "UnityJit" })
                Assert.Equal(name, Profile.GetRuntimeProfile(name.ToUpper()).Name);
            // Range(0, 7) covers netstandard1.0 through netstandard1.6.
            foreach (var minor in Enumerable.Range(0, 7))
                Assert.Equal("netstandard1." + minor, Profile.GetCompileTimeProfile("netstandard1." + minor).Name);
            Assert.Equal("Net20", Profile.GetCompileTimeProfile("net20").Name);
            Assert.Equal(Profile.Net45, Profile.GetRuntimeProfile(typeof(Net45Profile)));
            Assert.IsType<NetStandard16Profile>(Profile.GetCompileTimeProfile(typeof(NetStandard16Profile)));
        }

        [Fact]
        public void EmptyAndUnknownNamesAreRefused()
        {
            // An empty name is refused with ArgumentNullException, the same as null, not with
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => Profile.GetRuntimeProfile(""));
            Assert.Throws<ArgumentNullException>(() => Profile.GetCompileTimeProfile((string)null));
            var runtime = Assert.Throws<ArgumentException>(() => Profile.GetRuntimeProfile("netstandard2.0"));
            // The message lists the runtime profiles in lowercase and alphabetical order, and it
            // has two spaces after the first full stop.
            Assert.Equal("Unknown runtime profile : netstandard2.0.  Available profiles were : legacyunity, net20, net45, unityaot, unityjit", runtime.Message);
            var compile = Assert.Throws<ArgumentException>(() => Profile.GetCompileTimeProfile("net99"));
            Assert.Contains("netstandard1.0", compile.Message);
            // Looking up a compile-time profile type as a runtime profile fails with a cast error,
            // not an unknown-profile error.
            Assert.Throws<InvalidCastException>(() => Profile.GetRuntimeProfile(typeof(NetStandard10Profile)));
        }

        [Fact]
        public void RuntimeProfileReportsItsFactsFromTheMonoInstall()
        {
            var profile = Profile.UnityAot;
            Assert.True(profile.Available);
            Assert.True(profile.IsAotFriendly);
            Assert.Equal("NET_4_5", profile.LinkerApiLevel);
            Assert.Equal(new[] { "NET45", "UNITY_AOT" }, profile.AdditionalManagedDefines);
            Assert.Equal(new[] { "NET_4_0", "UNITY_AOT" }, profile.AdditionalCppDefines);
            Assert.Equal(new[] { "-sdk:4.6", "-langversion:6" }, profile.AdditionalMonoCSharpCompilerArguments);
            Assert.Equal(new[] { "System45.xml", "mscorlib45.xml" }, Names(profile.AdditionalLinkerDescriptorFiles));
            Assert.Equal(new[] { "System.Xml.Linq.dll", "mscorlib.dll" }, Names(profile.AllReferences));
            // Not passed through Names, so this order is part of the expectation.
            Assert.Equal(new[] { "mscorlib.dll", "System.dll", "System.Core.dll", "System.Xml.dll" }, profile.DefaultReferences.Select(p => Path.GetFileName(p.ToString())));
            Assert.Equal(Path.Combine(Aot, "Facades", "netstandard.dll"), profile.CompatibilityReferencesForNetStandard2.Single().ToString());
            Assert.Equal(new[] { "System.Runtime.dll", "netstandard.dll" }, Names(profile.CompatibilityReferencesForNetStandard1));
            Assert.Empty(profile.CompatibilityReferencesForNetFx);
            Assert.Equal(new[] { Aot, Path.Combine(Aot, "Facades") }, profile.SearchDirectories.Select(p => p.ToString()));
            // The assembly lies in the second search directory, Facades, so the lookup searches
            // beyond the first directory. A missing file gives null rather than an exception.
            Assert.Equal(Path.Combine(Aot, "Facades", "System.Runtime.dll"), profile.FindAssemblyInSearchDirectories("System.Runtime.dll").ToString());
            Assert.Null(profile.FindAssemblyInSearchDirectories("System.Missing.dll"));
            Assert.Empty(profile.AdditionalSystemCoreDllDependencies);
            // Net45 is not available with this layout, unlike UnityAot.
            Assert.False(Profile.Net45.Available);
            Assert.False(Profile.UnityJit.IsAotFriendly);
        }

        [Fact]
        public void LegacyProfilesComeFromTheOldMonoAndHaveNoFacades()
        {
            var profile = Profile.LegacyUnity;
            // Legacy profiles resolve against the Mono distribution under Layout.UnityRoot, not
            // under Layout.Vendor.
            var unity = Path.Combine(Layout.UnityRoot, "External", "Mono", "builds", "monodistribution", "lib", "mono", "unity");
            Assert.True(profile.Available);
            Assert.Equal(new[] { "UNITY" }, profile.AdditionalManagedDefines);
            Assert.Equal(new[] { "-sdk:2", "-langversion:4" }, profile.AdditionalMonoCSharpCompilerArguments);
            Assert.Equal("NET_2_0_Subset", profile.LinkerApiLevel);
            Assert.Empty(profile.AdditionalLinkerDescriptorFiles);
            Assert.Equal(new[] { unity }, profile.SearchDirectories.Select(p => p.ToString()));
            // With a single search directory and no existing MONO_PATH appended, the value is that
            // directory with no separator.
            Assert.Equal(unity, profile.GenerateMonoPathValue());
            // Each facade-related member throws for legacy profiles instead of returning an empty
            // list.
            Assert.Throws<NotSupportedException>(() => profile.FacadesPath);
            Assert.Throws<NotSupportedException>(() => profile.CompatibilityReferencesForNetStandard2);
            Assert.Throws<NotSupportedException>(() => profile.CompatibilityReferencesForNetStandard1);
            Assert.Equal(new[] { "NET20" }, Profile.Net20.AdditionalManagedDefines);
        }

        [Fact]
        public void NetStandardProfilesReadTheNetStandardInstall()
        {
            var ns20 = Profile.Netstandard20;
            Assert.True(ns20.Available);
            Assert.Equal("netstandard20", ns20.FileNameFriendlyName());
            Assert.Equal(new[] { "System.Runtime.dll", "netstandard.dll" }, Names(ns20.AllReferences));
            Assert.Equal(new[] { "mscorlib.dll" }, Names(ns20.CompatibilityReferencesForNetFx));
            Assert.Equal(new[] { "System.Runtime.dll" }, Names(ns20.CompatibilityReferencesForNetStandard1));
            Assert.Empty(ns20.CompatibilityReferencesForNetStandard2);
            Assert.Empty(ns20.SearchDirectories);
            // With no search directories the generated MONO_PATH is an empty string, not null.
            Assert.Equal("", ns20.GenerateMonoPathValue());
            Assert.Throws<NotSupportedException>(() => ns20.ProfilePath);
            var ns13 = Profile.Netstandard13;
            Assert.False(ns13.Available);
            Assert.Empty(ns13.CompatibilityReferencesForNetStandard1);
            // ToList forces enumeration, so the assertion holds whether the getter or the
            // iteration throws.
            Assert.Throws<NotSupportedException>(() => ns13.CompatibilityReferencesForNetFx.ToList());
            Assert.Throws<NotSupportedException>(() => ns13.CompatibilityReferencesForNetStandard2);
        }

        [Fact]
        public void MonoPathPutsTheGeneratedFoldersBeforeTheExistingOnes()
        {
            var separator = Path.PathSeparator.ToString();
            var generated = Aot + separator + Path.Combine(Aot, "Facades");
            // MONO_PATH is process-wide, so it is saved here and restored in the finally block.
            var previous = Environment.GetEnvironmentVariable("MONO_PATH");
            try
            {
                Environment.SetEnvironmentVariable("MONO_PATH", null);
                // With no existing MONO_PATH, passing true adds nothing, not even a trailing
                // separator.
                Assert.Equal(generated, Profile.UnityAot.GenerateMonoPathValue(true));
                Environment.SetEnvironmentVariable("MONO_PATH", "/existing");
                // The default argument ignores the existing value.
                Assert.Equal(generated, Profile.UnityAot.GenerateMonoPathValue());
                Assert.Equal(generated + separator + "/existing", Profile.UnityAot.GenerateMonoPathValue(true));
                // netstandard20 generates nothing, so only the existing value is returned, with no
                // leading separator.
                Assert.Equal("/existing", Profile.Netstandard20.GenerateMonoPathValue(true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_PATH", previous);
            }
        }
    }
}
