using System;
using System.ComponentModel;

namespace copyData
{
    public class TypeDecoder
    {
        /// <summary>
        /// Converts a value to the given type. A null value or one already of the type is returned
        /// unchanged, and any other value is read as a string by the type's own TypeConverter.
        /// </summary>
        /// <param name="value">Wartosc do zamiany</param>
        /// <param name="type">Typ docelowy</param>
        public object GetArg(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value.ToString());
        }
    }
}
