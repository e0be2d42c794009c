using System.Text.RegularExpressions;

using APIUpdater.Framework.Configuration;

namespace APIUpdater.Framework.Util {
	public static class StringExtensions {
		public static MemberReferenceSpec Parse (this string self) {
			return ReferenceParser.ParseMember (self);
		}

		public static TypeReferenceSpec ParseType (this string self) {
			return ReferenceParser.ParseType (self);
		}

		/// <summary>
		/// Drops a generic arity suffix and array brackets, e.g. "List`1" gives "List" and
		/// "Byte[]" gives "Byte".
		/// </summary>
		public static string RemoveRankInformation (this string self) {
			return Regex.Replace (self, @"`\d+|\[[^\]]*\]", string.Empty);
		}

		/// <summary>
		/// The target written after the upgradable marker of an obsolete message, e.g.
		/// "Use Bar (UnityUpgradable) -> Bar" gives "Bar"; null without the marker.
		/// </summary>
		public static string UpgradableAttributeTarget (this string self) {
			var markerIndex = self.IndexOf (ScriptUpdatingConstants.ObsoleteAPIMarker);
			if (markerIndex == -1)
				return null;

			var target = self.Substring (markerIndex + ScriptUpdatingConstants.ObsoleteAPIMarker.Length).Trim ();
			return target.StartsWith ("->") ? target.Substring (2).Trim () : target;
		}
	}
}
