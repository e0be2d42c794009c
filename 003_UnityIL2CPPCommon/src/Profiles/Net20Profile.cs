/*
 * Describes the Net20 runtime profile: the 2.0 folder of the Mono 2.6 install, not AOT-friendly,
 * and linked at the NET_2_0 API level.
 */
using System.Collections.Generic;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
    public class Net20Profile : LegacyMonoProfile
    {
        public Net20Profile() { }

        public override string Name => "Net20";

        public override MonoInstallationBase MonoInstall => Common.MonoInstall.TwoSix;

        public override NPath ProfilePath => MonoInstall.RootProfileDirectory.Combine("2.0");

        public override bool IsAotFriendly => false;

        public override string LinkerApiLevel => "NET_2_0";

        /// <summary>
        /// Repeats the NET20 define that LegacyMonoProfile already returns, so the result is the
        /// same single define.
        /// </summary>
        public override IEnumerable<string> AdditionalManagedDefines
        {
            get
            {
                yield return "NET20";
            }
        }
    }
}
