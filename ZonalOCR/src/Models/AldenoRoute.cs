/*
 * Copies the id and name of an AldenoAccount, AldenoCabinet or AldenoDoc into one common Id and
 * Name pair. The values are read once, at construction.
 */
namespace ZonalOCR.Models
{
    using BusinessLogic.Account;

    using weldeRel.Data;

    public class AldenoRoute
    {
        public AldenoRoute(AldenoAccount account)
        {
            Id = account.Id;
            Name = account.Name;
        }

        public AldenoRoute(AldenoCabinet cabinet)
        {
            Id = cabinet.CabinetID;
            Name = cabinet.Name;
        }

        public AldenoRoute(AldenoDoc doc)
        {
            Id = doc.DocID;
            Name = doc.DisplayName;
        }

        public long Id { get; set; }
        public string Name { get; set; }
    }
}
