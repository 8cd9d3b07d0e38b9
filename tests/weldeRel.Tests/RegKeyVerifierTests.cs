using weldeRel.Util;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// Registration, trial (T) and feature keys that RegKeyVerifier refuses. No key here is built
    /// to pass its checks.
    /// </summary>
    public class RegKeyVerifierTests
    {
        public RegKeyVerifierTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void RegistrationKeyWithAWrongCheckDigitIsRefused()
        {
            // Arbitrary digits: the check digit of 412345678901234 would be 9.
            const string key = "4123-4567-8901-2345";

            Assert.False(new RegKeyVerifier().CheckLUHN("4123456789012345"));
            Assert.False(new RegKeyVerifier().CheckRegKey(key));
            Assert.False(new RegKeyVerifier().CheckRegKeyAll(key));
        }

        [Fact]
        public void EmptyOrTooShortKeysAreRefused()
        {
            var verifier = new RegKeyVerifier();

            Assert.False(verifier.CheckRegKey(""));
            // Its check digit is right, the rest of a key is missing.
            Assert.False(verifier.CheckRegKey("42"));
            Assert.False(verifier.CheckTKey("T6789"));
            // A trial key that cannot be read counts as expired.
            Assert.True(verifier.CheckTKeyExpired("T6789"));
            Assert.True(verifier.CheckTKeyExpired("12345678"));
        }

        [Fact]
        public void FeatureKeysThatFailTheirCheckUnlockNothing()
        {
            var decoded = new KeyDecode("F6789BF6789B,\nFXYXYFXYXY, T6789T6789", "4123-4567-8901-2345");

            Assert.Equal(0, decoded.ClientLicenses);
            Assert.False(decoded.OCR);
            Assert.False(decoded.Workflow);
            Assert.All(AldenoFeatureKeyClientDecorator.FromKeys("F6789BF6789B,FXYXYFXYXY", "4123-4567-8901-2345"), k => Assert.False(k.IsValid));
        }
    }
}
