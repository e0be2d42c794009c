/*
 * Builds the fixed list of API update rules as configuration objects and exposes them through one
 * provider. Each private generator method yields the configs of one kind, written as signature or
 * type-name strings that pair an old member or type with its replacement. Configurations chains
 * every generator in a set order and copies the result into one array. That array is handed to the
 * ConfigurationProvider that fills the static Provider field.
 */
using System.Collections.Generic;
using System.Linq;

namespace APIUpdater.Framework.Configuration
{
	public class DefaultConfiguration
	{
		/// <summary>
		/// Built once, when the class is first used. Because Configurations ends in ToArray, every
		/// generator runs in full at that moment, not later when the provider is read.
		/// </summary>
		public static IConfigurationProvider Provider = new ConfigurationProvider (Configurations ());

		private static IUpdateStepConfig[] Configurations ()
		{
			// Starting from an empty IUpdateStepConfig array lets every generator's sequence be
			// chained the same way. Concat is lazy, so nothing runs until ToArray below, and the
			// array keeps this order: 34 property configs first, string-based replacements last.
			var configs =
				new IUpdateStepConfig[] { }
					.Concat(PropertyReplacementConfigFor ("UnityEngine.GameObject"))
					.Concat(PropertyReplacementConfigFor ("UnityEngine.Component"))
					.Concat(MemberReferenceReplacements ())
					.Concat(RetargetedMethods())
					.Concat(MemberReferencesToRemove ())
					.Concat(TypeReferencesReplacements ())
					.Concat(ImplicitlyConvertibleMemberTypeChanges ())
					.Concat(MethodSignatureChanges ())
					.Concat (StringBasedMethodReplacements ());
			return configs.ToArray ();
		}

		/// <summary>
		/// Maps the GameObject instance method to an AnimationClip signature whose first parameter
		/// is the GameObject. ExchangingCallTargetWithArgument is passed index 0, the position of
		/// that first parameter.
		/// </summary>
		private static IEnumerable<MethodRetargetConfig> RetargetedMethods ()
		{
			yield return new MethodRetargetConfig (
				"* UnityEngine.GameObject::SampleAnimation(*, System.Single)",
				"* UnityEngine.AnimationClip::SampleAnimation(UnityEngine.GameObject, [mscorlib] System.Single)")
					.ExchangingCallTargetWithArgument (0);
		}

		/// <summary>
		/// The replacement text here is the empty string, unlike every other config in the class.
		/// </summary>
		private static IEnumerable<StringBasedMethodReplacerConfig> StringBasedMethodReplacements ()
		{
			yield return new StringBasedMethodReplacerConfig (
				"* UnityEngine.GameObject::AddComponent(System.String)", "");
		}

		/// <summary>
		/// Each config here takes only the member to match, with no replacement signature.
		/// </summary>
		private static IEnumerable<MemberReferenceRemoverConfig> MemberReferencesToRemove ()
		{
			yield return new MemberReferenceRemoverConfig (
				"* UnityEngine.Camera::DoClear()");
			yield return new MemberReferenceRemoverConfig (
				"* UnityEngine.Mesh::Optimize()");
		}

		/// <summary>
		/// yield break makes this an empty sequence, so its Concat in Configurations adds no
		/// entries.
		/// </summary>
		private static IEnumerable<MethodSignatureChangeConfig> MethodSignatureChanges ()
		{
			yield break;
		}

		/// <summary>
		/// The matched strings give the members as System.Single, and each config pairs them with
		/// typeof(int).
		/// </summary>
		private static IEnumerable<ImplicitlyConvertibleMemberTypeChangeConfig> ImplicitlyConvertibleMemberTypeChanges ()
		{
			yield return new ImplicitlyConvertibleMemberTypeChangeConfig ("System.Single UnityEngine.Camera::pixelWidth", typeof(int));
			yield return new ImplicitlyConvertibleMemberTypeChangeConfig ("System.Single UnityEngine.Camera::pixelHeight", typeof(int));
		}

		/// <summary>
		/// Most entries pass APIUpdaterType.Assemblies. The DynamicGI UpdateMaterials overloads
		/// taking Renderer or UnityEngine.Object omit it and rely on the constructor's two-argument
		/// form. The Object and Terrain overloads of each arity map to the same TerrainExtensions
		/// target.
		/// </summary>
		private static IEnumerable<MemberReferenceReplacementConfig> MemberReferenceReplacements ()
		{
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.Texture2D::LoadImage([*] System.Byte[])",
				"* UnityEngine.ImageConversion::LoadImage(UnityEngine.Texture2D, [mscorlib] System.Byte[])",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.Texture2D::LoadImage([*] System.Byte[], [*] System.Boolean)",
				"* UnityEngine.ImageConversion::LoadImage(UnityEngine.Texture2D, [mscorlib] System.Byte[], [mscorlib] System.Boolean)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.Texture2D::EncodeToPNG()",
				"* UnityEngine.ImageConversion::EncodeToPNG(UnityEngine.Texture2D)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.Texture2D::EncodeToJPG(System.Int32)",
				"* UnityEngine.ImageConversion::EncodeToJPG(UnityEngine.Texture2D, [mscorlib] System.Int32)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.Texture2D::EncodeToJPG()",
				"* UnityEngine.ImageConversion::EncodeToJPG(UnityEngine.Texture2D)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.Texture2D::EncodeToEXR(UnityEngine.Texture2D.EXRFlags)",
				"* UnityEngine.ImageConversion::EncodeToEXR(UnityEngine.Texture2D, UnityEngine.Texture2D.EXRFlags)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.Texture2D::EncodeToEXR()",
				"* UnityEngine.ImageConversion::EncodeToEXR(UnityEngine.Texture2D)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.DynamicGI::UpdateMaterials(UnityEngine.Renderer)",
				"* UnityEngine.RendererExtensions::UpdateGIMaterials(UnityEngine.Renderer)");
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.DynamicGI::UpdateMaterials(UnityEngine.Object)",
				"* UnityEngine.TerrainExtensions::UpdateGIMaterials(UnityEngine.Terrain)");
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.DynamicGI::UpdateMaterials(UnityEngine.Terrain)",
				"* UnityEngine.TerrainExtensions::UpdateGIMaterials(UnityEngine.Terrain)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.DynamicGI::UpdateMaterials(UnityEngine.Object, System.Int32, System.Int32, System.Int32, System.Int32)",
				"* UnityEngine.TerrainExtensions::UpdateGIMaterials(UnityEngine.Terrain, [mscorlib] System.Int32, [mscorlib] System.Int32, [mscorlib] System.Int32, [mscorlib] System.Int32)");
			yield return new MemberReferenceReplacementConfig (
				"* [*] UnityEngine.DynamicGI::UpdateMaterials(UnityEngine.Terrain, System.Int32, System.Int32, System.Int32, System.Int32)",
				"* UnityEngine.TerrainExtensions::UpdateGIMaterials(UnityEngine.Terrain, [mscorlib] System.Int32, [mscorlib] System.Int32, [mscorlib] System.Int32, [mscorlib] System.Int32)",
				APIUpdaterType.Assemblies);
			// This replacement string and the two EditorJsonUtility ones below have nothing
			// between the type position and "::". They give a new return type or parameter list
			// only.
			yield return new MemberReferenceReplacementConfig (
				"System.Void UnityEngine.AudioClip::GetData(System.Single[], System.Int32)",
				"[mscorlib] System.Boolean ::GetData([mscorlib] System.Single[], [mscorlib] System.Int32)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* UnityEditor.EditorJsonUtility::ToJson(UnityEngine.Object)",
				"::ToJson([mscorlib] System.Object)",
				APIUpdaterType.Assemblies);
			yield return new MemberReferenceReplacementConfig (
				"* UnityEditor.EditorJsonUtility::FromJsonOverwrite(System.String, UnityEngine.Object)",
				"::FromJsonOverwrite([mscorlib] System.String, [mscorlib] System.Object)",
				APIUpdaterType.Assemblies);
		}

		/// <summary>
		/// Four of the five named type renames set ForceUpdateRound = true; the DataUtility to
		/// SpriteUtility rename leaves it at its default.
		/// </summary>
		private static IEnumerable<TypeReferenceUpdateConfig> TypeReferencesReplacements ()
		{
			yield return new TypeReferenceUpdateConfig (
				"UnityEngine.ParticleSystem/CollisionEvent",
				"UnityEngine.ParticleCollisionEvent") {
				ForceUpdateRound = true,
			};
			yield return new TypeReferenceUpdateConfig (
				"UnityEditor.Sprites.DataUtility",
				"UnityEditor.Sprites.SpriteUtility");
			yield return new TypeReferenceUpdateConfig (
				"UnityEngine.VR.VRSettings",
				"UnityEngine.XR.XRSettings") {
				ForceUpdateRound = true,
			};
			yield return new TypeReferenceUpdateConfig (
				"UnityEditor.LightmapEditorSettings/GIBakeBackend",
				"UnityEditor.LightmapEditorSettings/Lightmapper") {
				ForceUpdateRound = true,
			};
			yield return new TypeReferenceUpdateConfig (
				"UnityEditor.AndroidBuildSubtarget",
				"UnityEditor.MobileTextureSubtarget") {
				ForceUpdateRound = true,
			};
			// Each entry is a type name in the TreeEditor namespace. A "/" separates a nested type
			// from the type that contains it, as in TextureAtlas/TextureNode.
			var treeClasses = new [] {
				"TreeData",
				"TreeEditorHelper",
				"SmoothRandom",
				"Perlin",
				"FractalNoise",
				"RingLoop",
				"SplineNode",
				"TextureAtlas",
				"TextureAtlas/TextureNode",
				"TreeAOSphere",
				"TreeAttribute",
				"TreeGroup",
				"TreeGroupBranch",
				"TreeGroupLeaf",
				"TreeGroupRoot",
				"TreeMaterial",
				"TreeNode",
				"TreeSpline",
				"TreeTriangle",
				"TreeVertex"
			};
			// Yields one config per name, 20 in all. The two strings differ only in the bracketed
			// assembly. For "Perlin" the loop yields "[UnityEditor] TreeEditor.Perlin" to
			// "[UnityEditor.TreeEditor] TreeEditor.Perlin".
			for (var i = 0; i < treeClasses.Length; i++) {
				var className = treeClasses [i];
				yield return new TypeReferenceUpdateConfig (
					"[UnityEditor] TreeEditor." + className,
					"[UnityEditor.TreeEditor] TreeEditor." + className,
					APIUpdaterType.Assemblies);
			}
		}

		/// <summary>
		/// Returns an array built eagerly, not an iterator. Each call creates all 17 accessor
		/// configs for the given type, so the two calls in Configurations add 34 entries.
		/// </summary>
		private static IEnumerable<IUpdateStepConfig> PropertyReplacementConfigFor (string declaringTypeName)
		{
			return new [] {
				QuickAccessorConfigFor (declaringTypeName, 	"Collider", 	"collider"),
				QuickAccessorConfigFor (declaringTypeName, "Collider2D", 	"collider2D"),
				QuickAccessorConfigFor (declaringTypeName, "ConstantForce", "constantForce"),
				QuickAccessorConfigFor (declaringTypeName, "Camera", 		"camera"),
				QuickAccessorConfigFor (declaringTypeName, "Animation", 	"animation"),
				QuickAccessorConfigFor (declaringTypeName, "Renderer", 		"renderer"),
				QuickAccessorConfigFor (declaringTypeName, "Light", 		"light"),
				QuickAccessorConfigFor (declaringTypeName, "AudioSource", 	"audio"),
				QuickAccessorConfigFor (declaringTypeName, "GUIText",		"guiText"),
				QuickAccessorConfigFor (declaringTypeName, "ParticleSystem","particleSystem"),
				QuickAccessorConfigFor (declaringTypeName, "ParticleEmitter","particleEmitter"),
				QuickAccessorConfigFor (declaringTypeName, "NetworkView",	"networkView"),
				QuickAccessorConfigFor (declaringTypeName, "GUITexture",	"guiTexture"),
				QuickAccessorConfigFor (declaringTypeName, "Rigidbody",		"rigidbody"),
				QuickAccessorConfigFor (declaringTypeName, "Rigidbody2D",	"rigidbody2D"),
				QuickAccessorConfigFor (declaringTypeName, "HingeJoint",	"hingeJoint"),
				QuickAccessorConfigFor (declaringTypeName, "GUIElement",	"guiElement"),
			};
		}

		/// <summary>
		/// Joins the pieces into a "* Type::member" pattern and keeps propertyType as a separate
		/// argument. For example, ("UnityEngine.Component", "AudioSource", "audio") gives "*
		/// UnityEngine.Component::audio" with "AudioSource".
		/// </summary>
		private static PropertyGetReplacementConfig QuickAccessorConfigFor (string declaringTypeName, string propertyType,
		                                                             string propertyName)
		{
			return new PropertyGetReplacementConfig ("* " + declaringTypeName + "::" + propertyName, propertyType );
		}
	}
}
