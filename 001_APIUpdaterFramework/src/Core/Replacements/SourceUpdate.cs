/*
 * Base for buffer edits: holds the start position, an opaque context and an InclusiveRange flag
 * that defaults to true and is passed by some subclasses to the offset mapper.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Defines the basic contract for all source updates.
	/// </summary>
	public abstract class SourceUpdate
	{
		protected SourceUpdate(SourcePosition start, object context)
		{
			Start = start;
			Context = context;
			InclusiveRange = true;
		}

		public SourcePosition Start { get; set; }

		public object Context { get; set; }

		public bool InclusiveRange { get; set; }

		public abstract void ApplyTo(StringBuilder buffer, IUpdateOffsetMapper mapper);

		[Conditional("DEBUG")]
		protected void ValidateSourcePosition(SourcePosition position)
		{
			// Lines and columns are treated as 1-based; the check is compiled out unless DEBUG is
			// defined.
			if (position.Line <= 0 || position.Column <= 0)
			{
				throw new ArgumentException("SourcePosition must be greater than 0: " + position);
			}
		}
	}
}
