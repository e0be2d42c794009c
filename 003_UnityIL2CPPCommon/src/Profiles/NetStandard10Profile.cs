/*
 * Fixes this netstandard profile's version at 1.0, so its Name becomes "netstandard1.0".
 */
using System;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard10Profile : NetStandard1xProfile
    {
        public NetStandard10Profile()
        {
        }

        public override Version Version { get { return new Version(1, 0); } }
    }
}
