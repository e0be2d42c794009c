/*
 * Names two garbage collectors, BDWGC and SGEN, as plain enum values.
 */
namespace Unity.IL2CPP.Common
{
	public enum RuntimeGC
	{
		BDWGC,
		SGEN
	}
}
