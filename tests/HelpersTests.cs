/*
 * Checks three helpers: AtomSecurity must turn a date into different text and back, and must not
 * give the date from text written under another key and vector; JsonConvertor must fill RootObject
 * and LoginModel from replies shaped like the platform server's; VpnHelper.GetValue must give the
 * configured values, and string.Empty plus a new entry in the day's exception log for an absent
 * key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using MelsaFen.Win.Helpers;
using Xunit;

namespace MelsaFen.Win.Tests
{
    public class AtomSecurityTests
    {
        [Fact]
        public void SetupDateWrittenEncryptedReadsBackAsTheSameDate()
        {
            var security = new AtomSecurity(null, null);
            var date = new DateTime(2026, 3, 1);

            // ToShortDateString and Convert.ToDateTime both use the current culture, so the round
            // trip holds whatever date format the machine has.
            var stored = security.GetEncryptedText(date.ToShortDateString());

            Assert.NotEqual(date.ToShortDateString(), stored);
            Assert.Equal(date, Convert.ToDateTime(security.GetDecryptedText(stored)));
        }

        [Fact]
        public void ValueWrittenUnderAnotherKeyAndVectorDoesNotReadBackAsTheDate()
        {
            var date = new DateTime(2026, 3, 1).ToShortDateString();
            var stored = new AtomSecurity("OTHERKEY", "OTHERIV0").GetEncryptedText(date);

            string read;
            try
            {
                // Decrypting with the wrong key may throw, such as on bad padding, or give other
                // text; null below stands for the thrown case, and either way the date must not
                // come back.
                read = new AtomSecurity(null, null).GetDecryptedText(stored);
            }
            catch (CryptographicException)
            {
                read = null;
            }

            Assert.NotEqual(date, read);
        }

        [Fact]
        public void NullArgumentThrows()
        {
            var security = new AtomSecurity(null, null);

            Assert.Throws<ArgumentNullException>(() => security.GetEncryptedText(null));
            Assert.Throws<ArgumentNullException>(() => security.GetDecryptedText(null));
        }
    }

    public class JsonConvertorTests
    {
        [Fact]
        public void PlatformReplyGivesRootObjectWithItsValues()
        {
            // Same envelope as the platform server's replies: a header with code and
            // response_code, and a body holding the token, VPN account and channels; is_free and
            // is_new are quoted strings and are not checked.
            var json = "{\"header\":{\"code\":1,\"message\":\"Success\",\"response_code\":1},"
                + "\"body\":{\"accessToken\":\"tok123\",\"vpnUsername\":\"vpn_1001\",\"vpnPassword\":\"pw\","
                + "\"channels\":[{\"id\":2,\"name\":\"Sportscast\",\"channel_url\":\"https://sportscast.example/\",\"order\":2,\"icon_url\":null,\"is_free\":\"0\",\"is_new\":\"1\"}]}}";

            var reply = JsonConvertor.Deserialize<RootObject>(json);

            Assert.Equal(1, reply.header.code);
            Assert.Equal("tok123", reply.body.accessToken);
            Assert.Equal("vpn_1001", reply.body.vpnUsername);
            Assert.Equal("pw", reply.body.vpnPassword);
            var channel = Assert.Single(reply.body.channels);
            Assert.Equal(2, channel.id);
            Assert.Equal("Sportscast", channel.name);
            Assert.Equal("https://sportscast.example/", channel.channel_url);
            Assert.Equal(2, channel.order);
            Assert.Null(channel.icon_url);
        }

        [Fact]
        public void SignInReplyGivesLoginModel()
        {
            var login = JsonConvertor.Deserialize<LoginModel>("{\"status\":1,\"message\":\"Success\",\"uu_id\":\"1001\",\"username\":\"demo\",\"password\":\"demo1234\"}");

            Assert.Equal(1, login.status);
            Assert.Equal("1001", login.uu_id);
            Assert.Equal("demo", login.username);
        }
    }

    public class VpnHelperTests
    {
        [Fact]
        public void KeyOfTheShippedConfigGivesItsValue()
        {
            Assert.Equal("English", VpnHelper.GetValue("lang"));
            Assert.Equal("1", VpnHelper.GetValue("IsLicApplied"));
            // A key that is present with an empty value also gives string.Empty; only the log
            // entry checked in the next test tells it apart from a missing key.
            Assert.Equal(string.Empty, VpnHelper.GetValue("Setup"));
        }

        [Fact]
        public void MissingKeyGivesEmptyAndIsLogged()
        {
            // Relative to the working directory, one file per day named dd-MM-yy, so 1 March 2026
            // gives ExceptionDetailsFile/01-03-26.txt.
            var log = "ExceptionDetailsFile/" + DateTime.Today.ToString("dd-MM-yy") + ".txt";
            // Earlier runs on the same day may already have written to the file, so the test
            // checks that it grew rather than that it was created.
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;

            Assert.Equal(string.Empty, VpnHelper.GetValue("NoSuchKey"));

            Assert.True(File.Exists(log));
            Assert.True(new FileInfo(log).Length > before);
            Assert.Contains("New Exception Start", File.ReadAllText(log));
        }
    }
}
