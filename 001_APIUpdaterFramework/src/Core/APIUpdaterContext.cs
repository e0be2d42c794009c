using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Log;

namespace APIUpdater.Framework.Core
{
    /// <summary>
    /// A common context that provides all the information that is related to the API Updater process.
    /// </summary>
	public class APIUpdaterContext
	{
        /// <summary>
        /// Initializes and configures a new instance of <see cref="APIUpdaterContext"/>.
        /// </summary>
		protected APIUpdaterContext(IConfigurationProvider configuration)
		{
			// Listener and State start out null. Callers must assign them.
			this.Configuration = configuration;
		}

        /// <summary>
        /// Gets or sets the log listener attached to this context.
        /// </summary>
        /// <value>The listener.</value>
		public IAPIUpdaterListener Listener { get; set; }

        /// <summary>
        /// Gets the configuration asociated with this context.
        /// </summary>
        /// <value>The configuration.</value>
		public IConfigurationProvider Configuration { get; private set; }
        
        /// <summary>
        /// Gets or sets the state associated with this context.
        /// </summary>
        /// <value>The state.</value>
        public APIUpdaterState State { get; set; }
    }
}
