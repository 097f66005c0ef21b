namespace Server.Serial_Connection
{
    public partial class Protocol
    {
        #region Methods
        /// <summary>
        /// CRC-32 (IEEE, reflected 0xEDB88320): the robot's check of the firmware it holds, which the
        /// program compares with the same sum of the burned file.
        /// </summary>
        public static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
                }
            }
            return ~crc;
        }
        #endregion
    }
}
