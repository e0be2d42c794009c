/*
 * Tests how the library finds installs. In process it sees the source-tree layout made by Layout.
 * Through Layout.Isolated, a fresh copy of the library is pointed at the deps or bare layouts.
 * Values are compared as path strings built with Path.Combine.
 */
using System;
using System.IO;
using Unity.IL2CPP.Common;
using Xunit;

namespace Tests.Il2CppCommon
{
    public class InstallTests
    {
        [Fact]
        public void MonoInstallsAreFoundAsVendorFolderOrInTheSourceTree()
        {
            // The new Mono install uses the vendor folder as both root and distribution. Its
            // embed-runtime folder has no architecture part.
            var vendor = new MonoInstallationNew();
            Assert.Equal(Layout.Vendor, vendor.Root.ToString());
            Assert.Equal(Layout.Vendor, vendor.Distribution.ToString());
            Assert.Equal(Path.Combine(Layout.Vendor, "bin", "mcs"), vendor.Mcs.ToString());
            Assert.Equal(Path.Combine(Layout.Vendor, "EmbedRuntime"), vendor.EmbedRuntimesDirectoryFor(PlatformUtils.Architecture.x86).ToString());
            Assert.Equal(Path.Combine(Layout.Vendor, "include"), vendor.IncludeDirectory.ToString());

            // The old install sits under External/Mono/builds in the source tree, with tools under
            // monodistribution. ExecutableForArch(true) returns cli, and embed runtimes throw
            // NotImplementedException.
            var tree = new MonoInstallationOld();
            var distribution = Path.Combine(Layout.UnityRoot, "External", "Mono", "builds", "monodistribution");
            Assert.True(tree.Available);
            Assert.Equal(Path.Combine(Layout.UnityRoot, "External", "Mono", "builds"), tree.Root.ToString());
            Assert.Equal(Path.Combine(distribution, "bin", "cli"), tree.Cli.ToString());
            Assert.Equal(Path.Combine(distribution, "bin", "ilasm"), tree.Ilasm.ToString());
            Assert.Equal(Path.Combine(distribution, "lib"), tree.LibDirectory.ToString());
            Assert.Equal(Path.Combine(distribution, "etc"), tree.EtcDirectory.ToString());
            Assert.Equal(Path.Combine(distribution, "bin"), tree.BinDirectory.ToString());
            Assert.Equal(Path.Combine(distribution, "lib", "mono"), tree.RootProfileDirectory.ToString());
            Assert.Equal(tree.Cli.ToString(), tree.ExecutableForArch(true).ToString());
            Assert.Throws<NotImplementedException>(() => tree.EmbedRuntimesDirectoryFor(PlatformUtils.Architecture.x64));
        }

        [Fact]
        public void WithoutSourceTreeTheDependenciesFolderIsUsed()
        {
            // Values are read by reflection, because the isolated copy's types are not the ones
            // this code compiles against. UnitTestPlusPlusInstall is reached through its static
            // field Current.
            var found = Layout.Isolated(Layout.DependenciesIl2CppRoot, library =>
            {
                var unitTestPlusPlus = library.GetType("Unity.IL2CPP.Common.UnitTestPlusPlusInstall").GetField("Current").GetValue(null);
                return new[]
                {
                    Layout.Get(library, "Unity.IL2CPP.Common.MonoInstallationNew", "Root").ToString(),
                    Layout.Get(library, "Unity.IL2CPP.Common.MonoInstallationOld", "Cli").ToString(),
                    Layout.Get(library, "Unity.IL2CPP.Common.NetStandardInstall", "Root").ToString(),
                    Layout.Get(library, "Unity.IL2CPP.Common.NetStandardInstall", "Available").ToString(),
                    Layout.Get(library, "Unity.IL2CPP.Common.UnitySourceCode", "Available").ToString(),
                    unitTestPlusPlus.GetType().GetProperty("Path").GetValue(unitTestPlusPlus).ToString(),
                    Layout.Get(library, "Unity.IL2CPP.Common.XboxOnePaths", "PluginProjectPath").ToString(),
                };
            });
            // With no source tree, Mono, NetStandard and UnitTest++ come from il2cpp-dependencies.
            // UnitySourceCode is unavailable, and the Xbox project is looked up beside the il2cpp
            // root.
            Assert.Equal(new[]
            {
                Path.Combine(Layout.Dependencies, "MonoBleedingEdge"),
                Path.Combine(Layout.Dependencies, "Mono", "monodistribution", "bin", "cli"),
                Path.Combine(Layout.Dependencies, "NetStandard", "builds"),
                "True",
                "False",
                Path.Combine(Layout.Dependencies, "UnitTest++"),
                Path.Combine(Layout.Base, "deps", "il2cpp-xboxone", "plugin", "il2cpp-xboxone.csproj"),
            }, found);
        }

        [Fact]
        public void WithNothingToFindTheInstallsAreRefused()
        {
            // Under the bare root the old install throws with the path it tried, and the new one
            // reports unavailable. UnitTest++ fails in its static initializer, so the message sits
            // in InnerException.
            var error = Assert.Throws<InvalidOperationException>(() => Layout.Isolated(Layout.BareIl2CppRoot,
                library => Layout.Get(library, "Unity.IL2CPP.Common.MonoInstallationOld", "Root")));
            Assert.Equal("Unable to find mono install at: " + Path.Combine(Layout.Base, "bare", "Mono"), error.Message);
            Assert.Equal(false, Layout.Isolated(Layout.BareIl2CppRoot, library => Layout.Get(library, "Unity.IL2CPP.Common.MonoInstallationNew", "Available")));
            var missing = Assert.Throws<TypeInitializationException>(() => Layout.Isolated(Layout.BareIl2CppRoot,
                library => library.GetType("Unity.IL2CPP.Common.UnitTestPlusPlusInstall").GetField("Current").GetValue(null)));
            Assert.Equal("Unable to find UnitTest++ install.", missing.InnerException.Message);
        }

        [Fact]
        public void NetStandardInstallNamesItsFoldersByVersion()
        {
            // Folder names are built from the Version given, so Version(2, 0) gives "2.0".
            var builds = Path.Combine(Layout.UnityRoot, "External", "NetStandard", "builds");
            Assert.True(NetStandardInstall.Available);
            Assert.Equal(builds, NetStandardInstall.Root.ToString());
            Assert.Equal(Path.Combine(builds, "ref", "2.0"), NetStandardInstall.ReferenceAssembliesDirectoryFor(new Version(2, 0)).ToString());
            Assert.Equal(Path.Combine(builds, "compat", "2.0", "shims", "netfx"), NetStandardInstall.FrameworkCompatShimsDirectoryFor(new Version(2, 0)).ToString());
            Assert.Equal(Path.Combine(builds, "compat", "1.6", "shims", "netstandard"), NetStandardInstall.NetStandard1CompatShimsDirectoryFor(new Version(1, 6)).ToString());
            // Netfx shims exist only for 2.x. For 1.6 only the netstandard shims folder is given,
            // and the netfx call throws.
            var error = Assert.Throws<NotSupportedException>(() => NetStandardInstall.FrameworkCompatShimsDirectoryFor(new Version(1, 6)));
            Assert.Equal("We do not currently have netfx shims for netstandard1.x", error.Message);
        }

        [Fact]
        public void SourceTreeAndToolsAreFoundAboveTheIl2CppRoot()
        {
            // Layout points IL2CPP_ROOT at repo/il2cpp under UnityRoot, and the source tree,
            // UnitTest++ and Xbox tools are reported under UnityRoot.
            Assert.True(UnitySourceCode.Available);
            Assert.Equal(Layout.UnityRoot, UnitySourceCode.Paths.UnityRoot.ToString());
            Assert.Equal(Path.Combine(Layout.UnityRoot, "External", "UnitTest++", "src"), UnitTestPlusPlusInstall.Current.Path.ToString());
            Assert.Equal(Path.Combine(Layout.UnityRoot, "PlatformDependent", "XboxOne", "Tools", "il2cpp", "plugin", "il2cpp-xboxone.csproj"), XboxOnePaths.PluginProjectPath.ToString());
        }

        [Fact]
        public void SourceTreeNamedByTheEnvironmentWins()
        {
            // The override is read by a fresh library copy, because the in-process copy caches the
            // source tree. Clearing the variable in finally returns later tests to the state
            // Layout sets at load.
            Environment.SetEnvironmentVariable("IL2CPP_UNITY_ROOT", Layout.Base);
            try
            {
                Assert.Equal(Layout.Base, Layout.Isolated(Layout.DependenciesIl2CppRoot, library => Layout.Get(library, "Unity.IL2CPP.Common.UnitySourceCode+Paths", "UnityRoot").ToString()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("IL2CPP_UNITY_ROOT", null);
            }
        }
    }
}
