/*
 * Turns enum values into display text and pairs each value with that text, so all members of an
 * enum can be listed by description and mapped back to their value. ValueDescription.ToString
 * returns the text rather than the value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;



namespace LindenmayerTool
{
    public class ValueDescription
    {
        public ValueDescription() { }

        public ValueDescription(Enum value, string description)
        {
            this.Value = value;
            this.Description = description;
        }

        Enum _value;
        public Enum Value
        {
            get { return _value; }
            set { _value = value; }
        }

        string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public override string ToString()
        {
            return Description;
        }
 
    }

    public static class EnumHelper
    {
        /// <summary>
        /// A DescriptionAttribute on the member wins. Otherwise the name is rebuilt: Coord_X
        /// becomes "coord x" and then "Coord X", while TotalStepLength becomes "Totalsteplength"
        /// because lowering first removes the inner capitals.
        /// </summary>
        public static string Description(this Enum eValue)
        {
            var enumType = eValue.GetType();

            var memInfo = enumType.GetField(eValue.ToString());

            var descriptionAttributes = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (!descriptionAttributes.Any())
            {
                var textInfo = CultureInfo.CurrentCulture.TextInfo;
                return textInfo.ToTitleCase(textInfo.ToLower(eValue.ToString().Replace("_", " ")));
            }
            else
                return ((DescriptionAttribute)descriptionAttributes.First()).Description;
        }




        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions<TEnum>()
        where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            // The constraints allow any struct with these interfaces, so this runtime check is
            // what requires an enum. The query is lazy and runs again each time it is enumerated.
            if (!typeof(TEnum).IsEnum) throw new ArgumentException("TEnum must be an Enumeration type");

            return from e in Enum.GetValues(typeof(TEnum)).Cast<Enum>()
                   select new ValueDescription { Value = e, Description = e.Description() };
        }
        
    }

}
