using SelsaRen.DataGenerator.Logging;
using System;
using System.Text;
using System.Xml.Serialization;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable()]
    public class VarCharDirectoryGenerator : BaseDirectoryGenerator
    {
        [XmlIgnore()]
        public Encoding EncodingText
        {
            get { return encodingText; }
            set { encodingText = value; }
        }

        [XmlIgnore()]
        public object EncodingObj
        {
            get { return this.EncodingText; }
            // The cast throws for non-Encoding values; no change notification when the same
            // encoding is set again.
            set { if (this.encodingText != (System.Text.Encoding)value) { this.encodingText = (System.Text.Encoding)value; RaisePropertyChanged("EncodingObj"); } }
        }

        /// <summary>
        /// Encoding used to turn the file bytes into text
        /// </summary>
        protected Encoding encodingText = Encoding.UTF8;

        public override object GetGeneratedObject(byte[] data)
        {
            string value = null;
            try
            {
                value = encodingText.GetString(data);

                // Falls back to the project's selected column and keeps it for later calls.
                if (SelectedColumn == null)
                    SelectedColumn = DataGeneratorProject.SelectedColumn;

                //it is not possible to insert this by a binary data, out of bounds data error is  caused, and binary support SP failure.
                if (SelectedColumn != null && value.Length > SelectedColumn.BaseColumn.Precision)
                {
                    IsOutOfBounds = true;
                    // Keeps only the first Precision characters and flags the value as out of
                    // bounds, so a 12-character string with Precision 10 keeps 10.
                    value = value.Substring(0, SelectedColumn.BaseColumn.Precision);
                }

            }
            catch 
            {
                Log.d("Error converting byte array to String", LogLevel.Info);
            }

            // Null when decoding throws.
            return value;

        }

    }
}
