/*
 * A serializable record of per-cabinet counts: drawers, folders and files, each with a deleted
 * count, plus the disk space the files use in bytes. The parameterless constructor zeroes every
 * counter and gives the cabinet id -1 and an empty name. The two-argument constructor runs that
 * first and then sets the cabinet identity.
 */
using System.Runtime.Serialization;
using System;

namespace weldeRel.Classes
{
    [DataContract(Name = "AldenoCabinetStatistics", Namespace = "ServerTasks")]
    public class AldenoCabinetStatistics
    {
        #region DataMembers

        #region Cabinet
        [DataMember]
        public Int64 CabinetID { get; set; }
         [DataMember]
        public string CabinetName { get; set; }
       #endregion Cabinet

        #region Drawer

        [DataMember]
        public Int64 Drawers { get; set; }
        [DataMember]
        public Int64 DrawersDeleted { get; set; }

        #endregion Drawer

        #region Folder

        [DataMember]
        public Int64 Folders { get; set; }
        [DataMember]
        public Int64 FoldersDeleted { get; set; }

        #endregion Folder

        #region Files

        [DataMember]
        public Int64 Files { get; set; }
        [DataMember]
        public Int64 FilesDeleted { get; set; }
		[DataMember]
		public Int64 FilesDiskSpaceBytes { get; set; }
		#endregion Files
		#endregion DataMembers

		#region Initializers

		public AldenoCabinetStatistics()
        {
            #region Cabinet
            CabinetID = -1;
            CabinetName = string.Empty;
            #endregion Cabinet

            #region Drawer
            // Chained assignment runs right to left, so DrawersDeleted, Drawers and the local sum3
            // all become 0.
            Int64 sum3 = Drawers 
                = DrawersDeleted = 0;
            #endregion Drawer

            #region Folder
           // sum3 carries that 0 into both folder counters, and sum2 then holds the same 0.
           Int64 sum2 = Folders 
               = FoldersDeleted = sum3;
            #endregion Folder

            #region Files
            Int64 sum1 = Files =
            FilesDeleted = sum2;
            #endregion Files

			// The 0 passed along sum3, then sum2, then sum1 ends here, so all seven counters start
			// at zero.
			FilesDiskSpaceBytes = sum1;
        }
        /// <summary>
        /// Chaining to this() zeroes the counters before the cabinet id and name are set.
        /// </summary>
        public AldenoCabinetStatistics(Int64 cabId, string cabName) : this()
        {
            CabinetID = cabId;
            CabinetName = cabName;
        }

        #endregion Initializers

    }
}
