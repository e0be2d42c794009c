using System.Diagnostics;
using System.Text;

namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Insert the text specified before the character at a given position.
	/// </summary>
	public class Insert : SourceUpdate
	{
		public Insert(SourcePosition position, string newContent, object context)
			: base(position, context)
		{
			Content = newContent;
		}

		public string Content { get; private set; }

		public override void ApplyTo(StringBuilder buffer, IUpdateOffsetMapper mapper)
		{
			// The shift is recorded at the column after Start, so the character at Start itself
			// still maps to its own offset.
			buffer.Insert(mapper.Map(Start, InclusiveRange), Content);

			// Insertion does not change offsets in already transformed area
			mapper.Add(Start.Line, Start.Column + 1, Content.Length);
		}

		[Conditional("DEBUG")]
		void ValidateOffset(IUpdateOffsetMapper mapper, int line, int column, object data)
		{
			// Only offset 0 is treated as suspicious, because the single position that may
			// legitimately map there is (1, 1).
			var offset = mapper.Map(new SourcePosition(line, column), true);
			if (offset == 0)
			{
				if (line != 1 || column != 1)
					throw new global::System.Exception($"Invalid mapping for ({line}, {column}) [{data}]");
			}
		}

		override public string ToString()
		{
			return $"Insert ({Start} -> '{Content}')";
		}
	}
}
