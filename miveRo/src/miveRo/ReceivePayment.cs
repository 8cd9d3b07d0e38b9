using System.Windows;

namespace miveRo
{
    /// <summary>
    /// Holds one received payment as raw XML. SendToALDENO passes it to the document client together
    /// with the file path chosen for it.
    /// </summary>
    public class ReceivePayment : QuickBooksItem
    {
        public string receivePaymentXml;
        public override bool SendToALDENO()
        {
            return weldeRel.Classes.Util.SelnoToLauncher.LaunchClient(client =>
            {
                client.StoreQuickBooksReceivePayment(this.filePath, this.receivePaymentXml);
            });
        }
        public override string GetItemXml() { return receivePaymentXml; }

        public override string TypeName { get { return "ReceivePayment"; } }
    }
}
