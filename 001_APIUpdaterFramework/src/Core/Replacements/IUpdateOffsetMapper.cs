namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Maps positions of the original document to offsets in the text being updated.
	/// </summary>
	public interface IUpdateOffsetMapper
	{
		int Map(SourcePosition position, bool inclusive);

		/// <summary>
		/// Shifts the offsets from the position on, up to end when one is given.
		/// </summary>
		void Add(int line, int column, int displacement, SourcePosition end = default(SourcePosition));
	}

	/// <summary>
	/// Collects text updates and applies them to a document.
	/// </summary>
	public interface IUpdateCollector<T>
	{
		string ApplyOn(Document doc, T updateId = default(T));
	}
}
