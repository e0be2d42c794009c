/*
 * Tests the text form of the references that updater rules use. Strings are parsed into type and
 * member specs, printed back, and compared with Matches. Specs are also built from Mono.Cecil
 * definitions in the compiled test API assembly. A member reads "ElementType [Assembly]
 * Namespace.Type::Name<Generics>(Params)", where "*" stands for any part and "[*]" for any
 * assembly. Because specs built from metadata go through the same Matches as parsed ones, rule
 * strings can be checked against real types.
 */
using System;
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Util;
using Mono.Cecil;
using Xunit;

namespace Tests.APIUpdater
{
    public class ReferenceTests
    {
        [Fact]
        public void MembersAreParsedInEveryFormTheRulesUse()
        {
            // This is the full member form: return type, bracketed assembly, declaring type, and
            // then the name, generic list and parameters after "::". The parentheses are what mark
            // it as a method.
            var member = ReferenceParser.ParseMember("System.Void [UnityEngine] UnityEngine.AudioClip::GetData<T>(System.Single[], System.Int32)");
            Assert.Equal("System.Void", member.ElementType.ToString());
            Assert.Equal(("UnityEngine", "UnityEngine", "AudioClip"), (member.DeclaringType.DefiningAssembly, member.DeclaringType.Namespace, member.DeclaringType.EntityName));
            Assert.Equal("GetData", member.MemberName);
            Assert.Equal(new[] { "T" }, member.GenericArguments);
            Assert.Equal(new[] { "System.Single[]", "System.Int32" }, member.ParameterTypes);
            Assert.True(member.IsMethod);
            // The printed form drops the generic list and the space after each comma, so ToString
            // does not return the input text unchanged.
            Assert.Equal("System.Void [UnityEngine] UnityEngine.AudioClip::GetData(System.Single[],System.Int32)", member.ToString());

            // With no parentheses the spec is a field or property, and a leading "*" element type
            // parses as a wildcard.
            var property = ReferenceParser.Parse<MemberReferenceSpec>("* UnityEngine.Component::rigidbody");
            Assert.False(property.IsMethod);
            Assert.True(property.ElementType.IsWildcard());

            // A space before "::" leaves the declaring type with an empty name. The assembly
            // prefixes stay on the element type and on each parameter type.
            var noDeclaringType = "[mscorlib] System.Boolean ::GetData([mscorlib] System.Single[], [mscorlib] System.Int32)".Parse();
            Assert.Equal("[mscorlib] System.Boolean", noDeclaringType.ElementType.ToString());
            Assert.Equal("", noDeclaringType.DeclaringType.EntityName);
            Assert.Equal(new[] { "[mscorlib] System.Single[]", "[mscorlib] System.Int32" }, noDeclaringType.ParameterTypes);

            // The first bracketed assembly belongs to the element type and the second to the
            // declaring type, so each keeps its own.
            var elementAssembly = "[mscorlib] System.Int32 [UnityEngine] UnityEngine.Screen::width".Parse();
            Assert.Equal(("mscorlib", "UnityEngine"), (elementAssembly.ElementType.DefiningAssembly, elementAssembly.DeclaringType.DefiningAssembly));
        }

        [Fact]
        public void TypesAreParsedWithNestingGenericsArraysAndPointers()
        {
            // "/" separates a nested type from its declaring type. The outer type carries the
            // assembly and namespace, and printing puts the slash back.
            var nested = ReferenceParser.ParseType("[UnityEditor] TreeEditor.TextureAtlas/TextureNode");
            Assert.Equal("TextureNode", nested.EntityName);
            Assert.Equal(("UnityEditor", "TreeEditor", "TextureAtlas"), (nested.DeclaringType.DefiningAssembly, nested.DeclaringType.Namespace, nested.DeclaringType.EntityName));
            Assert.Equal("[UnityEditor] TreeEditor.TextureAtlas/TextureNode", nested.ToString());

            // The comma inside "[,]" is part of an array rank, not a separator between generic
            // arguments.
            var generic = ReferenceParser.Parse<TypeReferenceSpec>("System.Collections.Generic.Dictionary<System.Int32[,], System.String>");
            Assert.Equal(new[] { "System.Int32[,]", "System.String" }, generic.GenericArguments);
            Assert.True("System.Byte[]".ParseType().IsArray);
            // "*" returns the shared Wildcard instance rather than a new spec.
            Assert.Same(TypeReferenceSpec.Wildcard, "*".ParseType());
            Assert.Equal("System.Single", "[mscorlib] System.Single".ParseType().FullyQualifiedName);
            // Plain type text "A.B" is refused with ArgumentException when the general
            // IEntityReference is requested.
            Assert.Throws<ArgumentException>(() => ReferenceParser.Parse<IEntityReference>("A.B"));
        }

        [Fact]
        public void TypesMatchOnNamespaceNameNestingAndArraysButNotOnAMissingAssembly()
        {
            var single = "System.Single".ParseType();
            // A rule type with no assembly, or with "[*]", matches a type from any assembly. A
            // named assembly matches only that same name.
            Assert.True(single.Matches("[mscorlib] System.Single".ParseType()));
            Assert.True("[*] System.Single".ParseType().Matches("[other] System.Single".ParseType()));
            Assert.False("[mscorlib] System.Single".ParseType().Matches("[other] System.Single".ParseType()));
            // The namespace and the array shape must both agree.
            Assert.False(single.Matches("Other.Single".ParseType()));
            Assert.False(single.Matches("System.Single[]".ParseType()));
            // Wildcard matches in both directions. A member spec never matches a type, even when
            // the names look alike.
            Assert.True(TypeReferenceSpec.Wildcard.Matches(single));
            Assert.True(single.Matches((IEntityReference)TypeReferenceSpec.Wildcard));
            Assert.False(single.Matches("* System::Single".Parse()));
            // For nested types the whole outer path takes part: a different outer type fails, and
            // so does a top-level type of the same name.
            Assert.True("A.Outer/Inner".ParseType().Matches("A.Outer/Inner".ParseType()));
            Assert.False("A.Outer/Inner".ParseType().Matches("A.Other/Inner".ParseType()));
            Assert.False("A.Outer/Inner".ParseType().Matches("A.Inner".ParseType()));
            Assert.Equal("[a] A.Outer/Inner", "[a] A.Outer/Inner".ParseType().CloneWithNamespace("B").ToString());
            // Two separately parsed specs compare equal by value.
            Assert.Equal("[a] A.Outer".ParseType(), "[a] A.Outer".ParseType());
        }

        [Fact]
        public void MembersMatchOnParametersReturnTypeAndName()
        {
            // The rule fixes only the declaring type, the name and one Byte[] parameter. A target
            // must have that name, the same parameter count and matching parameter types.
            var rule = "* [*] UnityEngine.Texture2D::LoadImage([*] System.Byte[])".Parse();
            Assert.True(rule.Matches("System.Boolean [UnityEngine] UnityEngine.Texture2D::LoadImage(System.Byte[])".Parse()));
            Assert.False(rule.Matches("* UnityEngine.Texture2D::LoadImage(System.Byte)".Parse()));
            Assert.False(rule.Matches("* UnityEngine.Texture2D::LoadImage(System.Byte[], System.Boolean)".Parse()));
            Assert.False(rule.Matches("* UnityEngine.Texture2D::LoadRawImage(System.Byte[])".Parse()));
            // "*" as the name and "(*)" as the parameter list accept any method name and any
            // parameters.
            Assert.True("* A.B::*(*)".Parse().Matches("System.Int32 A.B::Any(System.String)".Parse()));
            // A concrete element type must match, so an Int32 member rule misses a Single member.
            Assert.False("System.Int32 A.B::M".Parse().Matches("System.Single A.B::M".Parse()));
            // Generic parameter names may differ (T against U) and the specs still match.
            // Non-generic parameter types must still agree, as the next assertion shows.
            Assert.True("T A.B::M<T>(T)".Parse().Matches("U A.B::M<U>(U)".Parse()));
            Assert.False("T A.B::M<T>(System.Int32)".Parse().Matches("U A.B::M<U>(System.String)".Parse()));
            // The Null member spec matches nothing, not even itself.
            Assert.False(((IEntityReference)MemberReferenceSpec.Null).Matches(MemberReferenceSpec.Null));
            // Equality and hashing ignore parameter order: M(X,Y) equals M(Y,X), and the HashSet
            // lookup finds it.
            Assert.Equal("* A.B::M(X,Y)".Parse(), "* A.B::M(Y,X)".Parse());
            Assert.Contains("* A.B::M(Y,X)".Parse(), new System.Collections.Generic.HashSet<MemberReferenceSpec> { "* A.B::M(X,Y)".Parse() });
        }

        [Fact]
        public void SpecsMadeFromACompiledAssemblyMatchTheRules()
        {
            // Reads the metadata of the module holding Api.Widget. AsReferenceSpec then turns each
            // Cecil definition into a spec.
            var module = ModuleDefinition.ReadModule(typeof(Api.Widget).Assembly.Location);
            var widget = module.GetType("Api.Widget");
            var loadImage = widget.Methods.Single(m => m.Name == "LoadImage").AsReferenceSpec();
            Assert.True(loadImage.IsMethod);
            Assert.True("* [*] Api.Widget::LoadImage([*] System.Byte[])".Parse().Matches(loadImage));
            // Byte and Byte[] differ, so the match fails.
            Assert.False("* Api.Widget::LoadImage(System.Byte)".Parse().Matches(loadImage));

            var field = widget.Fields.Single(f => f.Name == "Size").AsReferenceSpec();
            Assert.False(field.IsMethod);
            Assert.True("System.Int32 Api.Widget::Size".Parse().Matches(field));

            // Properties go through AsMemberReferenceSpec. Their declaring type keeps the nesting
            // "Api.Widget/Part", so a rule without Widget in the path fails.
            var label = widget.NestedTypes.Single().Properties.Single().AsMemberReferenceSpec();
            Assert.True("System.String Api.Widget/Part::Label".Parse().Matches(label));
            Assert.False("System.String Api.Part::Label".Parse().Matches(label));
            var getter = widget.NestedTypes.Single().Methods.First(m => m.Name == "get_Label");
            // RemovePropertyNamePrefix strips "get_" from the accessor name. Without the option
            // the compiled name is kept.
            Assert.Equal("Label", getter.AsReferenceSpec(ReferenceParserOptions.RemovePropertyNamePrefix).MemberName);
            Assert.Equal("get_Label", getter.AsReferenceSpec().MemberName);
        }
    }
}
