using System.Text;

namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Moves a range of text to a specified text position.
	/// </summary>
	public class Move : SourceUpdate
	{
		public Move(SourceRange range, SourcePosition newPosition, object context)
			: base(range.Start, context)
		{
			End = range.End;
			Target = newPosition;
		}
		
		public SourcePosition Target { get; set; }
		public SourcePosition End { get; set; }

		public override void ApplyTo(StringBuilder buffer, IUpdateOffsetMapper mapper)
		{
			var adjustedStart = mapper.Map(Start, InclusiveRange);
			var adjustedEnd = mapper.Map(End, InclusiveRange);
			var adjustedLength = (adjustedEnd - adjustedStart) + 1;
			// The text is copied before the removal, because removing it first would lose the
			// characters being moved.
			var subtext = buffer.ToString(adjustedStart, adjustedLength);
			
			buffer.Remove(adjustedStart, adjustedLength);
			
			var adjustedTarget = mapper.Map(Target, InclusiveRange);
			// In a forward move the target sits after the removed span, so its mapped offset is
			// still counted with the removed characters.
			if (IsForwardMove(adjustedStart, adjustedTarget))
			{
				// Taking away adjustedLength accounts for the removal above. For example, moving 3
				// characters from offset 10 to target offset 20 inserts them at offset 17.
				buffer.Insert(adjustedTarget - adjustedLength, subtext);
				// Source code is moved toward the end, need to compensate subsequent offsets
				mapper.Add(Target.Line, Target.Column, adjustedLength);
			}
			else
			{
				buffer.Insert(adjustedTarget, subtext);
				// offset everything again since the source code is being moved back into
				// an area that has already been computed
				mapper.Add(Target.Line, Target.Column, adjustedLength, Start);
			}
		}

		private bool IsForwardMove(int startOffset, int targetOffset)
		{
			return targetOffset > startOffset;
		}

		override public string ToString()
		{
			return $"Move ({Start}:{End} -> {Target})";
		}
	}
}
