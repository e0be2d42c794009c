/*
 * Describes the LegacyUnity runtime profile: the unity folder of the Mono 2.6 install, marked
 * AOT-friendly and linked at the NET_2_0_Subset API level.
 */
using System.Collections.Generic;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
    public class LegacyUnityProfile : LegacyMonoProfile
    {
	    public LegacyUnityProfile() { }

        public override string Name => "LegacyUnity";

        public override MonoInstallationBase MonoInstall => Common.MonoInstall.TwoSix;

        public override NPath ProfilePath => MonoInstall.RootProfileDirectory.Combine("unity");

        public override bool IsAotFriendly => true;

        public override string LinkerApiLevel => "NET_2_0_Subset";

        /// <summary>
        /// Replaces, rather than adds to, the NET20 define from LegacyMonoProfile, so this profile
        /// defines only UNITY.
        /// </summary>
        public override IEnumerable<string> AdditionalManagedDefines
        {
            get
            {
                yield return "UNITY";
            }
        }
    }
}
