using System;
using System.Collections.Generic;
using System.IO;
using Server.RobotAPI;

namespace Server.Serial_Connection
{
    /// <summary>
    /// The one frame format spoken with the robot over the serial port:
    ///
    ///   byte 0       0xA5, start of frame
    ///   byte 1       message id (ApiMessageId)
    ///   bytes 2..3   payload length, little-endian
    ///   bytes 4..    payload
    ///   last byte    checksum: XOR of bytes 1 to the end of the payload
    ///
    /// A request and its answer carry the same message id; the robot also sends frames of its own
    /// (the telemetry stream, debug lines). Payload values are written with BinaryWriter:
    /// little-endian integers and length-prefixed UTF-8 strings.
    /// </summary>
    public partial class Protocol
    {
        #region Constants
        public const byte Start_byte = 0xA5;
        private const int Header_length = 4;
        #endregion

        #region Methods
        /// <summary>
        /// Builds the frame that carries a message.
        /// </summary>
        public static byte[] Build_frame(ApiMessageId message_id, byte[] payload)
        {
            payload = payload ?? new byte[0];
            byte[] frame = new byte[Header_length + payload.Length + 1];
            frame[0] = Start_byte;
            frame[1] = (byte)message_id;
            frame[2] = (byte)(payload.Length & 0xFF);
            frame[3] = (byte)(payload.Length >> 8);
            Array.Copy(payload, 0, frame, Header_length, payload.Length);
            frame[frame.Length - 1] = Checksum(frame, 1, frame.Length - 2);
            return frame;
        }

        private static byte Checksum(byte[] data, int start, int count)
        {
            byte checksum = 0;
            for (int i = start; i < start + count; i++)
            {
                checksum ^= data[i];
            }
            return checksum;
        }

        /// <summary>
        /// Writes a payload with BinaryWriter.
        /// </summary>
        public static byte[] Payload(Action<BinaryWriter> write)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                write(writer);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static BinaryReader Reader(byte[] payload)
        {
            return new BinaryReader(new MemoryStream(payload ?? new byte[0]));
        }
        #endregion

        /// <summary>
        /// Collects received bytes into frames. A frame whose checksum is wrong is refused, and the
        /// search for the next start byte goes on after its first byte.
        /// </summary>
        public class Frame_reader
        {
            private readonly List<byte> buffer = new List<byte>();

            /// <summary>
            /// Adds received bytes and returns each whole, valid frame as (message id, payload).
            /// </summary>
            public List<KeyValuePair<ApiMessageId, byte[]>> Add(byte[] data, int count)
            {
                List<KeyValuePair<ApiMessageId, byte[]>> frames = new List<KeyValuePair<ApiMessageId, byte[]>>();
                for (int i = 0; i < count; i++)
                {
                    buffer.Add(data[i]);
                }
                while (true)
                {
                    int start = buffer.IndexOf(Start_byte);
                    if (start < 0)
                    {
                        buffer.Clear();
                        break;
                    }
                    buffer.RemoveRange(0, start);
                    if (buffer.Count < Header_length)
                    {
                        break;
                    }
                    int length = buffer[2] | (buffer[3] << 8);
                    if (buffer.Count < Header_length + length + 1)
                    {
                        break;
                    }
                    byte[] frame = buffer.GetRange(0, Header_length + length + 1).ToArray();
                    if (Checksum(frame, 1, frame.Length - 2) != frame[frame.Length - 1])
                    {
                        buffer.RemoveAt(0);
                        continue;
                    }
                    buffer.RemoveRange(0, frame.Length);
                    byte[] payload = new byte[length];
                    Array.Copy(frame, Header_length, payload, 0, length);
                    frames.Add(new KeyValuePair<ApiMessageId, byte[]>((ApiMessageId)frame[1], payload));
                }
                return frames;
            }
        }
    }
}
