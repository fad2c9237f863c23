/*
 * Formats bytes as hex text for the console logs and tests a single bit of a byte. Both methods
 * are static and keep no state.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    public static class ConvertHelper
    {
        /// <summary>
        /// byte数组转string
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string ByteArrayToString(IEnumerable<byte> array)
        {
            // Each byte becomes two uppercase hex digits followed by two spaces, so {0x0A, 0xFF}
            // gives "0A  FF  ". An empty sequence gives an empty string.
            return array.Aggregate("", (current, item) => current + $"{item:X2} " + " ");
        }

        /// <summary>
        /// 判断byte中某个bit是否为1
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index">从0开始</param>
        /// <returns></returns>
        public static bool GetBit(byte data,short index)
        {
            byte value;
            // Index 0 is the least significant bit. For example, data 0x05 with index 2 picks mask
            // 0x04, and 0x05 & 0x04 equals the mask, so the result is true.
            switch (index)
            {
                case 0:
                    value = 0x01;
                    break;
                case 1:
                    value = 0x02;
                    break;
                case 2:
                    value = 0x04;
                    break;
                case 3:
                    value = 0x08;
                    break;
                case 4:
                    value = 0x10;
                    break;
                case 5:
                    value = 0x20;
                    break;
                case 6:
                    value = 0x40;
                    break;
                case 7:
                    value = 0x80;
                    break;
                // Indexes outside 0 to 7 report false instead of throwing.
                default:
                    return false;
            }

            return (data & value) == value;
        }
    }
}
