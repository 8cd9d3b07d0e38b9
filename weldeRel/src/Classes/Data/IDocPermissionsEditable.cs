/*
 * Describes an object whose permission list can be loaded, edited and saved, raising
 * PermissionsChanged, and which exposes a read-only document and cabinet.
 */
using System;
using System.Collections.Generic;
using weldeRel.Data;
using weldeRel.GUI.Client;
namespace weldeRel.Classes.Data {
    public interface IDocPermissionsEditable {
        string DisplayName { get; set; }
        List<AldenoDocPermissionsModel> Permissions { get; set; }
        AldenoDoc Doc { get; }
        AldenoCabinet Cabinet { get; }
        event Action PermissionsChanged;
        void SavePermissions();
        void LoadPermissions();
    }
}
