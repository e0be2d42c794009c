/*
 * Describes the 4.5 runtime profile: its name, its profile directory "4.5" under
 * MonoInstall.RootProfileDirectory, that it is not AOT-friendly, its linker API level, and one
 * extra C++ define and one extra managed define.
 */
using System.Collections.Generic;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
    public class Net45Profile : RuntimeProfile
    {
        public Net45Profile()
        {
        }

        public override string Name
        {
            get { return "Net45"; }
        }

        public override NiceIO.NPath ProfilePath
        {
            get { return MonoInstall.RootProfileDirectory.Combine("4.5"); }
        }

        public override bool IsAotFriendly
        {
            get { return false; }
        }

        public override string LinkerApiLevel
        {
            get { return "NET_4_5"; }
        }

        public override IEnumerable<string> AdditionalCppDefines
        {
            get
            {
                yield return "NET_4_0";
            }
        }

        public override IEnumerable<string> AdditionalManagedDefines
        {
            get
            {
                yield return "NET45";
            }
        }

        public override IEnumerable<NiceIO.NPath> AdditionalLinkerDescriptorFiles
        {
            get
            {
                // Takes every linker descriptor XML whose file name ends in "45.xml" from the
                // IL2CPP LinkerDescriptors directory; if none match, the sequence is empty.
                return CommonPaths.Il2CppPath("LinkerDescriptors").ToNPath().Files("*45.xml");
            }
        }
    }
}
