/*
 * Checks that a RuleSet built from the shared command-line spec permits or refuses objects
 * according to its include and exclude arguments, and that a clone decides the same way. It reuses
 * a CommandLineTests instance for the console redirection and exit-code reset, and disposes it
 * together with this class.
 */
using System;
using Xunit;

namespace Tests.Libs
{
    [Collection("Console")]
    public class RulesTests : IDisposable
    {
        /// <summary>
        /// Created per test instance, so its constructor redirects the console for these tests too.
        /// </summary>
        private readonly CommandLineTests commandLine = new CommandLineTests();

        public void Dispose()
        {
            commandLine.Dispose();
        }

        private static RuleSet Rules(params string[] args)
        {
            return new RuleSet(CommandLineTests.Parse(args), new TypeRuleFactory(), new TypeAwareMatcherFactory(false));
        }

        [Theory]
        [InlineData("type", "type", "table", true)]
        [InlineData("type", "type", "View", true)]
        [InlineData("type", "type", "Procedure", false)]
        [InlineData("TYPE", "TYPE", "Procedure", false)]
        [InlineData("Table", "dbo.Orders", null, true)]
        [InlineData("Table", "DBO.TEMP_1", null, false)]
        [InlineData("View", "dbo.Temp", null, true)]
        public void IncludeAndExcludeRulesDecide(string targetType, string target, string objectType, bool permitted)
        {
            // Type names match regardless of case here: table, View and TYPE all behave as
            // expected. The exclude names a type and a name pattern, so DBO.TEMP_1 as a Table is
            // refused while dbo.Temp as a View is kept.
            RuleSet rules = Rules("/d:x", "/include:Table,View", "/exclude:table:dbo.Temp*");

            Assert.Equal(permitted, rules.Permits(targetType, target, objectType));
            Assert.Equal(permitted, ((RuleSet)rules.Clone()).Permits(targetType, target, objectType));
        }

        [Fact]
        public void AllIsNotATypeList()
        {
            // ALL mixed into a type list makes the RuleSet constructor throw.
            Assert.Throws<RuleException>(() => Rules("/d:x", "/include:Table,ALL"));
        }
    }
}
