namespace Quanotra.Pain.Converter
{
    using System.Text;

    /// <summary>
    /// Sets the encoding to be upper-case.
    /// </summary>
    public class Utf8StringWriter : System.IO.StringWriter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Utf8StringWriter" /> class.
        /// </summary>
        /// <param name="sb">The sb.</param>
        public Utf8StringWriter(StringBuilder sb)
          : base(sb)
        {
        }

        /// <summary>
        /// Gets an UpperCaseUTF8Encoding.
        /// </summary>
        public override Encoding Encoding
        {
            // Overrides the StringWriter default of UTF-16, which XmlWriter would otherwise write
            // into the XML declaration. Each read returns a new instance.
            get { return new UpperCaseUTF8Encoding(false); }
        }
    }
}
