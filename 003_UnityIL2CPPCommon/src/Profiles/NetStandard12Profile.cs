/*
 * Fixes this netstandard profile's version at 1.2, so its Name becomes "netstandard1.2".
 */
using System;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard12Profile : NetStandard1xProfile
    {
        public NetStandard12Profile()
        {
        }

        public override Version Version { get { return new Version(1, 2); } }
    }
}
