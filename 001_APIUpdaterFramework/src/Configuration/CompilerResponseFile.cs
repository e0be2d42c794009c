/*
 * Reads compiler response file text and pulls out preprocessor defines, assembly references and
 * source file lines into a CompilerResponseFile. Parse first finds '@path' lines, loads each
 * nested file through a resolver (File.ReadAllText by default) and takes only its defines. Defines
 * from the main text follow those, while references and source files come from the main text
 * alone. Each option kind has its own regex, applied line by line, so one line can yield several
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace APIUpdater.Framework.Configuration
{
    public class CompilerResponseFile
    {
        /// <summary>
        /// Empty arrays keep every property non-null when nothing was parsed.
        /// </summary>
        public CompilerResponseFile() : this(new string[0], new string[0], new string[0])
        {
        }

        public CompilerResponseFile(IEnumerable<string> defines, IEnumerable<string> references, IEnumerable<string> sources)
        {
            Defines = defines;
            References = references;
            SourceFiles = sources;
        }

        /// <summary>
        /// Internal setters let the parser fill these through an object initializer.
        /// </summary>
        public IEnumerable<string> Defines { get; internal set; }
        public IEnumerable<string> References { get; internal set; }
        public IEnumerable<string> SourceFiles { get; internal set; }
    }

    public class CompilerResponseFileParser
    {
        private static Regex definesRegex = new Regex(@"(-|/)d(?:efine)?\s*:(?:\s*\b(?<define>\w+?)(?:\s*[,;])?\s?)+\b", RegexOptions.Multiline | RegexOptions.Compiled);
        private static Regex referencesRegex = new Regex(@"(-|/)r(?:eference)?\s*:(?:\s*[\b'""]?(?<reference>[^;,\n$]+[\b'""]?)(?:\s*[,;])?\s?)+\b", RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// Takes whole lines of two or more characters that begin at a word character or a quote,
        /// so option lines starting with '-' or '/' and '@' lines are left out.
        /// </summary>
        private static Regex sourceFilesRegex = new Regex(@"^\s*(\b(?<!-)|(?=(?:""|')))(?<sourceFile>[^\n]{2,})$", RegexOptions.Multiline | RegexOptions.Compiled);
        private static Regex responseFileRegex = new Regex(@"^\s*@(?<response_file>.*)$", RegexOptions.Multiline | RegexOptions.Compiled);

        public static CompilerResponseFile Parse(TextReader reader)
        {
            return Parse(reader, File.ReadAllText);
        }

        public static CompilerResponseFile Parse(TextReader reader, Func<string, string> responseFileResolver)
        {
            var fileContent = reader.ReadToEnd();

            var responses = ParseNamedArguments(fileContent, responseFileRegex, "response_file");
            var defines = new string[0].AsEnumerable();
            foreach (var file in responses)
            {
                var responseFileContent = responseFileResolver(file);
                defines = defines.Concat(ParseDefines(responseFileContent));
            }

            defines = defines.Concat(ParseDefines(fileContent));
            var references = ParseNamedArguments(fileContent, referencesRegex, "reference");
            var sourceFiles = sourceFilesRegex.Matches(fileContent).Cast<Match>().Select(m => m.Groups["sourceFile"].Value.Trim()).Where(sf => !string.IsNullOrWhiteSpace(sf));

            var responseFile = new CompilerResponseFile
            {
                Defines = defines,
                References = references,
                SourceFiles = sourceFiles
            };

            return responseFile;
        }

        private static IEnumerable<string> ParseDefines(string innerData)
        {
            return ParseNamedArguments(innerData, definesRegex, "define");
        }

        private static IEnumerable<string> ParseNamedArguments(string data, Regex regex, string groupname)
        {
            var arguments = new List<string>();
            using (TextReader reader = new StringReader(data))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var matches = regex.Matches(line);
                    if (matches.Count == 0)
                        continue;
                    // A repeated group keeps one capture per value, so '-d:FOO;BAR' adds FOO and
                    // BAR; the \b in the pattern stops the lazy \w+? from splitting a name.
                    arguments.AddRange(matches.Cast<Match>().SelectMany(m => m.Groups[groupname].Captures.Cast<Capture>().Select(c => c.Value.Trim())));
                }
            }
            return arguments;
        }
    }
}
