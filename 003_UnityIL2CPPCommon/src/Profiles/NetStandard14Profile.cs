/*
 * Fixes this netstandard profile's version at 1.4, so its Name becomes "netstandard1.4".
 */
using System;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard14Profile : NetStandard1xProfile
    {
        public NetStandard14Profile()
        {
        }

        public override Version Version { get { return new Version(1, 4); } }
    }
}
