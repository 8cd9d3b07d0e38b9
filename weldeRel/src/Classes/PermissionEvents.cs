/*
 * Declares two contracts: one holds document permissions, the other holds effective cabinet
 * permissions with a refresh call.
 */
namespace weldeRel.Classes {
    public interface IDocPermissions {
        AldenoDocPermissions Permissions { get; set; }

    }

    public interface ICabinetPermissions {
        AldenoCabinetPermissions EffectivePermissions { get; set; }
        void RefreshEffectivePermissions();
    }

}
