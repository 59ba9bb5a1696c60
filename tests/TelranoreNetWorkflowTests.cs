using System.Linq;
using Telranor.eNet.Workflow.CaseNaming;
using Xunit;

namespace Tests
{
    public class TelranoreNetWorkflowCaseNamingTests
    {
        [Fact]
        public void ExtractExpressions_SplitsFieldPropertyFunctionsAndSkipRules()
        {
            var expressions = Expression.ExtractExpressions("Case {Patient.Name.Substring(0,3).Default(N/A)} {Dob.Age.SkipIfEmpty()} {Text(x)}");

            Assert.Equal(3, expressions.Count);
            var name = expressions[0];
            Assert.Equal("Patient", name.FieldName);
            Assert.Equal("Name", name.PropertyName);
            Assert.Equal(new[] { "Substring", "Default" }, name.ExpressionFunctions.Select(f => f.Name));
            Assert.Empty(name.SkipIfFunctions);
            Assert.Single(expressions[1].SkipIfFunctions);
            Assert.Empty(expressions[1].ExpressionFunctions);
            Assert.Equal(ExpressionType.Text, expressions[2].Type);
            Assert.Equal("x", expressions[2].InnerText);
        }

        [Fact]
        public void GetValue_RunsTheFunctionsInTheOrderWritten()
        {
            var substringThenDefault = Expression.Parse("{Patient.Substring(5,2).Default(N/A)}");
            var defaultThenSubstring = Expression.Parse("{Patient.Default(N/A).Substring(5,2)}");

            Assert.Equal("N/A", substringThenDefault.GetValue("ABC"));
            Assert.Equal("", defaultThenSubstring.GetValue("ABC"));
            Assert.Equal("FG", substringThenDefault.GetValue("ABCDEFGH"));
            Assert.Null(substringThenDefault.GetValue(null));
        }

        [Fact]
        public void GetValue_PicksThePartOfASplitValueThatThePropertyNames()
        {
            const string dateOfBirth = "2000-04-11|24|Years";

            Assert.Equal("2000/04/11", Expression.Parse("{Dob.Date}").GetValue(dateOfBirth));
            Assert.Equal("24 Years", Expression.Parse("{Dob.Age}").GetValue(dateOfBirth));
            Assert.Equal("24", Expression.Parse("{Dob.AgeNumber}").GetValue(dateOfBirth));
            Assert.Equal("Years", Expression.Parse("{Dob.Unit}").GetValue(dateOfBirth));
            Assert.Equal("6", Expression.Parse("{Nihss.Score}").GetValue("2|1|x|3"));
            Assert.Equal("", Expression.Parse("{Nihss.Score}").GetValue("a|b"));
        }
    }
}
