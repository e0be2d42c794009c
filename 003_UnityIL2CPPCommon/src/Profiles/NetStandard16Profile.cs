/*
 * Fixes this netstandard profile's version at 1.6, so its Name becomes "netstandard1.6".
 */
using System;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard16Profile : NetStandard1xProfile
    {
        public NetStandard16Profile()
        {
        }

        public override Version Version { get { return new Version(1, 6); } }
    }
}
