/*
 * Parses the compiler response file, derives rules from one API assembly on top of the default
 * configuration, and prints those rules along with the validator's messages. It then runs a
 * renaming updater and writes back each file that changed. The updater turns type and member
 * replacements into regex text renames. It collects the edits as line and column ranges of a
 * TextDocument and applies them in one pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Configuration.Validator;
using APIUpdater.Framework.Core;
using APIUpdater.Framework.Core.Replacements;
using APIUpdater.Framework.Util;

// Builds the rule set for an API assembly, validates it, and updates one source file with it.
if (args.Length != 3)
{
    Console.WriteLine("usage: APIUpdaterExample <api assembly> <compiler response file> <source file>");
    return 1;
}
// The API assembly and the source file become absolute paths. The response file is opened as
// given.
var (apiAssembly, responseFile, sourceFile) = (Path.GetFullPath(args[0]), args[1], Path.GetFullPath(args[2]));

CompilerResponseFile response;
using (var reader = File.OpenText(responseFile))
    response = CompilerResponseFileParser.Parse(reader);
Console.WriteLine("defines: " + string.Join(", ", response.Defines));
Console.WriteLine("references: " + string.Join(", ", response.References));
Console.WriteLine("sources: " + string.Join(", ", response.SourceFiles));

var rules = new[] { apiAssembly }.ComputeConfigurationProvider(DefaultConfiguration.Provider);
Console.WriteLine("rules:");
foreach (var rule in rules.All)
    Console.WriteLine("  " + rule.GetType().Name + ": " + rule);

var messages = new ConfigurationValidator(rules, new[] { apiAssembly }).Validate().ToList();
Console.WriteLine($"validator messages ({messages.Count}):");
foreach (var message in messages)
    Console.WriteLine("  " + message.TrimEnd());

var updater = new RenamingUpdater(rules);
foreach (var file in updater.Update(new[] { SourceFile.For(sourceFile) }, new UpdaterParameters(response.Defines, response.References)))
{
    file.Write();
    Console.WriteLine($"updated {file} in {updater.RequiredPasses} passes:");
    Console.WriteLine(file.Contents);
}
return 0;

/// <summary>
/// Renames the types and members that the rules replace, wherever their names stand as words.
/// </summary>
class RenamingUpdater : APIUpdaterBase
{
    public RenamingUpdater(IConfigurationProvider configuration) : base(configuration) { }

    protected override IEnumerable<SourceFile> RunUpdater(SourceFile[] inputs, UpdaterParameters parameters)
    {
        // Type renames use bare entity names, while member renames keep a leading dot so they only
        // hit text after a member access. A pair that renames to the same text is dropped.
        var renames = Configuration.TypesToReplace.Select(t => (@from: t.Source.EntityName, to: t.Target.EntityName))
            .Concat(Configuration.MemberReferencesToReplace.Select(m => (@from: "." + m.Source.MemberName, to: "." + m.Target.MemberName)))
            .Where(r => r.@from != r.to).ToList();
        foreach (var input in inputs)
        {
            var document = new TextDocument(input.Contents);
            var collector = new Collector();
            // Every match is found in the unchanged input text. Each range includes the match's
            // last character: a match of length 3 at offset 10 spans offsets 10 to 12.
            foreach (var (@from, to) in renames)
                foreach (Match match in Regex.Matches(input.Contents, Regex.Escape(@from) + @"\b"))
                    collector.Replace(new SourceRange(document.PositionOf(match.Index), document.PositionOf(match.Index + match.Length - 1)), to, 0, null);
            var updated = collector.ApplyOn(document);
            // An input with no change is not yielded.
            if (updated == input.Contents)
                continue;
            input.Contents = updated;
            RequiresMorePasses = true;
            yield return input;
        }
    }
}

/// <summary>
/// Keeps one shared update list whatever the id, so all of a file's renames land together.
/// </summary>
class Collector : UpdateCollectorBase<int>
{
    readonly List<SourceUpdate> updates = new List<SourceUpdate>();
    protected override IList<SourceUpdate> UpdatesFor(int updateId) => updates;
}

/// <summary>
/// A text whose positions are 1-based lines and columns.
/// </summary>
class TextDocument : Document
{
    readonly string text;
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

    public SourcePosition PositionOf(int offset)
    {
        var line = lineStarts.FindLastIndex(start => start <= offset);
        return new SourcePosition(line + 1, offset - lineStarts[line] + 1);
    }
}
