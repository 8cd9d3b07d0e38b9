/*
 * A WCF message contract that returns a recognized file and the drawer it belongs to. Both travel
 * as message headers, and the two-argument constructor fills both.
 */
using System.Runtime.Versioning;
using System.ServiceModel;
using weldeRel.Data;

namespace weldeRel.Classes
{
    [MessageContract]
    public class AldenoRecognitionResponse
    {
        [MessageHeader]
        public AldenoFile File { get; set; }
        [MessageHeader]
        public AldenoDrawer Drawer { get; set; }

        public AldenoRecognitionResponse()
        {

        }

        public AldenoRecognitionResponse(AldenoFile file, AldenoDrawer drawer) : this()
        {
            File = file;
            Drawer = drawer;
        }
    }
}
