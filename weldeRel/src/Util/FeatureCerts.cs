/*
 * Numbers licensable features contiguously from 0 under the ServerTasks data contract namespace,
 * so Count takes 23, the number of features.
 */
using System.Runtime.Serialization;

namespace weldeRel.Util
{
	[DataContract(Namespace = "ServerTasks", Name = "FeatureCerts")]
	public enum FeatureCerts
	{
		[EnumMember] ClientLicenses = 0,
		/// <summary>
		/// Values differ from the matching SettingsServer keys: OCR120K is 1 here but 18 there.
		/// </summary>
		[EnumMember] OCR120K = 1,
		[EnumMember] HIPAA = 2,
		[EnumMember] Evrinix = 3,
		[EnumMember] OCR300K = 4,
		[EnumMember] XLink = 5,
		[EnumMember] Retention = 6,
		[EnumMember] Workflow = 7,
		[EnumMember] ActiveDirectory = 8,
		[EnumMember] Zonal = 9,
		[EnumMember] QuickBooks = 10,
		[EnumMember] Fishbowl = 11,
		[EnumMember] AWorkflow = 12,
		[EnumMember] RBSecurity = 13,
		[EnumMember] Versioning = 14,
		[EnumMember] Alerts = 15,
		[EnumMember] SQLServer = 16,
		[EnumMember] OCR600K = 17,
		[EnumMember] OCR12M = 18,
		[EnumMember] OCR18M = 19,
		[EnumMember] OCR24M = 20,
		[EnumMember] MultiInstance = 21,
		[EnumMember] ZonalLicenses = 22,
		[EnumMember] Count
	}
}
