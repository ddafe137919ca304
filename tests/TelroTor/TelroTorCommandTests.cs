extern alias TelroTor008;

using Xunit;
using Client = TelroTor008::TelroTor;

namespace Suite.Tests.TelroTor
{
    /// <summary>The 008 TelroTor program's own command classes, over 002's transport, against the stand-in serving that client's "," child list.</summary>
    [Collection("filter service")]
    public class TelroTorCommandTests
    {
        readonly FilterServiceFixture standIn;

        public TelroTorCommandTests(FilterServiceFixture standIn) => this.standIn = standIn;

        static Client.CommandResponse Run(Client.Command command, params string[] nameValues)
        {
            // The arguments are taken as name/value pairs, so an odd count throws on the last
            // name.
            for (int i = 0; i < nameValues.Length; i += 2)
                command.setArgument(nameValues[i], nameValues[i + 1]);
            return command.execute();
        }

        [Fact]
        public void CommandsSendTheCodesTheServiceExpects()
        {
            // Only this client reads "," as the child separator, so the finally puts back "::" for
            // the rest of the collection.
            standIn.Service.ChildSeparator = ",";
            try
            {
                Assert.Equal(1, Run(new Client.InitializeCommand()).getStatus());
                Assert.Equal(1, Run(new Client.AuthenticationCommand(), "UserName", "parent@example.com", "Password", "secret", "Command", "0", "Uninstall", "0", "S2", "SERIAL008", "S3", "").getStatus());

                Assert.Equal(1, Run(new Client.CheckInCommand()).getStatus());
                Assert.True(standIn.Service.State.CheckedIn);
                // Entries end in ';' and fields are split by ',', so Ben's colour values add
                // commas of their own with no escaping.
                Assert.Equal("101,Anna,9,5,;102,Ben,12,6,bg_color(255,0,16)text_color(255,255,255);", Run(new Client.ChildListCommand()).getArgumentForIndex("ChildList"));

                // The service sends no reply to the app blocker codes; the next reply shows they were read.
                Run(new Client.EnableAppBlockerCommand());
                Run(new Client.ChildListCommand());
                Assert.True(standIn.Service.State.AppBlockerEnabled);
                Run(new Client.DisableAppBlockerCommand());
                Run(new Client.ChildListCommand());
                Assert.False(standIn.Service.State.AppBlockerEnabled);

                Assert.Equal(1, Run(new Client.CheckOutCommand()).getStatus());
                Assert.False(standIn.Service.State.CheckedIn);
            }
            finally
            {
                standIn.Service.ChildSeparator = "::";
            }
        }

        /// <summary>The UI's migration starts TelroTor.exe -login -u"&lt;email&gt;" -p&lt;AESCrypto.Encrypt(password)&gt;; Login drops the "-p" and decrypts.</summary>
        [Fact]
        public void LoginArgumentGivesBackThePasswordTheMigrationEncrypted()
        {
            // Login strips exactly the two characters "-p" before decrypting.
            string argument = "-p" + Client.AESCrypto.Encrypt("pa55 wörd\"x");
            Assert.Equal("pa55 wörd\"x", Client.AESCrypto.Decrypt(argument.Substring(2)));
            // Encrypting the same text twice gives different output, so passwords are compared by
            // decrypting and never by their encrypted form.
            Assert.NotEqual(argument, "-p" + Client.AESCrypto.Encrypt("pa55 wörd\"x"));
        }
    }
}
