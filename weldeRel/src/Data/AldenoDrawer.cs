using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [Serializable]
    [DataContract(Name = "AldenoDrawer", Namespace = "ServerTasks")]
    public class AldenoDrawer : AldenoDirectory
    {
        public AldenoDrawer()
        {
            DocType = DocType.Drawer;
        }
    }
}
