/*
 * Three data-contract choices; Default is zero, so an unset value reads as Default.
 */
using System.Runtime.Serialization;

namespace weldeRel.Settings
{
	[DataContract(Namespace = "ServerTasks", Name = "UserFileLeftClickAction")]
	public enum UserFileLeftClickAction
	{
		[EnumMember] Default = 0,
		[EnumMember] OpenReadOnly = 1,
		[EnumMember] CheckOut = 2
	}
}
