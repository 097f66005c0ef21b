// Stands in for the robot's boot loader: it takes the firmware blocks the program burns, keeps the
// image, answers the ROM CRC of what it holds, and once the image is whole runs it: the release and
// test ids written in the image as "VERSION=<release>.<test>" become its identity's.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Server.RobotAPI;
using Server.Serial_Connection;

namespace Robot
{
    public partial class RobotStandIn
    {
        #region Variables
        private readonly MemoryStream firmware = new MemoryStream();
        #endregion

        #region Properties
        /// <summary>The firmware image it holds.</summary>
        public byte[] Firmware
        {
            get { lock (firmware) { return firmware.ToArray(); } }
        }

        /// <summary>True: each block is kept with one bit flipped, as over a noisy line.</summary>
        public bool Corrupt_firmware { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Firmware_block: int offset, int total length, int count, the bytes; a block at offset 0
        /// starts a new image. The answer is the length of the image held so far.
        /// rom_memory_test: the answer is the image's CRC-32 (uint) and its length (int).
        /// </summary>
        partial void Register_updates()
        {
            Handlers[ApiMessageId.Firmware_block] = request =>
            {
                BinaryReader reader = Protocol.Reader(request);
                int offset = reader.ReadInt32(), total = reader.ReadInt32();
                byte[] block = reader.ReadBytes(reader.ReadInt32());
                lock (firmware)
                {
                    if (offset == 0)
                    {
                        firmware.SetLength(0);
                    }
                    if (offset == firmware.Length)
                    {
                        if (Corrupt_firmware)
                        {
                            block[block.Length / 2] ^= 1;
                        }
                        firmware.Write(block, 0, block.Length);
                        if (firmware.Length == total)
                        {
                            Run_firmware(Encoding.ASCII.GetString(firmware.ToArray()));
                        }
                    }
                    return Protocol.Payload(w => w.Write((int)firmware.Length));
                }
            };
            Handlers[ApiMessageId.rom_memory_test] = request =>
            {
                byte[] image = Firmware;
                return Protocol.Payload(w => { w.Write(Protocol.Crc32(image)); w.Write(image.Length); });
            };
        }

        private void Run_firmware(string image)
        {
            Match version = Regex.Match(image, @"VERSION=(\d+)\.(\d+)");
            if (version.Success)
            {
                Software_release_id = int.Parse(version.Groups[1].Value);
                Software_test_id = int.Parse(version.Groups[2].Value);
            }
        }
        #endregion
    }
}
