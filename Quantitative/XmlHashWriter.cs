using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// An XML writer that stamps the document it writes with a hash: the document is kept until
    /// <see cref="ComputeAndWriteHash"/>, which puts the SHA-256 of the root element (with the
    /// hash attribute left out) as that attribute on the root and writes the document to the
    /// stream. <see cref="CheckHashCode(Stream, string)"/> recomputes and compares it.
    /// </summary>
    public class XmlHashWriter : XmlTextWriter
    {
        private readonly Stream m_target;
        private readonly MemoryStream m_buffer;
        private readonly string m_hashAttribute;

        public XmlHashWriter(Stream stream, Encoding encoding, string hashAttribute)
            : this(stream, encoding, hashAttribute, new MemoryStream())
        {
        }

        private XmlHashWriter(Stream stream, Encoding encoding, string hashAttribute, MemoryStream buffer)
            : base(buffer, encoding)
        {
            m_target = stream;
            m_buffer = buffer;
            m_hashAttribute = hashAttribute;
        }

        /// <summary>The hash written by <see cref="ComputeAndWriteHash"/>; null before.</summary>
        internal string HashCode { get; private set; }

        /// <summary>Hashes the complete document, adds the hash to its root and writes it to the stream.</summary>
        public void ComputeAndWriteHash()
        {
            Flush();
            XmlDocument document = Load(new MemoryStream(m_buffer.ToArray(), false));
            XmlElement root = document.DocumentElement;
            root.RemoveAttribute(m_hashAttribute);
            HashCode = ComputeHash(root);
            root.SetAttribute(m_hashAttribute, HashCode);
            document.Save(m_target);
            m_target.Flush();
        }

        /// <summary>
        /// True when the document in the stream carries the hash attribute and it matches the
        /// document; false when it lacks one, does not match, or is no XML.
        /// </summary>
        public static bool CheckHashCode(Stream stream, string hashAttribute)
        {
            try
            {
                XmlElement root = Load(stream).DocumentElement;
                string hash = root.GetAttribute(hashAttribute);
                root.RemoveAttribute(hashAttribute);
                return hash.Length != 0 && hash == ComputeHash(root);
            }
            catch (XmlException)
            {
                return false;
            }
        }

        private static XmlDocument Load(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.XmlResolver = null;
            document.Load(stream);
            return document;
        }

        private static string ComputeHash(XmlElement root)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(root.OuterXml));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
