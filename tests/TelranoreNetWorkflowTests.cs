/*
 * Checks three parts of the eNet workflow library: how case-name templates are parsed into
 * expressions and evaluated, how a date-of-birth visibility rule counts age, and how
 * CaseEventJsonConverter writes and reads case events. The naming tests parse template text with
 * Expression and pass raw field values to GetValue. The visibility test changes the thread culture
 * and must restore it. The JSON tests share one settings object, so every round trip goes through
 * the converter in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Xunit;

namespace Tests
{
    public class TelranoreNetWorkflowCaseNamingTests
    {
        [Fact]
        public void ExtractExpressions_SplitsFieldPropertyFunctionsAndSkipRules()
        {
            // Three braced expressions. The first has field Patient, property Name and two
            // functions. The second has only a SkipIfEmpty rule. The third is a Text expression.
            // The literal 'Case ' and the spaces between braces do not become expressions, so the
            // count is 3.
            var expressions = Expression.ExtractExpressions("Case {Patient.Name.Substring(0,3).Default(N/A)} {Dob.Age.SkipIfEmpty()} {Text(x)}");

            Assert.Equal(3, expressions.Count);
            var name = expressions[0];
            Assert.Equal("Patient", name.FieldName);
            Assert.Equal("Name", name.PropertyName);
            // Functions are kept in the order they are written. SkipIfEmpty goes to
            // SkipIfFunctions instead, which is why the second expression has no
            // ExpressionFunctions.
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

            // Substring(5,2) on a three-letter value starts past its end and yields empty, and
            // Default then turns empty into N/A. In the other order, Default sees a non-empty
            // value and passes it on, and Substring then empties it.
            Assert.Equal("N/A", substringThenDefault.GetValue("ABC"));
            Assert.Equal("", defaultThenSubstring.GetValue("ABC"));
            // With eight letters, start 5 and length 2 take the sixth and seventh letters, F and
            // G.
            Assert.Equal("FG", substringThenDefault.GetValue("ABCDEFGH"));
            // A null value stays null; Default does not replace it.
            Assert.Null(substringThenDefault.GetValue(null));
        }

        [Fact]
        public void GetValue_PicksThePartOfASplitValueThatThePropertyNames()
        {
            const string dateOfBirth = "2000-04-11|24|Years";

            // The value is a date, an age number and a unit joined by '|', and the property picks
            // the part to show. Date gives the first part with dashes changed to slashes. Age
            // joins number and unit with a space.
            Assert.Equal("2000/04/11", Expression.Parse("{Dob.Date}").GetValue(dateOfBirth));
            Assert.Equal("24 Years", Expression.Parse("{Dob.Age}").GetValue(dateOfBirth));
            Assert.Equal("24", Expression.Parse("{Dob.AgeNumber}").GetValue(dateOfBirth));
            Assert.Equal("Years", Expression.Parse("{Dob.Unit}").GetValue(dateOfBirth));
            // With only two parts there is no unit, and Age gives back the raw value unchanged.
            Assert.Equal("2000-04-11|24", Expression.Parse("{Dob.Age}").GetValue("2000-04-11|24"));
            // Score adds the numeric parts and skips the rest: 2 + 1 + 3 = 6, with x ignored. When
            // no part is a number the result is empty.
            Assert.Equal("6", Expression.Parse("{Nihss.Score}").GetValue("2|1|x|3"));
            Assert.Equal("", Expression.Parse("{Nihss.Score}").GetValue("a|b"));
        }
    }

    public class TelranoreNetWorkflowVisibilityTests
    {
        [Fact]
        public void DateOfBirthRule_CountsTheAgeInADayFirstCulture()
        {
            // The thread culture carries over to later tests on this thread, so it is saved here
            // and put back in the finally block even when the assertion fails.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                // 73 days before today is 73/365 = 0.2 of a year, which is the value the == rule
                // compares with, here under a day-first culture.
                var rule = new VisibilityValue(null) { Operator = "==", Value = "0.2" };
                var dateOfBirth = DateTime.Today.AddDays(-73).ToString("yyyy-MM-dd") + "|10|Weeks";
                Assert.True(rule.IsConditionMet(dateOfBirth, ControlType.DateOfBirth));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }

    /// <summary>
    /// The case service's wire form of events, as CaseServiceProxy uploads and downloads them.
    /// </summary>
    public class TelranoreNetWorkflowCaseEventJsonTests
    {
        /// <summary>
        /// One shared settings object holding CaseEventJsonConverter, used for every write and read
        /// so that both directions go through the converter.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = new List<JsonConverter> { new CaseEventJsonConverter() }
        };

        [Fact]
        public void Events_TravelWithTheirTypeFieldsUnderDetails_AndComeBackAsTheirType()
        {
            var fieldValueEvent = new FieldValueEvent { ClientId = "A", TypeName = "FieldValue", SubTypeName = "Set", FieldName = "Weight" };
            fieldValueEvent.FieldValues.Add(new FieldValueEventFieldValue { FieldValue = "80" });
            var chatEvent = new ChatEvent
            {
                ClientId = "B", TypeName = "Chat", SubTypeName = "Send", ControlName = "Team", Text = "hello", IsPrivate = true,
                Destinations = new List<EventDestination> { new EventDestination { DeviceId = 12 } }
            };
            var notificationEvent = new NotificationEvent { TypeName = "Notification", Text = "Stroke alert", Destinations = new List<EventDestination>(), IsCriticalAlert = true };

            // The events are serialized as a list of the base type, so the converter has to choose
            // the written fields from each item's runtime type.
            var json = JsonConvert.SerializeObject(new List<CaseEvent> { fieldValueEvent, chatEvent, notificationEvent }, Settings);

            var written = JArray.Parse(json);
            // Type-specific fields land under a details object with camelCase names. They are not
            // repeated at the top level, as the missing top-level text of the chat event shows.
            Assert.Equal("Weight", (string)written[0]["details"]["fieldName"]);
            Assert.Equal("80", (string)written[0]["details"]["fieldValues"][0]["fieldValue"]);
            Assert.Null(written[1]["text"]);
            Assert.Equal("hello", (string)written[1]["details"]["text"]);

            // Reading back through the base type gives each item its concrete type again, with all
            // fields restored. The IsType checks fail if an item comes back as plain CaseEvent.
            var read = JsonConvert.DeserializeObject<List<CaseEvent>>(json, Settings);
            var readFieldValue = Assert.IsType<FieldValueEvent>(read[0]);
            Assert.Equal("A", readFieldValue.ClientId);
            Assert.Equal("Weight", readFieldValue.FieldName);
            Assert.Equal("80", readFieldValue.FieldValues.Single().FieldValue);
            var readChat = Assert.IsType<ChatEvent>(read[1]);
            Assert.Equal("Team", readChat.ControlName);
            Assert.True(readChat.IsPrivate);
            Assert.Equal(12, readChat.Destinations.Single().DeviceId);
            Assert.True(Assert.IsType<NotificationEvent>(read[2]).IsCriticalAlert);
        }

        [Fact]
        public void CustomEvent_KeepsTheEventTypeOnTopAndItsOwnNameUnderDetails()
        {
            // TypeName is the event type Custom, while Name is the custom event's own name. Both
            // are written as typeName, at different levels.
            var customEvent = new CustomEvent { TypeName = "Custom", SubTypeName = "Add", Name = "EmsArrivedEvent", ObjectId = "o1" };
            customEvent.Fields.Add(new CustomEventField { FieldName = "Eta", FieldValues = { new CustomEventFieldValue { FieldValue = "5" } } });

            var json = JsonConvert.SerializeObject(customEvent, Settings);

            var written = JObject.Parse(json);
            Assert.Equal("Custom", (string)written["typeName"]);
            Assert.Equal("EmsArrivedEvent", (string)written["details"]["typeName"]);
            var read = Assert.IsType<CustomEvent>(JsonConvert.DeserializeObject<CaseEvent>(json, Settings));
            Assert.Equal("EmsArrivedEvent", read.Name);
            Assert.Equal("o1", read.ObjectId);
            Assert.Equal("5", read.Fields.Single().FieldValues.Single().FieldValue);
        }

        [Fact]
        public void NotificationReminder_IsWrittenOnlyWithAnIntervalAndACount()
        {
            var withReminder = new NotificationEvent
            {
                TypeName = "Notification", Text = "Stroke alert", Destinations = new List<EventDestination>(),
                ReminderText = "Still waiting", ReminderIntervalInMinutes = 5, ReminderMaxCount = 3
            };
            var withoutCount = new NotificationEvent
            {
                TypeName = "Notification", Text = "Stroke alert", Destinations = new List<EventDestination>(),
                ReminderText = "Still waiting", ReminderIntervalInMinutes = 5, ReminderMaxCount = 0
            };

            var written = JObject.Parse(JsonConvert.SerializeObject(withReminder, Settings));
            Assert.Equal("Still waiting", (string)written["details"]["reminder"]["text"]);
            Assert.Equal(3, (int)written["details"]["reminder"]["maxCount"]);
            // With a count of 0 no reminder object is written at all, even though the reminder
            // text and interval are set.
            Assert.Null(JObject.Parse(JsonConvert.SerializeObject(withoutCount, Settings))["details"]["reminder"]);
        }
    }
}
