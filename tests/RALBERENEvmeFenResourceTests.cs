/*
 * Checks the resource getters: known keys return their table text, which also works as a composite
 * format string, while keys with no entry return null instead of throwing.
 */
using System.Globalization;
using RALBEREN.EvmeFen.Resource;
using Xunit;

namespace Tests
{
    public class RALBERENEvmeFenResourceTests
    {
        [Fact]
        public void GettersWithKnownKeysReadTheEmbeddedTables()
        {
            Assert.Equal("Unsupported record format identifier: {0}", Resources.FmtUnsupportedRecordFormatId);
            // The {0} placeholder is filled with 7 under the invariant culture, so the result does
            // not depend on the test machine's culture.
            Assert.Equal("Unsupported record format identifier: 7",
                string.Format(CultureInfo.InvariantCulture, Resources.FmtUnsupportedRecordFormatId, 7));
            Assert.Equal("EcgSelfTestSecondaryAppRunning", Resources.EcgSelfTestSecondaryAppRunning);
            Assert.Equal("BatteryUsage", NonTranslatedResources.BatteryUsage);
        }

        [Fact]
        public void GettersWithHiddenKeysFindNoEntryAndDoNotThrow()
        {
            Assert.Null(Resources.RelayUpgrade);
            Assert.Null(Resources.AudioPromptSendingData);
            Assert.Null(Resources.ShockImage);
        }
    }
}
