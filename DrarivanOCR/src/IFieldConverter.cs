/*
 * Contract for turning an entity-model field into a FormDirector SDK field.
 */
using System;
using Drarivan.FormDirectorSdk;
using DataAccess.EntityModel;

namespace DrarivanOCR
{
    public interface IFieldConverter
    {
        Drarivan.FormDirectorSdk.Field Convert(DataAccess.EntityModel.Field field);
    }
}
