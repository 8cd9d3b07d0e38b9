/*
 * A XAML markup extension that supplies every value of EnumType as an array, for example as an
 * items source. It throws ArgumentException if EnumType was never set; a type that is not an enum
 * fails inside Enum.GetValues.
 */
using System;
using System.Windows.Markup;

namespace weldeRel.Classes
{
    [MarkupExtensionReturnType(typeof(object[]))]
    public class EnumValuesExtension : MarkupExtension
    {
        #region Constructors

        public EnumValuesExtension()
            : base()
        {
        }

        public EnumValuesExtension(Type enumType)
        {
            EnumType = enumType;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Maps the positional XAML argument onto this property, so the type can be given inline.
        /// </summary>
        [ConstructorArgument("enumType")]
        public Type EnumType { get; set; }

        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (EnumType == null)
            {
                throw new ArgumentException("The enum type is not set");
            }

            return Enum.GetValues(EnumType);
        }

        #endregion
    }

}
