/*
 * Pairs a source member reference with a replacement member reference and an updater target;
 * string inputs are parsed into MemberReferenceSpec values before they are stored.
 */
using APIUpdater.Framework.Util;

namespace APIUpdater.Framework.Configuration
{
	public class MemberReferenceReplacementConfig : UpdateStepConfig<MemberReferenceSpec>
	{

		public MemberReferenceReplacementConfig(MemberReferenceSpec source, MemberReferenceSpec target, APIUpdaterType updaterType) : base(source, updaterType)
		{
			Target = target;
		}

		public MemberReferenceReplacementConfig(string source, string target, APIUpdaterType updaterType) : this(source.Parse(), target.Parse() ,updaterType)
		{
		}

		/// <summary>
		/// Without an explicit updater type, the config applies to APIUpdaterType.All.
		/// </summary>
		public MemberReferenceReplacementConfig(string source, string target) : this(source, target, APIUpdaterType.All)
		{
		}

		/// <summary>
		/// Target can be set after construction, and Updated returns whatever it holds when read;
		/// subclasses may override Updated and not use it.
		/// </summary>
		public MemberReferenceSpec Target { get; set; }

		public override IEntityReference Updated
		{
			get { return Target; }
		}

		public override string ToString()
		{
			return Source + " -> " + Target + FormatDebugInformation();
		}

		public override T Accept<T> (IUpdateStepConfigVisitor<T> visitor)
		{
			return visitor.Visit (this);
		}
	}
}
