/*
 * Presents the decoded contents of a file as an in-memory stream. The constructor reads the whole
 * file into buffer. A file that starts with the gzip signature is kept as it is from its first
 * byte. For any other file, the first byte becomes the XOR key and is dropped, and every later
 * byte is XORed with that key. Read, Write, Seek, SetLength, Length and Position all work on
 * buffer and the private position. The FileStream is used only for the read at construction, the
 * Can flags, Flush and closing.
 */
#region Using Directives

using System;
using System.IO;

#endregion

namespace X3_Script_Editor
{
    public class PCKStream : Stream
    {
        private byte[] buffer;
        private FileStream fileStream;
        private bool isEncrypted;
        /// <summary>
        /// The XOR key; it is 0 for gzip files, so XORing with it changes nothing.
        /// </summary>
        private byte magic;
        /// <summary>
        /// Offset into buffer, independent of the FileStream's own position.
        /// </summary>
        private long position;

        public PCKStream(string path, FileMode mode)
        {
            fileStream = new FileStream(path, mode);
            byte first = (byte)fileStream.ReadByte();
            byte second = (byte)fileStream.ReadByte();
            if (first == 0x1f && second == 0x8b)
            {
                // this is a gzip file, not an encrypted one
                isEncrypted = false;
                magic = 0;
                fileStream.Position = 0;
                buffer = new byte[fileStream.Length];
            }
            else
            {
                isEncrypted = true;
                // Example: a first byte of 0xc9 gives the key 0x01.
                magic = (byte)(first ^ 0xc8);
                // Skips the key byte so that buffer holds only the payload; Length is then one
                // less than the file size.
                fileStream.Position = 0x01;
                buffer = new byte[fileStream.Length - 0x01];
            }
            fileStream.Read(buffer, 0, buffer.Length);

            if (isEncrypted)
            {
                for (int i = 0; i < buffer.Length; i++)
                    buffer[i] = (byte)(buffer[i] ^ magic);
            }
        }

        public override bool CanRead
        {
            get
            {
                return fileStream.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return fileStream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return fileStream.CanWrite;
            }
        }

        public override void Flush()
        {
            fileStream.Flush();
        }

        public override long Length
        {
            get { return buffer.Length; }
        }

        public override long Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Copies from Position into the destination at offset and moves Position past the
            // copied bytes. Past the end only the remaining bytes are copied and their count
            // returned; at or beyond the end 0 is returned.
            if (position < this.buffer.Length && position + count > this.buffer.Length)
            {
                // Example: with 10 bytes, position 8 and count 5, two bytes are copied, position
                // becomes 10, and 2 is returned.
                int length = (int)(this.buffer.Length - position);
                for (int i = 0; i < length; i += 1)
                    buffer[offset + i] = (this.buffer)[position + i];
                position += length;
                return length;
            }
            else if (position >= this.buffer.Length)
                return 0;
            else
            {
                for (int i = 0; i < count; i += 1)
                    buffer[offset + i] = (this.buffer)[position + i];
                position += count;
                return count;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // Example: with 10 bytes, End with offset -3 gives 7, Current +50 from there is
            // clamped to 10, and Begin -4 is clamped to 0; the clamped position is returned.
            if (origin == SeekOrigin.Begin)
                this.position = offset;
            else if (origin == SeekOrigin.Current)
                this.position = this.position + offset;
            else if (origin == SeekOrigin.End)
                this.position = this.buffer.Length + offset;
            if (this.position < 0)
                this.position = 0;
            if (this.position > this.buffer.Length)
                this.position = this.buffer.Length;
            return this.position;
        }

        public override void SetLength(long value)
        {
            // The new array starts zeroed and the shared prefix of the old content is copied in,
            // so shrinking cuts off the tail and growing pads with zero bytes. Position is left
            // unchanged.
            byte[] newBuffer = new byte[value];
            for (int i = 0; i < Math.Min(this.buffer.Length, newBuffer.Length); i += 1)
                newBuffer[i] = (this.buffer)[i];
            this.buffer = newBuffer;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Bytes are XORed with the magic and written from Position on, which moves past them;
            // for gzip files magic is 0, so they go in unchanged. Bytes past either array's end
            // are dropped.
            int length = (int)Math.Min(count, Math.Min(this.buffer.Length - position, buffer.Length - offset));
            for (int i = 0; i < length; i += 1)
                (this.buffer)[position + i] = (byte)(buffer[offset + i] ^ magic);
            position += Math.Max(length, 0);
        }

        protected override void Dispose(bool disposing)
        {
            // The underlying file is closed only on an explicit dispose.
            if (disposing)
                fileStream.Close();
            base.Dispose(disposing);
        }
    }
}
