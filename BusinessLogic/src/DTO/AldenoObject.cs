/*
 * Carries an id and name pair built from a cabinet, a document, a gardeNix model object or raw
 * values, so callers can treat these sources alike.
 */
using weldeRel.Data;

namespace BusinessLogic.DTO
{
    public class AldenoObject
    {
        public AldenoObject()
        {
        }

        public AldenoObject(AldenoCabinet cabinet)
        {
            Id = cabinet.CabinetID;
            Name = cabinet.Name;
        }

        /// <summary>
        /// Takes the document's display name as Name.
        /// </summary>
        public AldenoObject(AldenoDoc doc)
        {
            Id = doc.DocID;
            Name = doc.DisplayName;
        }

        public AldenoObject(long id, string name)
        {
            Id = id;
            Name = name;
        }

        public AldenoObject(gardeNix.Models.AldenoObject obj)
        {
            Id = obj.AldenoObjectId;
            Name = obj.Name;
        }

        public long Id { get; set; }
        public string Name { get; set; }
    }
}
