/*
 * Checks, against the compiled assembly that defines Api.Widget, how update rules are read from an
 * assembly's own markers, joined onto another rule set, looked up and checked. The first test pins
 * the rules read from that assembly: one type replacement, five member replacements and two
 * namespace moves. It also shows that an assembly without markers gives none. The second test
 * filters assembly paths, joins the assembly's rules onto a defaults provider and matches a member
 * rule by signature. The third test runs the validator over a rule set containing broken rules and
 * pins every message in order.
 */
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Configuration.Validator;
using APIUpdater.Framework.Util;
using Mono.Cecil;
using Xunit;

namespace Tests.APIUpdater
{
    public class AssemblyRulesTests
    {
        /// <summary>
        /// The file path of the assembly holding Api.Widget. The factories are given this path,
        /// except at 685, where a loaded AssemblyDefinition is passed instead.
        /// </summary>
        static readonly string ApiAssembly = typeof(Api.Widget).Assembly.Location;

        [Fact]
        public void RulesAreCollectedFromTheAssemblysMarkers()
        {
            var rules = new ObsoleteAttributeBasedConfigurationFactory(ApiAssembly).Configuration;
            // Single fails unless exactly one type rule was found.
            Assert.Equal("Api.OldWidget -> Api.NewWidget", rules.TypesToReplace.Single().ToString());
            // A sequence Equal checks order as well as content, so the factory must yield the
            // member rules in exactly this order.
            Assert.Equal(new[]
            {
                "System.String Part::Label -> * Api.Widget::Title",
                "System.Int32 Api.Widget::size -> * Api.Widget::Size",
                "System.Void Api.Widget::Rotate([*] System.Int32) -> * Api.Widget::Spin(System.Int32)",
                "Api.Widget Api.Widget::Create -> * Api.Widget::Make",
                "System.Void Api.Spinner::Twirl([*] System.Int32) -> * Api.Widget::Spin",
            }, rules.MemberReferencesToReplace.Select(r => r.ToString()));
            // Index 2 is the Rotate rule, whose source is a method; index 1 is the size rule,
            // whose source is not.
            Assert.True(rules.MemberReferencesToReplace.ElementAt(2).Source.IsMethod);
            Assert.False(rules.MemberReferencesToReplace.ElementAt(1).Source.IsMethod);
            var moves = rules.MoveToNamespace.ToArray();
            // Comparing tuples checks the text and the flag in one assertion. The first move stays
            // within its assembly, while the second names the assembly it moves to.
            Assert.Equal(("Api.Legacy.Gadget -> Api", false), (moves[0].ToString(), moves[0].IsInDifferentAssembly));
            Assert.Equal(("Gizmo -> Api", "UnityEngine.TestApi"), (moves[1].ToString(), moves[1].NewAssemblyName));
            // 1 type rule + 5 member rules + 2 moves = 8, so All holds no other kind of rule.
            Assert.Equal(8, rules.All.Count());

            // The framework's own assembly carries no markers, so no rules come from it. The using
            // disposes the loaded definition.
            using (var framework = AssemblyDefinition.ReadAssembly(typeof(MemberReferenceSpec).Assembly.Location))
                Assert.Empty(new ObsoleteAttributeBasedConfigurationFactory(framework).Configuration.All);
            // A new factory over the same path still yields 8 rules.
            Assert.Equal(8, new ObsoleteAttributeBasedConfigurationFactory(ApiAssembly).Configuration.All.Count());
        }

        [Fact]
        public void AssemblyRulesJoinAnExistingRuleSetAndAreSearchedInOrder()
        {
            var paths = new[] { "/x/UnityEngine.TestApi.dll", "/x/System.Core.dll", "/x/UnityEditor.dll", "/x/Unity.dll.config" };
            // Only the engine and editor assemblies are kept, in their input order.
            // System.Core.dll and the .config file are dropped.
            Assert.Equal(new[] { "/x/UnityEngine.TestApi.dll", "/x/UnityEditor.dll" }, paths.GetUnityAssemblies());

            var defaults = new ConfigurationProvider(DefaultConfiguration.Provider.All.ToArray()) { Target = APIUpdaterType.Scripts };
            // The joined result is an aggregator and keeps the defaults' Target. With the API
            // assembly's single type rule joined in, it holds 6 type rules.
            var joined = new[] { typeof(MemberReferenceSpec).Assembly.Location, ApiAssembly }.ComputeConfigurationProvider(defaults);
            Assert.IsType<ConfigurationProviderAggregator>(joined);
            Assert.Equal(APIUpdaterType.Scripts, joined.Target);
            Assert.Equal(6, joined.TypesToReplace.Count());
            // With no defaults to join and no rules found, the result is null rather than an empty
            // provider.
            Assert.Null(new[] { typeof(MemberReferenceSpec).Assembly.Location }.ComputeConfigurationProvider());
            var alone = new[] { ApiAssembly }.ComputeConfigurationProvider();
            Assert.Equal(8, alone.All.Count());

            // The Rotate rule matches a call taking System.Int32 but not one taking System.String,
            // so parameter types take part in the match.
            var found = alone.MemberReferencesToReplace.FindMatch("System.Void Api.Widget::Rotate(System.Int32)".Parse());
            Assert.Equal("* Api.Widget::Spin(System.Int32)", found.Target.ToString());
            Assert.Null(alone.MemberReferencesToReplace.FindMatch("System.Void Api.Widget::Rotate(System.String)".Parse()));
        }

        [Fact]
        public void ValidatorReportsBrokenRulesAgainstTheApiAssembly()
        {
            // Eight rules are built so that most of them trip a different check of the validator
            // against the API assembly.
            var rules = new ConfigurationProvider(
                new TypeReferenceUpdateConfig("Api.OldWidget", "Api.Missing"),
                new TypeReferenceUpdateConfig("Api.OldWidget", "Api.NewWidget"),
                new TypeReferenceUpdateConfig("Api.NewWidget", "Api.HiddenWidget"),
                new MemberReferenceReplacementConfig("* Api.Widget::size", "* Api.Widget::hidden"),
                new MemberReferenceReplacementConfig("* Api.Widget::Rotate(System.Int32)", "* Api.Widget::Spin(System.Int32)"),
                new MemberReferenceReplacementConfig("* Api.Widget::Rotate(System.Int32)", "* Api.Widget::Gone(System.Int32)"),
                new MemberReferenceReplacementConfig("* Api.Widget::Title", "* Api.Widget::Size"),
                new MemberReferenceReplacementConfig("* Api.Widget::LoadImage(System.Byte[])", "* Api.Widget::Make()"));
            var messages = new ConfigurationValidator(rules, new[] { ApiAssembly }).Validate().ToArray();
            // Eight rules give seven messages. The Rotate -> Spin and Title -> Size rules pass,
            // and the last message comes from the second and third rules chaining OldWidget to
            // HiddenWidget.
            Assert.Equal(new[]
            {
                "Type Api.Missing not found (Configuration = Api.OldWidget -> Api.Missing) (no source information available).",
                "[MISSING MEMBER] System.Void Api.NewWidget::Wobble() | Configuration = Api.OldWidget -> Api.NewWidget\n",
                "[TYPE MISMATCH] Target type (Api.HiddenWidget) is less accessibly than source (Api.NewWidget) | Configuration = Api.NewWidget -> Api.HiddenWidget",
                "Target of update (field Widget.hidden) is less accessible than original (System.Int32 Api.Widget.size).",
                "Target of update not found: Widget.Gone (config: * Api.Widget::Rotate(System.Int32) -> * Api.Widget::Gone(System.Int32))",
                "Signature of target method (Api.Widget Api.Widget::Make()) differs from original method signature (System.Boolean Api.Widget::LoadImage(System.Byte[])).",
                "Transitive configuration found:\nApi.OldWidget -> Api.NewWidget -> Api.HiddenWidget (TypeReferenceUpdateConfig, TypeReferenceUpdateConfig)"
                    + "\n\tConfig 1: Api.OldWidget -> Api.NewWidget\n\tConfig 2: Api.NewWidget -> Api.HiddenWidget",
            }, messages);

            // Exempting the NewWidget type and any Rotate overload removes two of the seven
            // messages.
            var exempt = new ConfigurationValidator(rules, new[] { ApiAssembly }, new IEntityReference[] { "Api.NewWidget".ParseType(), "* Api.Widget::Rotate(*)".Parse() });
            Assert.Equal(5, exempt.Validate().Count());

            // Skip(1) drops the Missing rule and Reverse puts the NewWidget rule first. The chain
            // is still reported last, so finding it does not depend on the order of the rules.
            var reversed = new ConfigurationProvider(rules.TypesToReplace.Skip(1).Reverse().ToArray());
            Assert.Contains("Transitive configuration found:\nApi.OldWidget -> Api.NewWidget -> Api.HiddenWidget", new ConfigurationValidator(reversed, new[] { ApiAssembly }).Validate().Last());
        }
    }
}
