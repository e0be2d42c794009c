/*
 * Replaces an inclusive range of the buffer with new text and records in the offset mapper how far
 * the text after the range has shifted.
 */
using System.Text;

namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Replaces a given source range.
	/// </summary>
	public class Replace : SourceUpdate
	{
		public Replace(SourceRange range, string content, object context)
			: base(range.Start, context)
		{
			End = range.End;
			Content = content;
		}

		public SourcePosition End { get; private set; }

		public string Content { get; private set; }

		public override void ApplyTo(StringBuilder buffer, IUpdateOffsetMapper mapper)
		{
			var adjustedStart = mapper.Map(Start, true);
			var adjustedEnd = mapper.Map(End, true);
			// The range is inclusive, so its length is end minus start plus one: mapped offsets 10
			// and 14 remove five characters, and a three-character Content then records a
			// displacement of -2.
			buffer.Remove(adjustedStart, (adjustedEnd - adjustedStart) + 1);
			buffer.Insert(adjustedStart, Content);

			// Replacement must offset characters following it
			mapper.Add(End.Line, End.Column, Content.Length - ((adjustedEnd - adjustedStart) + 1));
		}

		override public string ToString()
		{
			return $"Replace ({Start}:{End} = {Content})";
		}
	}
}
