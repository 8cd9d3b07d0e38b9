using System;
namespace weldeRel.Commands
{
    public class TemplateCmd
    {
        public const String TemplateLists    = "TemplateList";
        public const String TemplateXmlSet    = "TemplateXmlSet";
        public const String TemplateDelete      = "TemplateDelete";
        public const String TemplateApply    = "TemplateApply";
        public const String SuggestedWordsForFolder = "SuggestedWordsForFolder";
        public const String GetAviableTemplateLib = "GetAviableTemplateLib";

        public const String GetActiveTemplateLib = "GetActiveTemplateLib";
        public const String TemplateLibListActivate = "TemplateLibListActivate";
        public const String UpdateTemplateLibRelation = "UpdateTemplateLibRelation";
        public const String UpdateTemplateOrLibAttribs = "UpdateTemplateOrLibAttribs"; 
        public const String ShredTemplate = "ShredTemplate";
        public const String ShredLibrary = "ShredLibrary";
        public const String BatchApply = "BatchApply";

        public const String Type        = "Template";
    }
}
