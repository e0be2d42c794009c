/*
 * Tests three things: edits collected against one text and applied together, the pass loop and
 * file writing of an updater, and response-file parsing. Positions are 1-based lines and columns,
 * and a range includes its end column. Every edit refers to the original text, so earlier edits do
 * not shift the positions of later ones.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core;
using APIUpdater.Framework.Core.Replacements;
using Xunit;

namespace Tests.APIUpdater
{
    public class SourceUpdateTests
    {
        /// <summary>
        /// A text whose positions are 1-based lines and columns.
        /// </summary>
        class TextDocument : Document
        {
            readonly string text;
            /// <summary>
            /// Holds the offset of each line's first character. A line starts one past each '\n'.
            /// </summary>
            readonly List<int> lineStarts = new List<int> { 0 };

            public TextDocument(string text)
            {
                this.text = text;
                for (var i = 0; i < text.Length; i++)
                    if (text[i] == '\n')
                        lineStarts.Add(i + 1);
            }

            public override string Text => text;
            public override int GetOffset(int line, int column) => lineStarts[line - 1] + column - 1;
        }

        class Collector : UpdateCollectorBase<string>
        {
            readonly Dictionary<string, IList<SourceUpdate>> updates = new Dictionary<string, IList<SourceUpdate>> { { "file", new List<SourceUpdate>() } };
            /// <summary>
            /// A null id is treated as "file". An unknown id gets null.
            /// </summary>
            protected override IList<SourceUpdate> UpdatesFor(string updateId) => updates.GetValueOrDefault(updateId ?? "file");
        }

        const string Text = "int a = old.size;\nvar w = new OldWidget();\n";

        /// <summary>
        /// Each action records its edits in one collector, and ApplyOn then applies them all to the
        /// unchanged Text.
        /// </summary>
        static string Apply(params System.Action<Collector>[] updates)
        {
            var collector = new Collector();
            foreach (var update in updates)
                update(collector);
            return collector.ApplyOn(new TextDocument(Text));
        }

        [Fact]
        public void SeveralUpdatesApplyToOneText()
        {
            // Range (1,13)-(1,16) covers "size" inclusive, and (2,13)-(2,21) covers "OldWidget".
            // The insert at (1,1) does not move these positions.
            Assert.Equal("// x int a = old.Size;\nvar w = NewWidget2();\n", Apply(
                c => c.Replace(new SourceRange(1, 13, 1, 16), "Size", "file", null),
                c => c.Insert(new SourcePosition(1, 1), "// x ", "file", null),
                c => c.Remove(new SourceRange(2, 9, 2, 12), "file", null),
                c => c.Replace(new SourceRange(2, 13, 2, 21), "NewWidget2", "file", null)));
            // "new " moved to (1,1) lands before the replacement made at the same position.
            Assert.Equal("new long a = old.Size;\nvar w = OldWidget();\n", Apply(
                c => c.Replace(new SourceRange(1, 1, 1, 3), "long", "file", null),
                c => c.Replace(new SourceRange(1, 13, 1, 16), "Size", "file", null),
                c => c.Move(new SourceRange(2, 9, 2, 12), new SourcePosition(1, 1), "file", null)));
            Assert.Equal("a = old.size;\nint var w = new OldWidget();\n", Apply(
                c => c.Move(new SourceRange(1, 1, 1, 4), new SourcePosition(2, 1), "file", null)));
            // An insert goes before the character at its column: "w" at (2,5) becomes "www".
            Assert.Equal("int a = old.size;\nvar www = new OldWidget();\n", Apply(
                c => c.Insert(new SourcePosition(2, 5), "ww", "file", null)));
            // UpdatesFor gives null for the id "other", and Insert then throws ArgumentException.
            Assert.Throws<System.ArgumentException>(() => new Collector().Insert(new SourcePosition(1, 1), "x", "other", null));
        }

        class Updater : APIUpdaterBase
        {
            public Updater(IConfigurationProvider configuration) : base(configuration) { }

            public int Rounds;

            /// <summary>
            /// Each pass replaces "Old" with "New" in every input. The updater asks for another
            /// pass until the third run.
            /// </summary>
            protected override IEnumerable<SourceFile> RunUpdater(SourceFile[] inputs, UpdaterParameters parameters)
            {
                Rounds++;
                foreach (var input in inputs)
                    input.Contents = input.Contents.Replace("Old", "New");
                RequiresMorePasses = Rounds < 3;
                return inputs;
            }
        }

        [Fact]
        public void UpdaterRunsPassesUntilNoMoreAreAskedAndFilesKeepTheirByteOrderMark()
        {
            // Writes one file with a byte order mark and one without. Plain.cs is named relative
            // to the current directory, so the working directory is switched to the folder for
            // reading and writing. It is restored in finally before the checks that use full
            // paths.
            var folder = Directory.CreateTempSubdirectory().FullName;
            var withBom = Path.Combine(folder, "WithBom.cs");
            var plain = Path.Combine(folder, "Plain.cs");
            File.WriteAllText(withBom, "var w = new OldWidget();", new System.Text.UTF8Encoding(true));
            File.WriteAllText(plain, "OldWidget w;", new System.Text.UTF8Encoding(false));

            var rules = new ConfigurationProvider();
            var updater = new Updater(rules);
            var cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                var files = new[] { SourceFile.For(withBom), SourceFile.For("Plain.cs") };
                var updated = updater.Update(files, new UpdaterParameters(new[] { "DEBUG" }, new string[0])).ToArray();
                // Update sets the provider's Target to Scripts, runs three passes, and returns the
                // same SourceFile objects it was given.
                Assert.Equal(APIUpdaterType.Scripts, rules.Target);
                Assert.Equal((3, 3), (updater.Rounds, updater.RequiredPasses));
                Assert.Equal(files, updated);
                Assert.Equal("var w = new NewWidget();", files[0].Contents);

                foreach (var file in updated)
                    file.Write();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
            // Writing keeps each file's byte-order-mark state.
            Assert.True(SourceFile.HasBOM(withBom));
            Assert.False(SourceFile.HasBOM(plain));
            Assert.Equal("NewWidget w;", File.ReadAllText(plain));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ResponseFileGivesDefinesReferencesAndSources()
        {
            // "-d:" and "/define:" take lists split by ';' or ','. "-r:" and "/reference:" give
            // references, and "@file" is read through the callback. Other lines are sources, with
            // their quotes kept.
            var text = "-d:DEBUG;TRACE\n/define:UNITY_EDITOR,UNITY_5\n-r:/lib/UnityEngine.dll\n/reference:/lib/Other.dll\n@nested.rsp\nAssets/Script.cs\n\"Assets/With Space.cs\"\n";
            var parsed = CompilerResponseFileParser.Parse(new StringReader(text), file => file == "nested.rsp" ? "-d:NESTED\n-r:Nested.dll\nNested.cs" : null);
            // The nested file's define comes first, before those of the outer file.
            Assert.Equal(new[] { "NESTED", "DEBUG", "TRACE", "UNITY_EDITOR", "UNITY_5" }, parsed.Defines);
            Assert.Equal(new[] { "/lib/UnityEngine.dll", "/lib/Other.dll" }, parsed.References);
            Assert.Equal(new[] { "Assets/Script.cs", "\"Assets/With Space.cs\"" }, parsed.SourceFiles);
            Assert.Empty(new CompilerResponseFile().Defines);
        }
    }
}
