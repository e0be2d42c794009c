/*
 * Lists three path slash styles, with fixed values zero through two.
 */
namespace NiceIO
{
	public enum SlashMode
	{
		Native = 0,
		Forward = 1,
		Backward = 2
	}
}
