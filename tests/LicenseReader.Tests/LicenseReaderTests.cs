/*
 * These tests check hex parsing in Common and the KeyManager call chain on a machine with no key
 * attached, and capture each MessageBox that the code under test shows. The helper dialogOf wraps
 * a call and uses a WinForms timer to find, record and close any dialog that appears. The tests
 * assert the returned booleans, the parsed values, and the exact caption and message of each
 * dialog.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using LicenseReader;
using Xunit;

namespace LicenseReader.Tests
{
    /// <summary>
    /// One class, so the dialog tests never run in parallel. The stand-in in stubs/ has no key
    /// attached.
    /// </summary>
    public class LicenseReaderTests
    {
        /* Runs call, closes the MessageBox it shows and returns its caption and message, or null
         * when it shows none. */
        private static string[] dialogOf(Action call)
        {
            string[] seen = null;
            // A WinForms timer only ticks while a message loop runs. A modal MessageBox pumps one,
            // so a shown dialog gets polled. A call that shows no dialog returns with no tick,
            // leaving seen null.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // The dialog is recognised by a private instance field named msgbox_text,
                        // read through reflection. Forms without that field are skipped.
                        FieldInfo text = form.GetType().GetField("msgbox_text",
                            BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            seen = new string[] { form.Text, (string)text.GetValue(form) };
                            form.Close();
                            return;
                        }
                    }
                };
                timer.Start();
                call();
                timer.Stop();
            }
            return seen;
        }

        [Fact]
        public void hexInputIsCheckedAndReadOnlyWhenValid()
        {
            ushort outData = 7;
            // Parsing ignores letter case: "1a2B" gives 0x1A2B, which is 6699. Failures return 1
            // for empty input, 2 for more than four characters and 3 for a non-hex character. On
            // failure outData keeps its earlier value of 7.
            Assert.Equal(0, Common.isValidData("1a2B", Common.VALIDDATA_LENGTH, ref outData));
            Assert.Equal(0x1A2B, outData);

            outData = 7;
            Assert.Equal(1, Common.isValidData("", Common.VALIDDATA_LENGTH, ref outData));
            Assert.Equal(2, Common.isValidData("12345", Common.VALIDDATA_LENGTH, ref outData));
            Assert.Equal(3, Common.isValidData("0x1", Common.VALIDDATA_LENGTH, ref outData));
            Assert.Equal(7, outData);
        }

        [Fact]
        public void passwordIsConvertedOrRefusedWithItsDialog()
        {
            ushort v = 0;
            bool result = false;
            Assert.Null(dialogOf(() => result = Common.convertPassword("1a2B", ref v)));
            Assert.True(result);
            Assert.Equal(0x1A2B, v);

            // An empty password fails silently. Whitespace alone, below, is refused with a dialog.
            Assert.Null(dialogOf(() => result = Common.convertPassword("", ref v)));
            Assert.False(result);

            Assert.Equal(new[] { "Passwords", "Specify OverWrite Passwords to proceed." },
                dialogOf(() => result = Common.convertPassword("   ", ref v)));
            Assert.False(result);

            Assert.Equal(new[] { "Passwords", "Overwrite Passwords must be in hex with length not exceeding 4 digit." },
                dialogOf(() => result = Common.convertPassword("12345", ref v)));
            Assert.False(result);
        }

        [Fact]
        public void packetAndKeyInitialiseWithNoDialog()
        {
            bool packet = false, key = false;
            Assert.Null(dialogOf(() =>
            {
                packet = KeyManager.initializeAPIPacket();
                key = KeyManager.initializeKey();
            }));
            Assert.True(packet);
            Assert.True(key);
        }

        [Fact]
        public void findFirstKeyRefusesBadInputAndAMissingKey()
        {
            bool result = true;
            Assert.Equal(new[] { "FindFirstUnit", "Specify DeveloperID in input box to proceed." },
                dialogOf(() => result = KeyManager.findFirstKey("")));
            Assert.False(result);

            result = true;
            Assert.Equal(new[] { "FindFirstUnit", "DeveloperID must be in hex with length not exceeding 4 digits." },
                dialogOf(() => result = KeyManager.findFirstKey("12345")));
            Assert.False(result);

            result = true;
            // "A1F" is valid three-digit hex, so the input check passes. The failure and its
            // dialog come from the unit search finding no key.
            Assert.Equal(new[] { "Find Key", "Key with specified Developer ID could not be found." },
                dialogOf(() => result = KeyManager.findFirstKey("A1F")));
            Assert.False(result);
        }

        [Fact]
        public void readingACellWithNoKeyGivesNull()
        {
            // xUnit runs tests in no fixed order, so each test that needs the packet initialises
            // it first rather than relying on another test.
            Assert.True(KeyManager.initializeAPIPacket());
            Assert.Null(KeyManager.readKeyValueatAddress(Common.MEMCELL_DEVID));
        }

        [Fact]
        public void noKeyIsNotAValidDalvatorKey()
        {
            Assert.True(KeyManager.initializeAPIPacket());
            Assert.False(KeyManager.isValidDalvatorKey());
        }
    }
}
