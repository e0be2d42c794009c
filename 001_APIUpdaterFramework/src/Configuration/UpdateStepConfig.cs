namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// One update rule: the reference it applies to, what that reference becomes, and the updaters
	/// it is meant for.
	/// </summary>
	public interface IUpdateStepConfig
	{
		IEntityReference UntypedSource { get; }
		IEntityReference Updated { get; }
		APIUpdaterType UpdaterType { get; }
		bool ForceUpdateRound { get; }
	}

	/// <summary>
	/// Where a rule was declared, when that is known.
	/// </summary>
	public interface IUpdateStepConfigDebug
	{
		string DebugInformation { get; set; }
	}

	public abstract class UpdateStepConfig<T> : IUpdateStepConfig, IUpdateStepConfigDebug where T : IEntityReference
	{
		protected UpdateStepConfig(string source) : this(source, APIUpdaterType.All)
		{
		}

		protected UpdateStepConfig(string source, APIUpdaterType updaterType) : this(ReferenceParser.Parse<T>(source), updaterType)
		{
		}

		protected UpdateStepConfig(T source) : this(source, APIUpdaterType.All)
		{
		}

		protected UpdateStepConfig(T source, APIUpdaterType updaterType)
		{
			Source = source;
			UpdaterType = updaterType;
		}

		public T Source { get; private set; }

		public IEntityReference UntypedSource { get { return Source; } }

		public APIUpdaterType UpdaterType { get; private set; }

		/// <summary>
		/// Asks for another update pass after this rule was applied.
		/// </summary>
		public bool ForceUpdateRound { get; set; }

		public string DebugInformation { get; set; }

		public abstract IEntityReference Updated { get; }

		public abstract V Accept<V>(IUpdateStepConfigVisitor<V> visitor);

		protected string FormatDebugInformation()
		{
			return DebugInformation ?? string.Empty;
		}

		public override string ToString()
		{
			return Source + " -> " + Updated + FormatDebugInformation();
		}
	}

	public interface IUpdateStepConfigVisitor<T>
	{
		T Visit(PropertyGetReplacementConfig config);
		T Visit(StringBasedMethodReplacerConfig config);
		T Visit(TypeReferenceUpdateConfig config);
		T Visit(MemberReferenceReplacementConfig config);
		T Visit(MethodRetargetConfig config);
		T Visit(MemberReferenceRemoverConfig config);
		T Visit(ImplicitlyConvertibleMemberTypeChangeConfig config);
		T Visit(MethodSignatureChangeConfig config);
		T Visit(MoveToNamespaceConfig config);
	}
}
