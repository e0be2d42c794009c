/*
 * Fixes this netstandard profile's version at 1.5, so its Name becomes "netstandard1.5".
 */
using System;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard15Profile : NetStandard1xProfile
    {
        public NetStandard15Profile()
        {
        }

        public override Version Version { get { return new Version(1, 5); } }
    }
}
