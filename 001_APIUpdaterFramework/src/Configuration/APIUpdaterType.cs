using System;

namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// The updaters a rule applies to.
	/// </summary>
	[Flags]
	public enum APIUpdaterType
	{
		Scripts = 1,
		Assemblies = 2,
		All = Scripts | Assemblies
	}
}
