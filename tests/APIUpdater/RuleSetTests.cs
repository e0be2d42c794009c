/*
 * Checks the built-in rule set and the rule classes that the updater steps read.
 * DefaultConfiguration.Provider keeps one list per step kind. Each rule carries a source spec and
 * an Updated spec, and Target filters some lists by updater kind. ConfigurationProvider wraps a
 * rule array, and ConfigurationProviderAggregator joins a provider with loose rules. Extension
 * methods and NamespaceChangeMixin reshape specs or resolve names against those rules.
 */
using System;
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Util;
using Mono.Cecil;
using Xunit;

namespace Tests.APIUpdater
{
    public class RuleSetTests
    {
        /// <summary>
        /// Builds a separate provider object over the built-in rules, so a test can set its Target.
        /// </summary>
        static IConfigurationProvider Defaults()
        {
            return new ConfigurationProvider(DefaultConfiguration.Provider.All.ToArray());
        }

        [Fact]
        public void BuiltInRuleSetLoadsEachStepKindInItsList()
        {
            var rules = DefaultConfiguration.Provider;
            // Rule counts per list. All is their concatenation: 34+15+1+2+25+2+0+1+0 = 80. It
            // starts with the property-getter rules and ends with the string-based method rule.
            Assert.Equal(34, rules.PropertiesToReplace.Count());
            Assert.Equal(15, rules.MemberReferencesToReplace.Count());
            Assert.Single(rules.MethodRetargets);
            Assert.Equal(2, rules.MemberReferencesToRemove.Count());
            Assert.Equal(25, rules.TypesToReplace.Count());
            Assert.Equal(2, rules.ImplicitlyConvertibleMemberTypesToChange.Count());
            Assert.Empty(rules.MethodSignatureChanges);
            Assert.Single(rules.StringBasedMethodsToReplace);
            Assert.Empty(rules.MoveToNamespace);
            Assert.Equal(80, rules.All.Count());
            Assert.IsType<PropertyGetReplacementConfig>(rules.All.First());
            Assert.IsType<StringBasedMethodReplacerConfig>(rules.All.Last());
        }

        [Fact]
        public void EachStepKindGivesItsUpdatedForm()
        {
            var rules = DefaultConfiguration.Provider;
            // For a property-getter rule, Updated is a GetComponent call whose generic argument is
            // the property type. Substring(2) drops the leading "* ".
            var getter = rules.PropertiesToReplace.Single(p => p.Source.ToString() == "* UnityEngine.Component::rigidbody");
            var getComponent = (MemberReferenceSpec)getter.Updated;
            Assert.Equal(("Rigidbody", "UnityEngine.Component::GetComponent", "Rigidbody"), (getter.PropertyType, getComponent.ToString().Substring(2), getComponent.GenericArguments.Single()));

            // The single built-in retarget rule replaces argument 0.
            Assert.Equal(0, rules.MethodRetargets.Single().ArgumentToReplace);
            var retarget = new MethodRetargetConfig("* A.Clip::Sample(B.Target, System.Single)", "* B.Target::Sample(A.Clip, System.Single)");
            Assert.Equal("* B.Target::Sample(A.Clip)", retarget.Updated.ToString());

            // With "!0,!2" over (Int32, String, Single), parameters 0 and 2 are gone from Updated.
            // Only String, index 1, is left, and the spec is still a method.
            var signature = new MethodSignatureChangeConfig("* A.B::M(System.Int32, System.String, System.Single)", "!0,!2");
            Assert.Equal("* A.B::M(System.String)", signature.Updated.ToString());
            Assert.True(((MemberReferenceSpec)signature.Updated).IsMethod);

            // The string-based rule's Updated is the generic AddComponent method, with T as its
            // type argument.
            var addComponent = (MemberReferenceSpec)rules.StringBasedMethodsToReplace.Single().Updated;
            Assert.Equal(("* UnityEngine.GameObject::AddComponent", true, "T"), (addComponent.ToString(), addComponent.IsMethod, addComponent.GenericArguments.Single()));

            var pixelWidth = rules.ImplicitlyConvertibleMemberTypesToChange.First();
            Assert.Equal("System.Int32 UnityEngine.Camera::pixelWidth", pixelWidth.Updated.ToString());
            // The new member type must convert implicitly to the old one. Int64 to Int32 is
            // refused with this message, while Int32 to Int64 is accepted and prints as "source ->
            // new type".
            var refused = Assert.Throws<ArgumentException>(() => new ImplicitlyConvertibleMemberTypeChangeConfig("System.Int32 A.B::c", typeof(long)));
            Assert.Equal("Type 'System.Int64' cannot be implicitly converted to 'System.Int32'", refused.Message);
            Assert.Equal("System.Int64 A.B::c -> System.Int32", new ImplicitlyConvertibleMemberTypeChangeConfig("System.Int64 A.B::c", typeof(int)).ToString());

            // Removal rules use the shared MemberReferenceSpec.Null as their Updated spec.
            Assert.Same(MemberReferenceSpec.Null, rules.MemberReferencesToRemove.First().Updated);

            // Updated keeps the old assembly prefix "[Old]" but takes the new namespace. Giving a
            // target assembly sets IsInDifferentAssembly, and without one it stays false.
            var move = new MoveToNamespaceConfig("[Old] A.Old.T", "A.New", "NewAssembly");
            Assert.Equal(("[Old] A.New.T", true, true), (move.Updated.ToString(), move.ForceUpdateRound, move.IsInDifferentAssembly));
            Assert.False(new MoveToNamespaceConfig("A.T", "B").IsInDifferentAssembly);
        }

        [Fact]
        public void TargetDropsTheStepsOfOtherUpdatersOnly()
        {
            var rules = Defaults();
            // With Target Scripts the member-reference list falls from 15 to 3 and the type list
            // from 25 to 5. The property list and All keep their full counts, so All is not
            // filtered.
            rules.Target = APIUpdaterType.Scripts;
            Assert.Equal(3, rules.MemberReferencesToReplace.Count());
            Assert.Equal(5, rules.TypesToReplace.Count());
            Assert.Equal(34, rules.PropertiesToReplace.Count());
            Assert.Equal(80, rules.All.Count());
        }

        [Fact]
        public void AggregatorListsTheFirstProvidersStepsFirstAndSetsBothTargets()
        {
            // The first provider's rules come first, then each loose rule in the list of its kind:
            // 25+1 types, one move, and 80+2 in All. Setting Target on the aggregator reaches the
            // first provider. The Assemblies-only extra rule is dropped along with twenty built-in
            // ones, leaving 5.
            var first = Defaults();
            var extra = new TypeReferenceUpdateConfig("A.Old", "A.New", APIUpdaterType.Assemblies);
            var both = new ConfigurationProviderAggregator(first, extra, new MoveToNamespaceConfig("A.T", "B"));
            Assert.Same(extra, both.TypesToReplace.Last());
            Assert.Equal(26, both.TypesToReplace.Count());
            Assert.Single(both.MoveToNamespace);
            Assert.Equal(82, both.All.Count());
            both.Target = APIUpdaterType.Scripts;
            Assert.Equal(APIUpdaterType.Scripts, first.Target);
            Assert.Equal(5, both.TypesToReplace.Count());
        }

        [Fact]
        public void ConfigExtensionsReadAndReshapeRules()
        {
            // HasSameParameterListAsOriginal holds only for "(*)". An explicit list, or no list at
            // all, gives false.
            Assert.True("* A.B::M(*)".Parse().HasSameParameterListAsOriginal());
            Assert.False("* A.B::M(System.Int32)".Parse().HasSameParameterListAsOriginal());
            Assert.False("* A.B::M".Parse().HasSameParameterListAsOriginal());

            // "::N()" names only a member, so it counts as a rename in place, and no namespace
            // needs to be in scope for it. For the move, only the updated type's namespace "C"
            // counts, not the source's "A".
            var rename = new MemberReferenceReplacementConfig("* A.B::M()", "::N()");
            var move = new MemberReferenceReplacementConfig("* A.B::M()", "* C.D::M()");
            Assert.True(rename.IsSimpleNameReplacement());
            Assert.False(move.IsSimpleNameReplacement());
            Assert.True(rename.IsNamespaceInScope(new System.Collections.Generic.HashSet<string>()));
            Assert.False(move.IsNamespaceInScope(new System.Collections.Generic.HashSet<string> { "A" }));
            Assert.True(move.IsNamespaceInScope(new System.Collections.Generic.HashSet<string> { "C" }));
            // ResolveNamespace returns the fallback only when the spec has no namespace.
            Assert.Equal("Fallback", new TypeReferenceSpec(null, null, "Name").ResolveNamespace("Fallback"));
            Assert.Equal("A", "A.Name".ParseType().ResolveNamespace("Fallback"));

            // UpdatedSourceTypeReference runs the type rules over the source's declaring type. A.B
            // becomes A.Renamed, while C.D has no rule and stays as it is.
            var types = new ConfigurationProvider(new TypeReferenceUpdateConfig("A.B", "A.Renamed"));
            Assert.Equal("A.Renamed", move.UpdatedSourceTypeReference(types).ToString());
            Assert.Equal("C.D", new MemberReferenceReplacementConfig("* C.D::M()", "* E.F::M()").UpdatedSourceTypeReference(types).ToString());

            var type = "A.B".ParseType();
            // MakeArray returns a new spec and leaves the original non-array.
            Assert.True(type.MakeArray().IsArray);
            Assert.False(type.IsArray);
            // IgnoringQualification matches the same name and parameters in any declaring type.
            var anywhere = "* A.B::M(System.Int32)".Parse().IgnoringQualification();
            Assert.True(anywhere.Matches("* Z.Y::M(System.Int32)".Parse()));

            var module = ModuleDefinition.CreateModule("m", ModuleKind.Dll);
            // The Cecil reference built from a nested spec uses "/" in its FullName.
            Assert.Equal("A.Outer/Inner", "A.Outer/Inner".ParseType().AsTypeReference(module, module).FullName);
        }

        [Fact]
        public void NamespaceChangeGivesTheMovedNameOfATypeAndOfTypesNestedInIt()
        {
            // A name is found as the fully qualified type, as a type followed by nested names (the
            // suffix is kept), or as the bare type name. Config is null when the namespace
            // differs, when no rule names the type, or when the rule's namespace path differs.
            var moves = new[] { new MoveToNamespaceConfig("A.Outer", "B"), new MoveToNamespaceConfig("C.Other", "D") };
            Assert.Equal("B.Outer", new NamespaceChangeMixin("A.Outer", moves).Replacement);
            Assert.Equal("B.Outer.Inner.Deeper", new NamespaceChangeMixin("A.Outer.Inner.Deeper", moves).Replacement);
            Assert.Equal("B.Outer", new NamespaceChangeMixin("Outer", moves).Replacement);
            Assert.Null(new NamespaceChangeMixin("X.Outer", moves).Config);
            Assert.Null(new NamespaceChangeMixin("A.Unrelated", moves).Config);
            Assert.Null(new NamespaceChangeMixin("A.Outer.Inner", new[] { new MoveToNamespaceConfig("A.Sub.Outer", "B") }).Config);
        }
    }
}
