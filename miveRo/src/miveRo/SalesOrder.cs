/*
 * Holds one sales order as raw XML, returned by GetItemXml; SendToALDENO passes it and the chosen
 * filePath to the document client and returns LaunchClient's success flag.
 */
using System.Windows;

namespace miveRo
{
    public class SalesOrder : QuickBooksItem
    {
        public string salesOrderXml;
        public override bool SendToALDENO()
        {
            return weldeRel.Classes.Util.SelnoToLauncher.LaunchClient(client =>
            {
                client.StoreQuickBooksSalesOrder(this.filePath, this.salesOrderXml);
            });
        }

        public override string GetItemXml() { return salesOrderXml;  }

        public override string TypeName { get { return "SalesOrder"; }  }
    }
    
}
