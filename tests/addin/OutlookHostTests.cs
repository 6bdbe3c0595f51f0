using Xunit;
using static BrareMex.Tests.Addin.AddinHost;

namespace BrareMex.Tests.Addin
{
    /// <summary>The add-in driven in the Outlook stand-in as a user would: the wrappers of the explorer and the
    /// inspectors answer the ribbon callbacks of their window.</summary>
    [Collection("addin")]
    public class OutlookHostTests
    {
        [Fact]
        public void SelectAndOpenContactAndMailShowLabelsAndVisibility()
        {
            Assert.Contains("selected 1 in \\\\Personal Folders\\Contacts", Run("select Contacts 1"));
            Assert.Equal("Fax\n", Run("label Contact_mnuFaxClient").Replace("\r", ""));
            Assert.Contains("button Contact_btnSettingsClientAddin: label \"Settings\", visible", Run("controls"));
            // the explorer wrapper's number search fills the contact's fax menu
            RunUntil("menu Contact_mnuFaxClient", "tag=\"+49 30 1234599\"");

            string mail = Run("select Inbox 1", "open");
            Assert.Contains("window: Microsoft.Outlook.Mail.Read mail: Offer, please call back", mail);
            Assert.Contains("menu mnuVoiceToMyPhone: label \"Voice\", hidden", Run("controls"));
            // the find button of the inspector's menu searches the sender among the contacts
            Assert.Contains("id=\"btnFindNumbers\"", Run("menu mnuSmsClient"));
            Run("click btnFindNumbers");
            RunUntil("menu mnuSmsClient", "label=\"Anna Berg - Mobile: +49 170 1111111\"");
            Assert.Contains("window: Microsoft.Outlook.Explorer", Run("close"));

            Assert.Contains("window: Microsoft.Outlook.Contact contact: Carl Dorn", Run("open Business 1"));
            Assert.Equal("Sms\n", Run("label mnuSmsClient").Replace("\r", ""));
            Assert.Contains("window: Microsoft.Outlook.Explorer", Run("close"));
        }
    }
}
