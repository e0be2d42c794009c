/*
 * Collects Insert, Replace, Remove and Move updates into per-id lists supplied by a subclass. It
 * then applies one list to a copy of a document's text. Updates run from the last start position
 * to the first. Each one records its shift in a shared offset mapper, so updates applied later,
 * which lie earlier in the text, still map original positions correctly. PostUpdate is a hook
 * called after each update.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace APIUpdater.Framework.Core.Replacements
{
	/// <summary>
	/// Provides basic infrastructure to implement intelligent API that
	/// track source updates applied on a Document.
	/// </summary>
	public abstract class UpdateCollectorBase<T> : IUpdateCollector<T>
	{
		public string ApplyOn(Document doc, T updateId = default(T))
		{
			var updates = UpdatesFor(updateId);
			// The edits go into a copy, so doc.Text itself stays unchanged.
			var text = new StringBuilder(doc.Text);
			var mapper = new UpdateAwareOffsetMapper(doc);

			// OrderBy is stable, so after Reverse the updates sharing a Start run in the reverse
			// of the order they were added.
			var updatesInReverseOrder = updates.OrderBy(r => r.Start).Reverse().ToArray();

			foreach (var update in updatesInReverseOrder)
			{
				update.ApplyTo(text, mapper);
				PostUpdate(text, doc, mapper, update);
			}
			return text.ToString();
		}

		protected virtual void PostUpdate(StringBuilder buffer, Document doc, IUpdateOffsetMapper mapper, SourceUpdate update)
		{
		}

		protected UpdateCollectorBase()
		{
		}

		protected abstract IList<SourceUpdate> UpdatesFor(T updateId);

		public virtual SourceUpdate Replace(SourceRange range, string content, T updateId, object context)
		{
			return Add(updateId, new Replace(range, content, context));
		}

		public SourceUpdate Insert(SourcePosition position, string newContent, T updateId, object context)
		{
			return Add(updateId, new Insert(position, newContent, context));
		}

		public SourceUpdate Remove(SourceRange range, T updateId, object context)
		{
			return Add(updateId, new Remove(range, context));
		}

		public SourceUpdate Move(SourceRange range, SourcePosition newPosition, T updateId, object context)
		{
			return Add(updateId, new Move(range, newPosition, context));
		}

		private SourceUpdate Add(T updateId, SourceUpdate update)
		{
			var updates = UpdatesFor(updateId);
			// Throws ArgumentException when the subclass has no list for the id.
			if (updates == null) throw new ArgumentException($"Failed to find updates for {updateId}");
			updates.Add(update);
			return update;
		}

		[Conditional("DEBUG")]
		void DumpReplacements(IEnumerable<SourceUpdate> updatesInReverseOrder)
		{
			// Prints the namespace and then each update through its ToString. This is compiled
			// only in DEBUG builds.
			Console.Error.WriteLine(GetType().Namespace);
			foreach (var update in updatesInReverseOrder)
			{
				Console.Error.WriteLine("\t{0}", update);
			}
		}
	}
}
