/*
 * Pairs one update's details with its bytes decoded from Base64.
 */
namespace weldeRel.WebCheck
{
    public class UpdateReturnInfo
    {
        #region Properties
        public UpdateProperties UpdateInfo { get; set; }
        public byte[] UpdateData { get; set; }
        #endregion
    }
}
