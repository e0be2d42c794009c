using System.Linq;
using System.IO;
using System.Text;

namespace APIUpdater.Framework.Core
{
    /// <summary>
    /// Represents a source file that may be inspected by any updater.
    /// </summary>
    public class SourceFile
    {
        /// <summary>
        /// The name of this <see cref="SourceFile"/>.
        /// </summary>
        public string FileName;

        /// <summary>
        /// The file contents.
        /// </summary>
        public string Contents;

        /// <summary>
        /// Reads a file from disk and stores the information inside a <see cref="SourceFile"/>.
        /// </summary>
        /// <returns>The newly read file.</returns>
        /// <param name="file">File.</param>
        public static SourceFile For(string file)
        {
            // Files are decoded as UTF-8, as Write encodes them, but a BOM at the start of the file
            // still overrides that choice.
            using (var sr = new StreamReader(file, Encoding.UTF8))
            {
                var content = sr.ReadToEnd();
                return new SourceFile()
                {
                    FileName = file,
                    Contents = content
                };
            }
        }

        /// <summary>
        /// Writes this <see cref="SourceFile"/> to disk.
        /// </summary>
        /// <param name="outputPath">Output path.</param>
        public void Write(string outputPath = "")
        {
            var finalPath = Path.Combine(outputPath, this.FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(finalPath)));
            // The BOM is probed on FileName, not finalPath, so that file must still exist at its
            // original path. A file with a BOM is written back with one.
            File.WriteAllText(finalPath, Contents, new UTF8Encoding(HasBOM(FileName)));
        }
        
        /// <summary>
        /// Obtains whether a file has UTF-8 BOM or not.
        /// </summary>
        /// <param name="file">Path to a file.</param>
        /// <returns>True if file has BOM, false otherwise.</returns>
        public static bool HasBOM(string file) 
        {
            // The whole file is read just to test the first bytes. A file shorter than the
            // preamble compares unequal, so it reports false.
            var bytes = File.ReadAllBytes(file);
            
            var utfBom = UTF8BOM();
            var hasBOM = bytes
                .Take(utfBom.Length)
                .SequenceEqual(utfBom);

            return hasBOM;
        }
        
        private static byte[] UTF8BOM()
        {
            return Encoding.UTF8.GetPreamble();
        }
        
        /// <summary>
        /// Gets the <see cref="FileName"/> attached to this file.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="APIUpdater.Framework.Core.SourceFile"/>.</returns>
        public override string ToString()
        {
            return FileName;
        }
    }
}
