/*
 * Abstract base for update step configs keyed by a TypeReferenceSpec; each of its four
 * constructors just forwards a string or spec source, with or without an updater type, to
 * UpdateStepConfig.
 */
namespace APIUpdater.Framework.Configuration
{
    public abstract class AbstractTypeBasedUpdateConfig : UpdateStepConfig<TypeReferenceSpec>
    {
        public AbstractTypeBasedUpdateConfig(string source, APIUpdaterType updaterType) : base(source, updaterType) {}
        public AbstractTypeBasedUpdateConfig(TypeReferenceSpec source) : base(source) {}
        public AbstractTypeBasedUpdateConfig(TypeReferenceSpec source, APIUpdaterType updaterType) : base(source, updaterType) {}
        public AbstractTypeBasedUpdateConfig(string source) : base(source) {}
    }
}
