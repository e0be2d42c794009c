namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// RemovePropertyNamePrefix names an accessor method by its property, e.g. "get_Bar" as "Bar".
	/// </summary>
	public enum ReferenceParserOptions
	{
		None,
		RemovePropertyNamePrefix
	}
}
