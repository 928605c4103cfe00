using System.IO;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Recognises the binary batch format (.batch.bin). This program reads and writes batches as
    /// XML only: a binary header is recognised and refused.
    /// </summary>
    public static class BinaryBatch
    {
        private static readonly byte[] s_signature = Encoding.ASCII.GetBytes("QBATCHBIN");

        /// <summary>
        /// Returns false when the stream does not start with a binary batch header (the caller
        /// then reads it as XML); throws <see cref="ApplicationCommandException"/> when it does.
        /// </summary>
        public static bool ReadFileHeader(out int flags, out int size, out int version, out int reserved,
            out byte[] hash, BinaryReader reader)
        {
            flags = size = version = reserved = 0;
            hash = null;
            byte[] start = reader.ReadBytes(s_signature.Length);
            for (int i = 0; i < s_signature.Length; i++)
            {
                if (i >= start.Length || start[i] != s_signature[i])
                {
                    return false;
                }
            }
            throw new ApplicationCommandException("Binary batch files are not supported; save the batch as XML.");
        }

        /// <summary>The same check; the attributes are left as they are.</summary>
        public static bool ReadFileHeader(out int headerSize, out int checkData, out int dataSize, out int dataVersion,
            out byte[] headerBits, BinaryReader reader, BatchAttributes attributes)
        {
            return ReadFileHeader(out headerSize, out checkData, out dataSize, out dataVersion, out headerBits, reader);
        }
    }
}
