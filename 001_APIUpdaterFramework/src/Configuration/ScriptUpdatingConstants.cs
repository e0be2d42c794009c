/*
 * Message format strings for script updating diagnostics, a marker string, and the runtime helper
 * class name.
 */
namespace APIUpdater.Framework.Configuration
{
    public sealed class ScriptUpdatingConstants
    {
        public const string ScriptHasCompilerErrors =
            "Script '{0}' has compiler errors. This may cause some updates to not be applied as expected.";

        public const string FailedToResolveExpression =
            "Failed to resolve '{0}' expression : {1}. This may cause expected updates to not be applied.";

        /// <summary>
        /// Format arguments 2 to 4 are printed before 0 and 1, so argument order differs from
        /// display order.
        /// </summary>
        public const string OverloadResolutionFailure =
            "{2} ({3}, {4}) Could not find the best candidate for '{0}' expression (Error: {1}). This may cause expected updates to not be applied.";

        public const string ExpressionTypeNotSystemFunc =
            "{2} ({3}, {4}) Invalid delegate type ({1}) found in expression {0}. Only Func<> and Action<> delegates are supported. This may cause expected updates to not be applied.";

        public const string ObsoleteAPIMarker = "(UnityUpgradable)";

        /// <summary>
        /// A static field rather than a const, since its value comes from SimpleName's implicit
        /// conversion from the string.
        /// </summary>
        public static SimpleName RuntimeHelperClass = "UnityEngineInternal.APIUpdaterRuntimeServices";
    }
}
