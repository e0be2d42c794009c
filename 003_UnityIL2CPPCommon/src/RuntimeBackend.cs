/*
 * Names two runtime backends, LibIL2CPP and LibMono, as plain enum values.
 */
namespace Unity.IL2CPP.Common
{
	public enum RuntimeBackend
	{
		LibIL2CPP,
		LibMono
	}
}
