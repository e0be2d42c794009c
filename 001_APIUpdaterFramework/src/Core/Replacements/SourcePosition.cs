/*
 * Line/column value type with equality, hashing and an ordering by line and then by column, used
 * for sorting updates and for offset lookups.
 */
using System;

namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Stores a line/column pair identifying a position on a character buffer.
	/// </summary>
	public struct SourcePosition : IComparable<SourcePosition>, IEquatable<SourcePosition>
	{
		private readonly int line;
		private readonly int column;

		public SourcePosition(int line, int column)
		{
			this.line = line;
			this.column = column;
		}

		public int Line
		{
			get { return line; }
		}

		public int Column
		{
			get { return column; }
		}
		
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is SourcePosition && Equals((SourcePosition)obj);
		}

		public bool Equals(SourcePosition other)
		{
			return line == other.line && column == other.column;
		}

		public static bool operator ==(SourcePosition lhs, SourcePosition rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(SourcePosition lhs, SourcePosition rhs)
		{
			return !(lhs == rhs);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Multiplies the line by 397 and XORs the column; unchecked lets the product wrap
				// instead of throwing.
				return (line * 397) ^ column;
			}
		}


		public int CompareTo(SourcePosition other)
		{
			// The sign of the difference gives the order: (3, 7) against (3, 2) gives 0 for lines,
			// then 5, so (3, 7) sorts after.
			var compared = line - other.Line;
			if (compared != 0) return compared;
			return column - other.Column;
		}

		public override string ToString()
		{
			return $"({line}, {column})";
		}
	}
}
