using System.Windows;

namespace miveRo
{
    /// <summary>
    /// Holds one invoice as raw XML. SendToALDENO passes it to the document client together with the
    /// file path chosen for it.
    /// </summary>
    public class Invoice : QuickBooksItem
    {
        public string invoiceXml;
        public override bool SendToALDENO()
        {
            return weldeRel.Classes.Util.SelnoToLauncher.LaunchClient(client =>
            {
                client.StoreQuickBooksInvoice(this.filePath, this.invoiceXml);
            });
        }

        public override string GetItemXml() { return invoiceXml;  }
        
        public override string TypeName { get { return "Invoice"; } }

    }
}
