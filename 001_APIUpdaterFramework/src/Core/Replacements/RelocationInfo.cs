using System;

namespace APIUpdater.Framework.Core.Replacements
{
    /// <summary>
    /// Extra information about a content that was moved within the same document.
    /// </summary>
    public class RelocationInfo
    {
        public int startOffset;
        public int endOffset;
        /// <summary>
        /// Added to offsets between startOffset and endOffset to find their new place in the same
        /// document.
        /// </summary>
        public int displacement;

        /// <summary>
        /// Initializes a new instance of <see cref="RelocationInfo"/>.
        /// </summary>
        /// <param name="start">The starting offset.</param>
        /// <param name="displacement">The absolute distance between the old and new offsets.</param>
        /// <param name="end">The ending offset.</param>
        public RelocationInfo(int start, int displacement, int end)
        {
            this.startOffset = start;
            this.endOffset = end;
            this.displacement = displacement;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="RelocationInfo"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="RelocationInfo"/>.</returns>
        public override string ToString()
        {
            return string.Format("Relocation ({0} ~ {1}): {2}", startOffset, endOffset, displacement);
        }
    }
}
