using System;

namespace APIUpdater.Framework.Core.Replacements
{
    /// <summary>
    /// A range from within a source file.
    /// </summary>
    public struct SourceRange
    {
        SourcePosition start;
        SourcePosition end;

        /// <summary>
        /// Initializes a new <see cref="SourceRange"/> instance.
        /// </summary>
        /// <param name="startLine">The starting line the range.</param>
        /// <param name="startColumn">The starting character column of the range.</param>
        /// <param name="endLine">The ending line of the range.</param>
        /// <param name="endColumn">The ending character column of the range.</param>
        public SourceRange(int startLine, int startColumn, int endLine, int endColumn)
        {
            start = new SourcePosition(startLine, startColumn);
            end = new SourcePosition(endLine, endColumn);
        }

        /// <summary>
        /// Initializes a new <see cref="SourceRange"/> instance 
        /// </summary>
        /// <param name="start">The starting source position.</param>
        /// <param name="end">The ending source position.</param>
        public SourceRange(SourcePosition start, SourcePosition end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Gets the starting position of this range.
        /// </summary>
        /// <value>The start.</value>
        public SourcePosition Start
        {
            get { return this.start; }
        }

        /// <summary>
        /// Gets the ending position of this range.
        /// </summary>
        /// <value>The end.</value>
        public SourcePosition End
        {
            get { return this.end; }
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public bool IsValid
        {
            // Only the start is checked, so a range counts as valid whatever its end holds.
            get { return this.start.Line != -1 && this.start.Column != -1; }
        }

        /// <summary>
        /// Gets the singleton instance of an invalid <see cref="SourceRange"/>.
        /// </summary>
        /// <value>The invalid range.</value>
        public static SourceRange InvalidRange
        {
            // A new value is built on every access. Because this is a struct, that is a plain
            // copy.
            get { return new SourceRange(-1, -1, -1, -1); }
        }

        /// <summary>
        /// Gets a <see cref="System.String"/> that represents the current <see cref="SourceRange"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="SourceRange"/>.</returns>
        public override string ToString()
        {
            return String.Format("[{0}, {1}]", start, end);
        }
    }
}
