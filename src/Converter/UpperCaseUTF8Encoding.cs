namespace Quanotra.Pain.Converter
{
    using System.Text;

    /// <summary>
    /// UTF-8 whose web name is upper-case, so that an XML declaration says encoding="UTF-8".
    /// </summary>
    public class UpperCaseUTF8Encoding : UTF8Encoding
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpperCaseUTF8Encoding" /> class.
        /// </summary>
        /// <param name="encoderShouldEmitUTF8Identifier">Whether a byte order mark is written.</param>
        public UpperCaseUTF8Encoding(bool encoderShouldEmitUTF8Identifier)
          : base(encoderShouldEmitUTF8Identifier)
        {
        }

        /// <summary>
        /// Gets the name "UTF-8".
        /// </summary>
        public override string WebName
        {
            // The base name is lower-case "utf-8"; an XmlWriter copies WebName into the
            // declaration, which MessageTests checks against "UTF-8".
            get { return base.WebName.ToUpperInvariant(); }
        }
    }
}
