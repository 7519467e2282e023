/*
 * Drives the command-line parser through one XML spec held in a constant. It checks converted
 * values, filled-in defaults, rejected command lines with their exit codes, refused specs, and
 * plain, HTML and titled help. Each test instance redirects Console.Out into a StringWriter and
 * resets Environment.ExitCode, so a test can assert both the printed messages and the exit code
 * left by its parse; Dispose puts both back. ParseSpec feeds a spec string to the parser as a
 * UTF-8 stream, so a test can edit the spec with string replacements first. The title tests parse
 * inside a second AppDomain and read the printed help back through that domain's data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace Tests.Libs
{
    /// <summary>
    /// The shared Console collection keeps xUnit from running these tests in parallel with other
    /// classes that swap Console.Out or rely on the exit code.
    /// </summary>
    [Collection("Console")]
    public class CommandLineTests : IDisposable
    {
        /// <summary>
        /// Used by every test here and by RulesTests. It declares a required string with alias d,
        /// an int bounded 1 to 16 with default 4, an enum that refers to the modes list, a
        /// repeatable string, and a repeatable compound of two strings split on a colon.
        /// </summary>
        internal const string Spec =
@"<commandLine xmlns='http://www.zalrilio.com/CommandLine/CommandLineMetaDefinition.xsd' name='restore'>
  <product>Object Restore</product>
  <version>1.0</version>
  <copyright>(c) Example</copyright>
  <command>restore.exe</command>
  <description>Restores objects from a backup.</description>
  <argument name='database' alias='d' type='string' values='single' required='true'>
    <shortDescription>The database to read.</shortDescription>
  </argument>
  <argument name='threads' type='int' values='single' min='1' max='16' default='4'>
    <shortDescription>Worker threads.</shortDescription>
  </argument>
  <argument name='mode' type='enum' ref='modes' values='single' default='full'>
    <shortDescription>What to restore.</shortDescription>
  </argument>
  <argument name='include' type='string' values='single' occurrences='multi' valueDisplayName='types'>
    <shortDescription>Object types to restore.</shortDescription>
  </argument>
  <argument name='exclude' type='compound' values='single' occurrences='multi' delimiter=':'>
    <shortDescription>Objects to leave out.</shortDescription>
    <compoundDefinition>
      <subType type='string' values='single' display='type' />
      <subType type='string' values='single' display='name' />
    </compoundDefinition>
  </argument>
  <enum name='modes'>
    <value user='full' alias='f'>Everything.</value>
    <value user='schema' alias='s'>Only the schema.</value>
  </enum>
</commandLine>";

        /// <summary>
        /// Captured before the constructor redirects output, so Dispose can restore the real
        /// console.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        internal readonly StringWriter Output = new StringWriter();

        public CommandLineTests()
        {
            // Reset before each test because the exit code is process-wide and a failed parse in
            // an earlier test would otherwise still be visible here.
            Environment.ExitCode = 0;
            Console.SetOut(Output);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Environment.ExitCode = 0;
        }

        internal static ArgumentParser Parse(params string[] args)
        {
            return ParseSpec(Spec, args);
        }

        private static ArgumentParser ParseSpec(string spec, params string[] args)
        {
            // The parser reads its spec from a stream, and encoding the string as UTF-8 lets tests
            // hand it an edited copy.
            return CommandLineParser.Parse(new MemoryStream(Encoding.UTF8.GetBytes(spec)), args);
        }

        [Fact]
        public void GoodValuesAreConvertedAndDefaultsFilledIn()
        {
            // Uses the alias /d, a dash prefix and an upper-case name with the enum alias s, and
            // repeats /include. Threads and exclude are left out, so the test checks the default
            // of 4 and a null for an absent argument.
            ArgumentParser parser = Parse("/d:Sales", "-MODE:s", "/include:Table", "/include:View");

            Assert.NotNull(parser);
            Assert.Equal("Sales", parser.GetValue("database"));
            Assert.Equal("schema", parser.GetValue("mode"));
            Assert.Equal(4, parser.GetValue("threads"));
            Assert.Equal(new List<object> { "Table", "View" }, parser.GetValue("include"));
            Assert.Null(parser.GetValue("exclude"));
            Assert.Equal(0, Environment.ExitCode);
        }

        [Theory]
        [InlineData(new[] { "/d:x", "/threads:40" }, (int)ExitCode.ValueOutOfRange, "must be a number from 1 to 16")]
        [InlineData(new[] { "/d:x", "/threads:many" }, (int)ExitCode.InvalidValueFormat, "/threads")]
        [InlineData(new[] { "/d:x", "/bogus" }, (int)ExitCode.InvalidCommandLine, "Unknown argument: /bogus")]
        [InlineData(new[] { "/d:x", "/mode:partial" }, (int)ExitCode.InvalidCommandLine, "\"partial\" is not a valid value for /mode")]
        [InlineData(new[] { "/threads:2" }, (int)ExitCode.InvalidCommandLine, "Missing required argument(s): /database")]
        [InlineData(new[] { "/d:x", "/d:y" }, (int)ExitCode.InvalidCommandLine, "may be given only once")]
        public void BadCommandLinesAreRejectedWithTheirExitCode(string[] args, int code, string message)
        {
            // A bad command line yields a null parser, sets the matching ExitCode value and prints
            // a message to the captured console.
            Assert.Null(Parse(args));
            Assert.Equal(code, Environment.ExitCode);
            Assert.Contains(message, Output.ToString());
        }

        // The spec's requireOneOf list is checked first; without it the parser reports what is
        // missing. A required argument may exclude all others.
        [Theory]
        [InlineData("name='restore'", "name='restore'", "Missing required argument(s): /database.")]
        [InlineData("name='restore'", "name='restore' requireOneOf='database, threads'", "Missing required argument(s): database, threads.")]
        [InlineData("alias='d'", "alias='d' excludes='*'", "Missing required argument(s): /database.")]
        public void NoArgumentsReportTheMinimumRequirementsUnderOneTitle(string from, string to, string message)
        {
            // Each case rewrites the spec and passes no arguments at all. IndexOf equals
            // LastIndexOf only when the title occurs at most once, so the last assert catches a
            // title printed twice.
            Assert.Null(ParseSpec(Spec.Replace(from, to)));
            Assert.Equal((int)ExitCode.InvalidCommandLine, Environment.ExitCode);
            string output = Output.ToString();
            Assert.Contains(message, output);
            Assert.Equal(output.IndexOf("Object Restore V1.0"), output.LastIndexOf("Object Restore V1.0"));
        }

        [Theory]
        [InlineData("type='int' values='single' min", "type='integer' values='single' min")]
        [InlineData("<enum name='modes'>", "<unknown /><enum name='modes'>")]
        public void SpecsOutsideTheSchemaAreRefused(string from, string to)
        {
            // Renaming the type to integer or adding an unknown element takes the spec outside its
            // schema. The parse then fails with InvalidMetaDefinition, although /d:x alone would
            // be a valid command line.
            Assert.Null(ParseSpec(Spec.Replace(from, to), "/d:x"));
            Assert.Equal((int)ExitCode.InvalidMetaDefinition, Environment.ExitCode);
        }

        [Fact]
        public void PlainHelpListsTheOptions()
        {
            // Help returns null like a failed parse but leaves the exit code at 0, as the last
            // assert checks.
            Assert.Null(Parse("/?"));

            string help = Output.ToString();
            Assert.Contains("Restores objects from a backup.", help);
            Assert.Contains("/database:<database> (Alias: /d) REQUIRED" + Environment.NewLine + "    The database to read.", help);
            Assert.Contains("/threads:<threads> [Default: 4]", help);
            Assert.Contains("/exclude:<type>:<name>", help);
            // Neither /outputwidth nor /help is declared in the spec, so these lines come from the
            // parser itself.
            Assert.Contains("/outputwidth:<columns>", help);
            Assert.Contains("/help (Alias: /?)", help);
            Assert.Equal(0, Environment.ExitCode);
        }

        // A tool runs as the entry assembly, whose name and version are only defaults for the
        // spec's; the stand-in SQL Server (without arguments it prints its usage) plays the tool.
        [Fact]
        public void HelpTitleIsTheSpecsOwnUnderAnEntryAssembly()
        {
            string help = HelpUnderAnEntryAssembly(PrintHelp);

            Assert.StartsWith("Object Restore V1.0" + Environment.NewLine, help);
            Assert.Contains(Environment.NewLine + "restore.exe -", help);
        }

        // The stand-in's assembly carries no copyright either, so neither source gives one.
        [Fact]
        public void SpecWithoutCopyrightPrintsItsHelpUnderAnEntryAssembly()
        {
            string help = HelpUnderAnEntryAssembly(PrintHelpWithoutCopyright);

            Assert.StartsWith("Object Restore V1.0" + Environment.NewLine, help);
            Assert.DoesNotContain("Copyright", help);
            Assert.Contains("/database:<database> (Alias: /d) REQUIRED", help);
        }

        private static string HelpUnderAnEntryAssembly(CrossAppDomainDelegate print)
        {
            // A fresh domain with the current setup. The stub assembly executed there becomes that
            // domain's entry assembly, and the test domain is left untouched.
            AppDomain tool = AppDomain.CreateDomain("tool", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Executing the stub's entry point must finish first, so that the parse run by the
                // callback sees the stub as the entry assembly.
                tool.ExecuteAssembly(typeof(SqlServerStub.StubServer).Assembly.Location);
                // The callback runs inside the tool domain. The static print methods need no test
                // instance to cross over, and the help comes back as a string rather than a shared
                // object.
                tool.DoCallBack(print);
                return (string)tool.GetData("help");
            }
            finally
            {
                // Unloading discards the domain together with the console redirection that
                // PrintHelpOf made inside it.
                AppDomain.Unload(tool);
            }
        }

        private static void PrintHelp()
        {
            PrintHelpOf(Spec);
        }

        private static void PrintHelpWithoutCopyright()
        {
            PrintHelpOf(Spec.Replace("<copyright>(c) Example</copyright>", ""));
        }

        private static void PrintHelpOf(string spec)
        {
            StringWriter output = new StringWriter();
            // Console state belongs to each AppDomain, so this redirection affects only the tool
            // domain.
            Console.SetOut(output);
            ParseSpec(spec, "/?");
            // The caller reads this value with GetData after the callback returns, because the
            // StringWriter itself stays in the tool domain.
            AppDomain.CurrentDomain.SetData("help", output.ToString());
        }

        [Fact]
        public void HtmlHelpIsMarkedUp()
        {
            // /html together with /help switches the help to HTML, where the angle brackets of the
            // argument syntax become entities.
            Assert.Null(Parse("/help", "/html"));

            string help = Output.ToString();
            Assert.Contains("<TITLE>", help);
            Assert.Contains("<H3 CLASS=\"ToolCmdLine\">Options</H3>", help);
            Assert.Contains("/database:&lt;database&gt;", help);
            Assert.Contains("<EM CLASS=\"ToolCmdLine\">Required</EM>", help);
            Assert.EndsWith("</HTML>", help.TrimEnd());
        }
    }
}
