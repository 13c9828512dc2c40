/*
 * Tests WindowsVaultHelper.FindAndDeleteVaultUser against the credential store file in the test
 * HOME. Each line of that file holds a target, a type and a user name separated by tabs.
 */
namespace TelriDor.ElvoTec.OutlookConfigurator.Tests
{
    using System.ComponentModel;
    using System.IO;
    using TelriDor.ElvoTec.OutlookConfigurator.Helpers;
    using Xunit;

    /// <summary>
    /// WindowsVaultHelper through the credential-store stand-in.
    /// </summary>
    public class VaultTests
    {
        [Fact]
        public void EveryCredentialOfTheUserIsDeletedWithoutRegardToCase()
        {
            MainDriver.Reset();
            // Both of jo's entries differ from the address only in case and must be deleted; the
            // other user's line stays byte for byte.
            File.WriteAllText(MainDriver.CredentialStore, "MS.Outlook:jo\t1\tJO@contoso.example\nother\t2\tbob@other.example\nMS.Outlook:jo2\t2\tjo@CONTOSO.example\n");
            new WindowsVaultHelper().FindAndDeleteVaultUser("jo@contoso.example");
            Assert.Equal("other\t2\tbob@other.example\n", File.ReadAllText(MainDriver.CredentialStore));
        }

        [Fact]
        public void AnEmptyStoreThrowsNotFound()
        {
            MainDriver.Reset();
            File.WriteAllText(MainDriver.CredentialStore, string.Empty);
            // An empty store throws a Win32Exception with native code 1168, the code the uninstall
            // test shows in its error box.
            Assert.Equal(1168, Assert.Throws<Win32Exception>(() => new WindowsVaultHelper().FindAndDeleteVaultUser("jo@contoso.example")).NativeErrorCode);
        }
    }
}
