// Stand-in for the product's own server (not in the tree, can't be had): the lookups of the
// accounting and legacy API jobs the client reaches without a licence key: the drawer a legacy
// API "open drawer" command names and the Fishbowl profiles, on the in-memory store.
using System;
using System.Linq;
using e4Classes;
using weldeRel.Classes.ServerTask;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        /// <summary>
        /// The command with the cabinet it names resolved to its ID, and the drawer of that
        /// cabinet named like the command's drawer name, or the error of a missing cabinet.
        /// Only the drawer name is matched: the stand-in's drawers keep no other drawer fields.
        /// </summary>
        public LegacyApiResponse DocGetDrawerFromLegacyApiCommand(LegacyApiRequest request)
        {
            RequireSession(request.CurrentUserId);
            lock (_store.Lock)
            {
                OpenDrawerCommand command = request.OpenDrawer;
                string error = command.LoadCabinets(_store.Cabinets.Values.Where(c => c.DateDeleted == default(DateTime)).ToList());
                AldenoDrawer drawer = null;
                if (string.IsNullOrEmpty(error) && _store.Cabinets.ContainsKey(command.CUID))
                {
                    drawer = DrawersOf(command.CUID, null).FirstOrDefault(d => SameName(d.DisplayName, command.Fields.DrawerName));
                }
                return new LegacyApiResponse { OpenDrawer = command, Drawer = drawer == null ? null : Output(drawer, request.CurrentUserId), ErrorMessage = error };
            }
        }

        /// <summary>
        /// The profile the Fishbowl data panel fills for a Fishbowl record ("FishbowlCustomer"
        /// ...), or null when there is none of that name.
        /// </summary>
        public AldenoProfile DocGetFishbowlProfile(long currentUserId, string profileName)
        {
            return GetProfileByName(currentUserId, profileName);
        }
    }
}
