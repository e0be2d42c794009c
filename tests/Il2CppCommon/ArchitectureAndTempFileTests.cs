/*
 * Tests equality and creation of Architecture types, and cleanup of random temporary paths.
 */
using System;
using System.IO;
using Unity.IL2CPP.Common;
using Xunit;

namespace Tests.Il2CppCommon
{
    public class ArchitectureAndTempFileTests
    {
        [Fact]
        public void ArchitecturesAreEqualByType()
        {
            Assert.Equal(IntPtr.Size == 8 ? "x64" : "x86", Architecture.OfCurrentProcess.Name);
            Assert.Equal(64, Architecture.BestThisMachineCanRun.Bits);
            // Equality goes by type, and null compares as expected on either side.
            Assert.True(Architecture.Create(typeof(ARMv7Architecture)) == new ARMv7Architecture());
            Assert.True(new x86Architecture() != new EmscriptenJavaScriptArchitecture());
            Assert.False(new x64Architecture() == null);
            Assert.True((Architecture)null == null);
            // Create refuses a type that is not an Architecture with InvalidCastException.
            Assert.Throws<InvalidCastException>(() => Architecture.Create(typeof(object)));
        }

        [Fact]
        public void TempFileDeletesWhatWasWrittenThere()
        {
            string written;
            // CreateRandom gives an unused path under the temp folder. Dispose removes a file or a
            // folder with its contents, and disposing with nothing written does not throw.
            using (var temp = TempFile.CreateRandom())
            {
                written = temp.Path.ToString();
                Assert.False(File.Exists(written));
                Assert.StartsWith(Path.GetTempPath(), written);
                File.WriteAllText(written, "data");
            }
            Assert.False(File.Exists(written));

            using (var folder = TempFile.CreateRandom())
            {
                written = folder.Path.ToString();
                Directory.CreateDirectory(Path.Combine(written, "inner"));
            }
            Assert.False(Directory.Exists(written));
            TempFile.CreateRandom().Dispose();
        }
    }
}
