using System.Collections.Generic;
using APIUpdater.Framework.Configuration;

namespace APIUpdater.Framework.Core
{
    /// <summary>
    /// General service that updates fields and methods according to a <see cref="IConfigurationProvider"/>.
    /// </summary>
    public abstract class APIUpdaterBase : IScriptUpdater
    {
        /// <summary>
        /// Initializes a new <see cref="APIUpdaterBase"/>.
        /// </summary>
        /// <param name="configurationProvider">Configuration provider.</param>
        public APIUpdaterBase(IConfigurationProvider configurationProvider)
        {
            this.Configuration = configurationProvider;
            // A null provider is tolerated here. Subclasses must then handle a null Configuration.
            if (this.Configuration != null)
                this.Configuration.Target = APIUpdaterType.Scripts;
        }

        /// <summary>
        /// Gets the <see cref="IConfigurationProvider"/> instance configured in this <see cref="APIUpdaterBase"/>.
        /// </summary>
        /// <value>The configuration.</value>
        protected IConfigurationProvider Configuration { get; private set; }

        /// <summary>
        /// Updates the provided input files using the configuration associated with this <see cref="APIUpdaterBase"/>.
        /// </summary>
        /// <returns>A sequence of <see cref="SourceFile"/> instances that were updated.</returns>
        /// <param name="inputs">Inputs.</param>
        /// <param name="parameters">Parameters.</param>
        public IEnumerable<SourceFile> Update(SourceFile[] inputs, UpdaterParameters parameters)
        {
            // A HashSet means a file changed in several passes is reported once, by reference
            // equality unless SourceFile overrides it.
            var results = new HashSet<SourceFile>();

            // The loop stops only when a pass leaves RequiresMorePasses false, so RunUpdater must
            // set it to ask for another round. A pass that always sets it never ends.
            RequiresMorePasses = true;
            while (RequiresMorePasses)
            {
                // Reset needed information
                RequiresMorePasses = false;
                // This keeps counting across calls to Update, because it is never reset.
                RequiredPasses++;

                foreach (var result in RunUpdater(inputs, parameters))
                {
                    results.Add(result);
                }
            }

            return results;
        }

        /// <summary>
        /// Gets the required passes according to the <see cref="IConfigurationProvider"/> instance used.
        /// </summary>
        /// <value>The required passes.</value>
        public int RequiredPasses { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="APIUpdaterBase"/> requires more passes.
        /// </summary>
        /// <value><c>true</c> if requires more passes; otherwise, <c>false</c>.</value>
        protected bool RequiresMorePasses { get; set; }
        
        /// <summary>
        /// Updates the provided input files using the configuration associated with this <see cref="APIUpdaterBase"/>.
        /// </summary>
        /// <returns>A sequence of <see cref="SourceFile"/> instances that were updated.</returns>
        /// <param name="inputs">Inputs.</param>
        /// <param name="parameters">Parameters.</param>
        protected abstract IEnumerable<SourceFile> RunUpdater(SourceFile[] inputs, UpdaterParameters parameters);
    }
}
