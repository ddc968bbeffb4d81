/*
 * Posts uploads built by PartnerUpload and reads the JSON that was sent. A meter ID of 0x01D2 has
 * low byte 0xD2, which is 210, and is sent as a treadmill. Only the session that is not a quick
 * start carries a program.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class PartnerUploadTests
    {
        [Fact]
        public void LowByte210IsATreadmillAndOnlyNonQuickStartSessionsCarryTheProgram()
        {
            using var app = new TestApp();
            app.SignIn();
            var (kind, quick) = PartnerUpload.Post(app, PartnerUpload.Rows(0x01D2, "QuickStart", 20));
            Assert.Equal("treadmill", kind);
            Assert.Equal(210, (int)quick["meter_id"]);
            Assert.Equal(2, (int)quick["workout_data"]["available_max_incline"]);
            // A quick-start session sends no program value at all.
            Assert.Null(quick["workout_data"]["program"]);

            var (_, program) = PartnerUpload.Post(app, PartnerUpload.Rows(0x01D2, "Interval", 20));
            Assert.Equal("custom", (string)program["workout_data"]["program"]);
            Assert.Equal(10, (int)program["workout_data"]["target_time_mins"]);
        }
    }
}
