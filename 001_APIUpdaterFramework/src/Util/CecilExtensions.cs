using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using APIUpdater.Framework.Configuration;

using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Mdb;
using Mono.Cecil.Pdb;

namespace APIUpdater.Framework.Util {
	public static class CecilExtensions {
		/// <summary>
		/// Matches a Cecil method FullName containing '::get_' or '::set_' and captures the prefix
		/// and the name before the parameter list; for example, 'System.Int32 Foo::get_Count()'
		/// gives accessor_type 'get_' and property_name 'Count'.
		/// </summary>
		private static readonly Regex PropertyRegex = new Regex(@"::(?<accessor_type>get_|set_)(?<property_name>.+)\s*\(.*\)", RegexOptions.Compiled);

		/// <summary>
		/// Nesting is shown with '/', so Inner nested in Outer in namespace N reads
		/// 'N.Outer/Inner'. For generic types, the whole string goes through RemoveRankInformation
		/// before the generic parameters are appended in angle brackets, joined with commas.
		/// </summary>
		public static string HumanReadable (this TypeDefinition type) {
			// Only the outermost type gets the namespace prefix; a nested type uses its declaring
			// type's readable name plus '/', built recursively.
			var typeNamespace = type.DeclaringType == null ? NamespacePrefixFor (type) : HumanReadable (type.DeclaringType) + "/";
			var result = typeNamespace + type.Name;
			if (type.HasGenericParameters)
				result = StringExtensions.RemoveRankInformation (result) + "<" + string.Join (",", type.GenericParameters) + ">";

			return result;
		}

		/// <summary>
		/// There is no attribute check, so any static method whose first parameter's type full name
		/// equals extendedType's full name counts, including plain static helpers.
		/// </summary>
		public static bool IsExtensionMethodFor (this IMemberDefinition self, TypeReference extendedType) {
			var method = self as MethodDefinition;

			if (method == null)
				return false;

			// previously this was checked for IsDefined(ExtensionAttribute) but that is giving too many false positives
			return method.Parameters.Count >= 1 && method.IsStatic && method.Parameters [0].ParameterType.FullName == extendedType.FullName;
		}

		/// <summary>
		/// Gives the property type, the field type or the method return type; any other member
		/// kind, such as an event, throws.
		/// </summary>
		public static TypeReference GetElementType (this IMemberDefinition self) {
			PropertyDefinition property = self as PropertyDefinition;
			if (property != null)
				return property.PropertyType;

			var field = self as FieldDefinition;
			if (field != null)
				return field.FieldType;

			var method = self as MethodDefinition;
			if (method != null)
				return method.ReturnType;

			throw new Exception (string.Format ("Member type '{0}' not supported ({1})", self.GetType ().Name, self.FullName));
		}

		/// <summary>
		/// For 'X.dll', this looks for 'X.pdb' first (the extension is replaced), then 'X.dll.mdb'
		/// (the extension is appended). It returns null when neither exists, so callers must cope
		/// with having no symbols.
		/// </summary>
		public static ISymbolReaderProvider SymbolReaderProviderFor (string assemblyPath) {
			var pdbPath = Path.ChangeExtension (assemblyPath, ".pdb");
			if (File.Exists (pdbPath))
				return new PdbReaderProvider ();

			if (File.Exists (assemblyPath + ".mdb"))
				return new MdbReaderProvider ();

			return null;
		}

		/// <summary>
		/// Formats the result as 'IL_' plus the offset in four hex digits, then the instruction,
		/// then the source position; for example, offset 26 gives 'IL_001A: ...'.
		/// </summary>
		public static string DebugInfo (this Instruction instruction, MethodDefinition method) {
			Instruction curr = instruction;
			var sequencePoint = method.DebugInformation.GetSequencePoint (curr);
			// Walks backwards because only some instructions carry a sequence point; if no earlier
			// instruction has one, the location suffix stays empty.
			while (sequencePoint == null && curr.Previous != null) {
				curr = curr.Previous;
				sequencePoint = method.DebugInformation.GetSequencePoint (curr);
			}

			var debugInfo = string.Empty;
			if (sequencePoint != null)
				debugInfo = string.Format (" // {0} ({1},{2})", sequencePoint.Document.Url, sequencePoint.StartLine, sequencePoint.StartColumn);

			return string.Format ("IL_{0:X4}: {1}{2}", instruction.Offset, instruction, debugInfo);
		}

		/// <summary>
		/// Keeps the accessor prefix on the new name, so renaming 'get_Count' to 'Size' gives
		/// 'get_Size'; for non-accessors, newName is returned unchanged.
		/// </summary>
		public static string FixMethodName (this MethodReference self, string newName) {
			var match = PropertyRegex.Match (self.FullName);
			if (!match.Success)
				return newName;

			return match.Groups ["accessor_type"] + newName;
		}

		/// <summary>
		/// Both Clone variants change only the copy and leave self as it was.
		/// </summary>
		public static MethodReference CloneWithReturnType (this MethodReference self, TypeReference returnType) {
			var clone = self.Clone ();
			clone.ReturnType = returnType;
			return clone;
		}

		public static MethodReference CloneWithName (this MethodReference self, string name) {
			var clone = self.Clone ();
			clone.Name = name;
			return clone;
		}

		public static MethodReference Clone (this MethodReference self) {
			// Initializer order matters: MethodReturnType is replaced with a fresh object before
			// ReturnType is assigned, so the return type lands on the new object.
			var clone = new MethodReference (self.Name, self.ReturnType, self.DeclaringType) {
				CallingConvention = self.CallingConvention,
				ExplicitThis = self.ExplicitThis,
				HasThis = self.HasThis,

				MethodReturnType = self.MethodReturnType.Clone (),
				ReturnType = self.ReturnType
			};

			// These add the very parameter objects held by self, not copies of them.
			DupParameters (self, clone);
			DupGenericParameters (self, clone);

			return clone;
		}

		static void DupParameters (MethodReference source, MethodReference target) {
			if (!source.HasParameters)
				return;

			foreach (var parameter in source.Parameters)
				target.Parameters.Add (parameter);
		}

		static void DupGenericParameters (MethodReference source, MethodReference target) {
			if (!source.HasGenericParameters)
				return;

			foreach (var parameter in source.GenericParameters)
				target.GenericParameters.Add (parameter);
		}

		/// <summary>
		/// Returns 'Count' for 'System.Int32 Foo::get_Count()' and null for any non-accessor;
		/// AsReferenceSpec passes that null on as the member name when asked to strip prefixes.
		/// </summary>
		public static string ExtractPropertyName (this MethodReference self) {
			var match = PropertyRegex.Match (self.FullName);
			if (!match.Success)
				return null;

			return match.Groups ["property_name"].Value;
		}

		/// <summary>
		/// Also drops the parameter list: 'System.Int32 Foo::get_Count()' becomes 'System.Int32
		/// Foo::Count'. Non-accessors keep their full signature.
		/// </summary>
		public static string FullMethodName (this MethodReference self) {
			var match = PropertyRegex.Match (self.FullName);
			if (!match.Success)
				return self.FullName;

			return self.FullName.Substring (0, match.Groups ["accessor_type"].Index) + match.Groups ["property_name"].Value;
		}

		/// <summary>
		/// Returns the Custom Attribute applied to the entity matching the inferred FullName of the attribute class (typeof(T).FullName).
		/// </summary>
		public static CustomAttribute CustomAttribute<T> (this IMemberDefinition member) where T : Attribute {
			// SingleOrDefault gives null when nothing matches and throws if two attributes of that
			// type are present.
			if (!member.HasCustomAttributes)
				return null;

			var expectedTypeName = typeof (T).FullName;
			return member.CustomAttributes.SingleOrDefault (ca => ca.AttributeType.FullName == expectedTypeName);
		}

		/// <summary>
		/// Picks the ObsoleteAttribute whose first constructor argument, as text, contains the
		/// marker substring checked below; as in the other lookups, more than one match throws.
		/// </summary>
		public static CustomAttribute APIUpdaterObsoleteAttribute (this IMemberDefinition entity) {
			if (!entity.HasCustomAttributes)
				return null;

			var customAttributes = entity.CustomAttributes;
			return customAttributes.SingleOrDefault (attr => attr.AttributeType.FullName == typeof(ObsoleteAttribute).FullName &&
			attr.HasConstructorArguments &&
			attr.ConstructorArguments.Count > 0 &&
			attr.ConstructorArguments [0].Value.ToString ().Contains ("UnityUpgradable"));
		}

		/// <summary>
		/// Matches by full type name as a string and requires at least one constructor argument;
		/// returns null when the attribute is absent.
		/// </summary>
		public static CustomAttribute GetMovedFromAttribute (this IMemberDefinition entity) {
			if (!entity.HasCustomAttributes)
				return null;

			var customAttributes = entity.CustomAttributes;
			return customAttributes.SingleOrDefault (attr => attr.AttributeType.FullName == "UnityEngine.Scripting.APIUpdating.MovedFromAttribute" && 
				attr.HasConstructorArguments &&
			    attr.ConstructorArguments.Count >= 1);
		}

		/// <summary>
		/// Each parameter is encoded as '[*] ' plus its type's full name, for example '[*]
		/// System.Int32', putting '*' where ParameterInfoExtensions puts an assembly name. Generic
		/// parameter names are stored only when the method declares some.
		/// </summary>
		public static MemberReferenceSpec AsReferenceSpec (this MethodReference self, ReferenceParserOptions options = ReferenceParserOptions.None) {
			var memberName = options == ReferenceParserOptions.RemovePropertyNamePrefix ? self.ExtractPropertyName () : self.Name;
			var result = new MemberReferenceSpec (
				declaringType: self.DeclaringType.AsReferenceSpec (),
				memberName: memberName,
				elementType: self.ReturnType.AsReferenceSpec (),
				isMethod: true, paramTypes: self.Parameters.AsEnumerable ().Select (p => "[*] " + p.ParameterType.FullName).ToArray ()
				);

			if (self.HasGenericParameters)
				result.GenericArguments = self.GenericParameters.Select (p => p.Name).ToList ();

			return result;
		}

		/// <summary>
		/// For arrays, className is the element type's Name and IsArray is set, so a String array
		/// gives class 'String' rather than a name with brackets.
		/// </summary>
		public static TypeReferenceSpec AsReferenceSpec (this TypeReference self) {
			// we don't want to contaminate the FullName with array information
			var typeName = self.Name.RemoveRankInformation ();

			// if the type is an array we want to use its inner type class name instead (otherwise all arrays will be matched)
			var arrayType = self as ArrayType;

			var result = new TypeReferenceSpec (
				assemblyName: null,
				@namespace: self.Namespace,
				className: arrayType == null ? typeName : arrayType.ElementType.Name
			);

			// assemble the declaring type hierarchy, each level nested in the next
			var nested = result;
			// Each outer type becomes the DeclaringType of the spec before it, so for A/B/C the
			// chain runs C, then B, then A; these outer specs get no generic arguments.
			for (var declaring = self.DeclaringType; declaring != null; declaring = declaring.DeclaringType) {
				nested = nested.DeclaringType = new TypeReferenceSpec (
					assemblyName: null,
					@namespace: declaring.Namespace,
					className: declaring.Name
				);
			}

			result.GenericArguments = GenericArgumentsFor (self);
			result.IsArray = arrayType != null;
			
			return result;
		}

		/// <summary>
		/// A closed instance such as a list of int gives 'System.Int32', an open definition gives
		/// parameter names such as 'T', and a non-generic type gives null rather than an empty
		/// list.
		/// </summary>
		static IList<string> GenericArgumentsFor (TypeReference type) {
			var typeAsGenericInstance = type as GenericInstanceType;
			if (typeAsGenericInstance != null)
				return typeAsGenericInstance.GenericArguments.Select (t => t.FullName).ToList ();
			else if (type.HasGenericParameters)
				return type.GenericParameters.Select (t => t.FullName).ToList ();
			else
				return null;
		}

		/// <summary>
		/// Fields carry isMethod false and an empty parameter list.
		/// </summary>
		public static MemberReferenceSpec AsReferenceSpec (this FieldReference self) {
			return new MemberReferenceSpec (
				declaringType: self.DeclaringType.AsReferenceSpec (),
				memberName: self.Name,
				elementType: self.FieldType.AsReferenceSpec (),
				isMethod: false, paramTypes: new string[0]
			);
		}

		/// <summary>
		/// Properties use their own name, unlike accessor methods, which keep the get_/set_ prefix
		/// unless the prefix is stripped.
		/// </summary>
		public static MemberReferenceSpec AsReferenceSpec (this PropertyDefinition self) {
			return new MemberReferenceSpec (
				declaringType: self.DeclaringType.AsReferenceSpec (),
				memberName: self.Name,
				elementType: self.PropertyType.AsReferenceSpec (),
				isMethod: false, paramTypes: new string[0]
			);
		}

		/// <summary>
		/// Methods, properties and fields are handled; any other kind, such as an event, throws.
		/// </summary>
		public static MemberReferenceSpec AsMemberReferenceSpec (this IMemberDefinition self) {
			var method = self as MethodDefinition;
			if (method != null)
				return method.AsReferenceSpec ();

			var property = self as PropertyDefinition;
			if (property != null)
				return property.AsReferenceSpec ();

			var field = self as FieldDefinition;
			if (field != null)
				return field.AsReferenceSpec ();

			throw new InvalidOperationException (string.Format ("Unsupported member definition ({0}) : {1}", self.GetType ().FullName, self.FullName));
		}

		/// <summary>
		/// Lazily appends methods, fields and properties, then the same for each resolved base type
		/// in turn, so inherited and overriding members both appear, derived ones first. If Resolve
		/// gives null, the guard at the top ends the chain with an empty sequence.
		/// </summary>
		public static IEnumerable<IMemberDefinition> AllMembers (this TypeDefinition type) {
			if (type == null) return new IMemberDefinition[0];

			var currentLevelEntities = type.Methods.Cast<IMemberDefinition> ()
				.Concat (type.Fields)
				.Concat (type.Properties);

			return type.BaseType == null
											? currentLevelEntities
											: currentLevelEntities.Concat (AllMembers (type.BaseType.Resolve ()));
		}

		/// <summary>
		/// The new object is bound to the same Method but carries no ReturnType, which is why Clone
		/// assigns ReturnType after it.
		/// </summary>
		public static MethodReturnType Clone (this MethodReturnType self) {
			return new MethodReturnType (self.Method);
		}

		/// <summary>
		/// Unlike IsExtensionMethodFor, this checks for ExtensionAttribute by full name.
		/// </summary>
		public static bool IsExtensionMethod (this MethodDefinition self) {
			return self.CustomAttribute<ExtensionAttribute>() != null;
		}

		/// <summary>
		/// A property or event counts as static when either of its accessors is static; any other
		/// kind returns false.
		/// </summary>
		public static bool IsStatic (this IMemberDefinition definition) {
			var field = definition as FieldDefinition;
			if (field != null) 
				return field.IsStatic;

			var method = definition as MethodDefinition;
			if (method != null)
				return method.IsStatic;

			var property = definition as PropertyDefinition;
			if (property != null) 
				return (property.GetMethod != null && property.GetMethod.IsStatic) || (property.SetMethod != null && property.SetMethod.IsStatic);

			var @event = definition as EventDefinition;
			if (@event != null) 
				return (@event.AddMethod != null && @event.AddMethod.IsStatic) || (@event.RemoveMethod != null && @event.RemoveMethod.IsStatic);

			return false;
		}

		/// <summary>
		/// Returns the outermost declaring type, the same one HumanReadable takes its namespace
		/// prefix from; for example, Outer/Inner gives Outer.
		/// </summary>
		public static TypeReference NamespaceProviderFor (this TypeReference t) {
			return t.DeclaringType != null ? t.DeclaringType.NamespaceProviderFor () : t;
		}

		/// <summary>
		/// An empty or whitespace namespace gives no prefix, so global types print without a
		/// leading dot.
		/// </summary>
		static string NamespacePrefixFor (TypeDefinition type) {
			return !string.IsNullOrWhiteSpace (type.Namespace) ? type.Namespace + "." : string.Empty;
		}
	}
}
