using System;
using System.Collections.Generic;
using System.Linq;

namespace weldeRel.Util
{
    /// <summary>
    /// Reads which features a set of feature keys unlocks. A feature key counts only when it
    /// passes RegKeyVerifier.CheckFeatureKey and was issued for this registration key (its
    /// sequence is the registration key's sequence), and only when the registration key itself is
    /// valid. Seat features (client, zonal, automated workflow) count one seat per key.
    /// </summary>
    public class KeyDecode
    {
        private readonly List<FeatureCerts> features = new List<FeatureCerts>();

        public KeyDecode(string featureKeys, string registrationKey)
        {
            foreach (AldenoFeatureKeyClientDecorator key in AldenoFeatureKeyClientDecorator.FromKeys(featureKeys, registrationKey))
            {
                if (key.IsValid)
                {
                    features.Add(key.Feature);
                }
            }
        }

        public int ClientLicenses { get { return Count(FeatureCerts.ClientLicenses); } }
        public bool OCR { get { return Has(FeatureCerts.OCR120K); } }
        public bool OCR300K { get { return Has(FeatureCerts.OCR300K); } }
        public bool OCR600K { get { return Has(FeatureCerts.OCR600K); } }
        public bool OCR12M { get { return Has(FeatureCerts.OCR12M); } }
        public bool OCR18M { get { return Has(FeatureCerts.OCR18M); } }
        public bool OCR24M { get { return Has(FeatureCerts.OCR24M); } }
        public bool HIPAA { get { return Has(FeatureCerts.HIPAA); } }
        public bool Evrinix { get { return Has(FeatureCerts.Evrinix); } }
        public bool XLink { get { return Has(FeatureCerts.XLink); } }
        public bool Retention { get { return Has(FeatureCerts.Retention); } }
        public bool Workflow { get { return Has(FeatureCerts.Workflow); } }
        public bool ActiveDirectory { get { return Has(FeatureCerts.ActiveDirectory); } }
        public bool ZonalOcr { get { return Has(FeatureCerts.Zonal); } }
        public int ZonalLicenses { get { return Count(FeatureCerts.ZonalLicenses); } }
        public bool QuickBooks { get { return Has(FeatureCerts.QuickBooks); } }
        public bool Fishbowl { get { return Has(FeatureCerts.Fishbowl); } }
        public bool AWorkflow { get { return Has(FeatureCerts.AWorkflow); } }
        public bool AutomatedWorkflow { get { return Has(FeatureCerts.AWorkflow); } }
        public int AutomatedWorkflowLicenses { get { return Count(FeatureCerts.AWorkflow); } }
        public bool RBSecurity { get { return Has(FeatureCerts.RBSecurity); } }
        public bool Versioning { get { return Has(FeatureCerts.Versioning); } }
        public bool Alerts { get { return Has(FeatureCerts.Alerts); } }
        public bool SQLServer { get { return Has(FeatureCerts.SQLServer); } }
        public bool MultiInstance { get { return Has(FeatureCerts.MultiInstance); } }

        private bool Has(FeatureCerts feature)
        {
            return features.Contains(feature);
        }

        private int Count(FeatureCerts feature)
        {
            return features.Count(f => f == feature);
        }
    }

    /// <summary>
    /// One feature key as the server settings list shows it.
    /// </summary>
    public class AldenoFeatureKeyClientDecorator
    {
        public string Key { get; set; }

        public FeatureCerts Feature { get; set; }

        /// <summary>
        /// The key passes its own check and belongs to the registration key.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Splits the comma separated key list (line breaks and blanks between keys are allowed)
        /// and checks each key against the registration key. A key is listed once.
        /// </summary>
        public static List<AldenoFeatureKeyClientDecorator> FromKeys(string featureKeys, string registrationKey)
        {
            var decorators = new List<AldenoFeatureKeyClientDecorator>();
            if (String.IsNullOrWhiteSpace(featureKeys))
            {
                return decorators;
            }

            var regVerifier = new RegKeyVerifier();
            bool regKeyValid = regVerifier.CheckRegKey(registrationKey);
            int regSequence = regVerifier.Sequence;

            foreach (string rawKey in featureKeys.Split(new[] { ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string key = rawKey.Trim();
                if (key.Length == 0 || decorators.Exists(d => d.Key == key))
                {
                    continue;
                }
                var verifier = new RegKeyVerifier();
                bool keyValid = verifier.CheckFeatureKey(key);
                bool known = Enum.IsDefined(typeof(FeatureCerts), verifier.FeatureCertType) && verifier.FeatureCertType != (int)FeatureCerts.Count;
                decorators.Add(new AldenoFeatureKeyClientDecorator
                {
                    Key = key,
                    Feature = known ? (FeatureCerts)verifier.FeatureCertType : FeatureCerts.Count,
                    IsValid = regKeyValid && keyValid && known && verifier.FeatureCertSequence == regSequence
                });
            }
            return decorators;
        }
    }
}
