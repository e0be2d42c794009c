using System.Collections.Generic;

namespace APIUpdater.Framework.Core
{
    /// <summary>
    /// Specific API Updater parameters.
    /// </summary>
    public class UpdaterParameters
    {
        /// <summary>
        /// Initializes a new instance of <see cref="UpdaterParameters"/>.
        /// </summary>
        /// <param name="defines">A valid list of preprocessor defines.</param>
        /// <param name="references">A valid list of references</param>
        public UpdaterParameters(IEnumerable<string> defines, IEnumerable<string> references)
        {
            Defines = defines;
            References = references;
            // Features start out empty and are filled by callers.
            Features = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets a set of preprocessor defines.
        /// </summary>
        /// <value>The define list fed to the API Updater.</value>
        public IEnumerable<string> Defines { get; private set; }

        /// <summary>
        /// Gets the assembly references that are needed for parsing a given <see cref="SourceFile"/>
        /// If order to understand references properly, it's necessary to use full paths.
        /// </summary>
        /// <value>The list of assembly references needed to compile a given source file.</value>
        public IEnumerable<string> References { get; private set; }

        /// <summary>
        /// Gets a dictionary of features. 
        /// </summary>
        /// <value>The features.</value>
        public IDictionary<string, string> Features { get; private set; }
    }
}
