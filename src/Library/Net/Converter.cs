/*
 * Turns text into a boolean by its first character in any case: n, f or 0 give false and anything
 * else gives true. Empty text throws from Substring.
 */
using System;
using System.Data.SqlTypes;

namespace Library.Net
{
    class Converter
    {
        public static bool StringToBoolean(string value)
        {
            switch (value.ToLower().Substring(0, 1))
            {
                case "n":
                case "f":
                case "0":
                    return false;
            }
            return true;
        }
    }
}
