/*
 * Deserializes an XML document into any type T, read either from a named file opened on the first
 * Load or from a stream the caller supplies. DTDs are prohibited and no resolver is set, so the
 * reader fetches no external entities. Load closes the stream afterward, so each instance is meant
 * for a single Load.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Match3Engine
{
    public sealed class LevelLoaderXML
    {

        private string _filename;

        private Stream _inputStream;

        /// <summary>
        /// Each constructor sets exactly one of _filename and _inputStream; a null argument throws
        /// ArgumentNullException.
        /// </summary>
        public LevelLoaderXML(string filename)
        {
            if (filename == null)
            {
                throw new System.ArgumentNullException("filename");
            }
            else
            {
                _filename = filename;
                _inputStream = null;
            }
        }

        public LevelLoaderXML(Stream stream)
        {
            if (stream == null)
            {
                throw new System.ArgumentNullException("stream");
            }
            else
            {
                _filename = null;
                _inputStream = stream;
            }
        }

        public T Load<T>()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            if (_inputStream == null)
            {
                _inputStream = new FileStream(_filename, FileMode.Open);
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            T temp;
            using (XmlReader reader = XmlReader.Create(_inputStream, settings))
            {
                temp = (T)xmlSerializer.Deserialize(reader);
            }
            _inputStream.Close();

            return temp;
        }
    }
}
