// Stand-in for the outside Cecil visitor library (namespace Unity.Cecil.Visitor): walks an
// assembly's types, nested types included, and their fields, properties and methods.
using Mono.Cecil;

namespace Unity.Cecil.Visitor
{
	/// <summary>
	/// Handed along the walk.
	/// </summary>
	public class Context
	{
	}

	/// <summary>
	/// Each Visit walks what the element holds; an override that calls the base first sees the
	/// element's contents before the element itself.
	/// </summary>
	public class Visitor
	{
		internal void Visit(AssemblyDefinition assemblyDefinition)
		{
			var context = new Context();
			foreach (var module in assemblyDefinition.Modules)
				foreach (var type in module.Types)
					Visit(type, context);
		}

		protected virtual void Visit(TypeDefinition typeDefinition, Context context)
		{
			foreach (var nestedType in typeDefinition.NestedTypes)
				Visit(nestedType, context);
			foreach (var field in typeDefinition.Fields)
				Visit(field, context);
			foreach (var property in typeDefinition.Properties)
				Visit(property, context);
			foreach (var method in typeDefinition.Methods)
				Visit(method, context);
		}

		protected virtual void Visit(FieldDefinition fieldDefinition, Context context)
		{
		}

		protected virtual void Visit(PropertyDefinition propertyDefinition, Context context)
		{
		}

		protected virtual void Visit(MethodDefinition methodDefinition, Context context)
		{
		}
	}

	public static class AssemblyDefinitionExtensions
	{
		public static void Accept(this AssemblyDefinition assemblyDefinition, Visitor visitor)
		{
			visitor.Visit(assemblyDefinition);
		}
	}
}
