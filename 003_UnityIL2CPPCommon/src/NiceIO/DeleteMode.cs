/*
 * Names two deletion modes, Normal and Soft, as plain enum values.
 */
namespace NiceIO
{
	public enum DeleteMode
	{
		Normal,
		Soft,
	}
}
