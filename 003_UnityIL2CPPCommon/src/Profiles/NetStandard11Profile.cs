/*
 * Fixes this netstandard profile's version at 1.1, so its Name becomes "netstandard1.1".
 */
using System;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard11Profile : NetStandard1xProfile
    {
        public NetStandard11Profile()
        {
        }

        public override Version Version { get { return new Version(1, 1); } }
    }
}
