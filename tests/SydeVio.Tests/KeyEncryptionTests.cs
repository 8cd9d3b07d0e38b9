using System;
using SydeVio;
using Xunit;

namespace SydeVio.Tests
{
    // Test values only: the term lies in the past, so the encoded text is no usable subscription.
    public class KeyEncryptionTests
    {
        [Fact]
        public void EncodedKeyDecodesToTheSameTermsWithItsValidationCheck()
        {
            var key = new AldenoSubscriptonKey("12345", new DateTime(2020, 1, 15), new DateTime(2020, 12, 31), 30, 14, 3);
            var encryption = new KeyEncryption();

            var encoded = encryption.Encode(key);
            var decoded = encryption.Decode(encoded);

            Assert.Equal("12345", decoded.RegKey);
            Assert.Equal(new DateTime(2020, 1, 15), decoded.InitiationDate);
            Assert.Equal(new DateTime(2020, 12, 31), decoded.ExpirationDate);
            Assert.Equal(30, decoded.InitiationDays);
            Assert.Equal(14, decoded.InitialWarningDays);
            Assert.Equal(3, decoded.FinalWarningDays);
            Assert.Equal("27552680", decoded.ValidationCheck);
        }

        [Fact]
        public void ARegistrationKeyThatIsNotANumberIsRejected()
        {
            var key = new AldenoSubscriptonKey("12A45", new DateTime(2020, 1, 15), new DateTime(2020, 12, 31), 30, 14, 3);

            Assert.Throws<FormatException>(() => new KeyEncryption().Encode(key));
        }
    }
}
