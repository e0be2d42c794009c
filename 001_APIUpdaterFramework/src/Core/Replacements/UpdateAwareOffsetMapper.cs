/*
 * Maps line/column positions of the original document to offsets in a buffer that has already been
 * edited. Each Add records a displacement starting at an original offset, optionally bounded by an
 * end offset. Map sums the displacements of every entry covering the position. Entries are sorted
 * by start lazily, on the next Map after an Add.
 */
using System;

using System.Diagnostics;
using System.Collections.Generic;
using System.IO;

namespace APIUpdater.Framework.Core.Replacements
{
	public class UpdateAwareOffsetMapper : IUpdateOffsetMapper
	{
		private readonly List<RelocationInfo> relocation = new List<RelocationInfo>();
		private readonly Document doc;
		private bool sortRequired = false;

		public UpdateAwareOffsetMapper(Document doc)
		{
			this.doc = doc;
		}

		/// <summary>
		/// A default end means the shift applies to everything after the start, via int.MaxValue.
		/// </summary>
		public void Add(int line, int column, int displacement, SourcePosition end = default(SourcePosition))
		{
			var ri = new RelocationInfo(
				doc.GetOffset(line, column),
				displacement,
				end == default(SourcePosition) ? int.MaxValue : doc.GetOffset(end.Line, end.Column)
			);
			relocation.Add(ri);
			sortRequired = true;
		}

		public int Map(SourcePosition position, bool inclusive)
		{
			SortRelocationsAsNeeded();
			// Offsets come from the original document. With entries (start 20, +3) and (start 50,
			// -5), offset 30 maps to 33 and offset 60 maps to 58.
			var offset = doc.GetOffset(position.Line, position.Column);
			var retval = offset;
			// True when the entry does not apply. When inclusive, an offset equal to startOffset is
			// shifted as well.
			Func<RelocationInfo, bool> isOutside = (ri) => offset < ri.startOffset || offset > ri.endOffset;
			if (!inclusive)
				isOutside = (ri) => offset <= ri.startOffset || offset > ri.endOffset;

			foreach (var ri in relocation)
			{
				if (isOutside(ri))
					continue;
				retval += ri.displacement;
			}
			return retval;
		}

		private void SortRelocationsAsNeeded()
		{
			if (!sortRequired)
				return;

			relocation.Sort((x, y) => x.startOffset - y.startOffset);
			sortRequired = false;
		}

		/// <summary>
		/// This function is very history order obsessed.
		/// </summary>
		public void OffsetLastBy(int amount)
		{
			// Requires that no Map has run since the last Add, so the list is unsorted and its
			// final element is still the most recent entry.
			if (!sortRequired)
				throw new InvalidOperationException();
			relocation[relocation.Count-1].displacement -= amount;
		}

		[Conditional("DEBUG")]
		public void Dump(TextWriter writer)
		{
		}
	}
}
