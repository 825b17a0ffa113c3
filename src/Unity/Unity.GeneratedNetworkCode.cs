/*
 * Reads and writes string arrays over UNet as a ushort count followed by each string. A null array
 * is written as count 0 and read back as an empty array, not null.
 */
using UnityEngine.Networking;

namespace Unity
{
    public class GeneratedNetworkCode
    {
        public static string[] _ReadArrayString_None(NetworkReader reader)
        {
            ushort num = reader.ReadUInt16();
            if (num == 0)
            {
                return new string[0];
            }
            string[] array = new string[num];
            for (int i = 0; i < num; i++)
            {
                array[i] = reader.ReadString();
            }
            return array;
        }

        public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            // Lengths above 65535 wrap in this cast: 65537 strings write a count of 1 and only the
            // first string.
            ushort size = (ushort)value.Length;
            writer.Write(size);
            for (ushort i = 0; i < size; ++i)
            {
                writer.Write(value[i]);
            }
        }
    }
}
