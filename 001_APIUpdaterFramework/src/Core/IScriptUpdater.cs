using System.Collections.Generic;

namespace APIUpdater.Framework.Core
{
    /// <summary>
    /// Updates source files.
    /// </summary>
    public interface IScriptUpdater
    {
        IEnumerable<SourceFile> Update(SourceFile[] inputs, UpdaterParameters parameters);
    }

    /// <summary>
    /// The state an updater keeps in its <see cref="APIUpdaterContext"/>.
    /// </summary>
    public class APIUpdaterState
    {
    }
}
