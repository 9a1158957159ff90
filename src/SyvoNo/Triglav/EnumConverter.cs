using System;

namespace SyvoNo.Triglav
{
    public static class EnumConverter
    {
        /// <summary>
        /// Converts an enum or integral value to T by its number.
        /// </summary>
        public static T ToEnum<T>(object value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }
    }
}
