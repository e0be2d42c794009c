/*
 * Abstract text source that maps a line and column to an offset.
 */
namespace APIUpdater.Framework.Core.Replacements
{
    abstract public class Document
	{
		abstract public string Text { get; }

		abstract public int GetOffset(int line, int column);
	}
}
