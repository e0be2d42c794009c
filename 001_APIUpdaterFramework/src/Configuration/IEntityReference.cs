namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// A type or member reference that an update rule names.
	/// </summary>
	public interface IEntityReference
	{
		bool Matches(IEntityReference other);
	}
}
