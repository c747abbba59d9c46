using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quanotra.Pain.Converter.Tests
{
    /// <summary>
    /// The sample inputs of the README, and the reading of a written message.
    /// </summary>
    internal static class Samples
    {
        internal static readonly XNamespace Pain = CustomerCreditTransferInitiation.Namespace;

        internal static string Dta => Path.Combine(System.AppContext.BaseDirectory, "Data", "sample.dta");

        internal static string Opae => Path.Combine(System.AppContext.BaseDirectory, "Data", "sample.opae");

        internal static string TempFile(string name)
        {
            // Each call gets its own random folder, so outputs never collide while the file name
            // stays as asked.
            string folder = Path.Combine(Path.GetTempPath(), "PainConverter.Tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        internal static string[] Read(string sample)
        {
            return File.ReadAllLines(sample, Encoding(sample));
        }

        /// <summary>
        /// Writes lines into a new file, in the encoding of the sample that they come from.
        /// </summary>
        internal static FileInfo Write(string sample, IEnumerable<string> lines)
        {
            string file = TempFile(Path.GetFileName(sample));
            File.WriteAllLines(file, lines, Encoding(sample));
            return new FileInfo(file);
        }

        private static Encoding Encoding(string sample)
        {
            System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The DTA sample is read as code page 1252 and every other path as 28591. The
            // comparison is by exact path, so Dta must be passed as built here.
            return System.Text.Encoding.GetEncoding(sample == Dta ? 1252 : 28591);
        }

        internal static XDocument Message(params Payment[] payments)
        {
            var writer = new Utf8StringWriter(new StringBuilder());
            new CustomerCreditTransferInitiation(new SwiftString1To35("MSG-1"), new ExtendedSwiftString1To70("Muster AG"),
                new ExtendedSwiftString1To70("Test"), new ExtendedSwiftString1To35("1.0"), payments).Write(writer);
            return XDocument.Parse(writer.ToString());
        }

        /// <summary>
        /// Each element of that name under a parent of that name, as the names of its children and its texts.
        /// </summary>
        internal static string[] Parts(this XDocument message, string parent, string name)
        {
            // Each entry holds the names of the direct children, then all leaf texts in document
            // order, e.g. "Nm PstlAdr: Hans Muster 3000 Bern CH".
            return message.Descendants(Pain + name).Where(e => e.Parent.Name == Pain + parent).Select(e =>
                string.Join(" ", e.Elements().Select(c => c.Name.LocalName)) + ": "
                + string.Join(" ", e.Descendants().Where(d => !d.HasElements).Select(d => d.Value))).ToArray();
        }

        /// <summary>
        /// The text of each element of that name, in the order of the message.
        /// </summary>
        internal static string[] Texts(this XDocument message, string name)
        {
            // Value joins all descendant texts of the element.
            return message.Descendants(Pain + name).Select(e => e.Value).ToArray();
        }
    }
}
