using System.Text;

namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Removes a given source range.
	/// </summary>
	public class Remove : SourceUpdate
	{
		public Remove(SourceRange range, object context)
			: base(range.Start, context)
		{
			End = range.End;
		}

		public SourcePosition End { get; set; }

		public override void ApplyTo(StringBuilder buffer, IUpdateOffsetMapper mapper)
		{
			var adjustedStart = mapper.Map(Start, true);
			// for inclusive range End is indicating last character
			var adjustedEnd = mapper.Map(End, true);
			// End is inclusive, so a one-character range with equal start and end offsets gives a
			// length of 1.
			var adjustedLength = (adjustedEnd - adjustedStart) + 1;

			buffer.Remove(adjustedStart, adjustedLength);
			// Removal does not change offsets in already transformed area
			// If the End position is an end of line though, we need to adjust the offsets all over again! (since we've removed the new line char)
			if (mapper.Map(new SourcePosition(End.Line, End.Column + 1), true) != 0 || (End.Line == 1 && End.Column == 1))
				mapper.Add(End.Line, End.Column + 1, -adjustedLength);
		}

		public override string ToString()
		{
			return $"Remove ({Start}:{End})";
		}
	}
}
