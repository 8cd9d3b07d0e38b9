/*
 * Carries a template image's bytes, extension and name through the base class's reflective copy;
 * Json.NET writes the bytes as a base64 string.
 */
namespace DataTransmission.DTO
{
    public class TemplateImage : DataTransferObject<DataAccess.EntityModel.TemplateImage>
    {
        public TemplateImage(){}
        public TemplateImage(DataAccess.EntityModel.TemplateImage templateImage) : base(templateImage)
        {
        }

        public byte[] Image { get; set; }

        public string ImageExtension { get; set; }

        public string ImageName { get; set; }
    }
}
