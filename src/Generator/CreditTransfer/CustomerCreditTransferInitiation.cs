/*
 * Builds one credit transfer initiation document from a message id, the sender and software names,
 * and a set of payments. The constructor validates its arguments and copies the payments into a
 * list. Write then emits the root element, a group header whose transaction count and control sum
 * come from that list, and one PmtInf per payment, numbered from one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{
    /// <summary>
    /// The pain.001.001.03.ch.02 message: a group header and one payment information a payment.
    /// </summary>
    public sealed class CustomerCreditTransferInitiation
    {
        public const string Namespace = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";

        private readonly SwiftString1To35 messageIdentification;
        private readonly ExtendedSwiftString1To70 senderName;
        private readonly ExtendedSwiftString1To70 softwareName;
        private readonly ExtendedSwiftString1To35 softwareVersion;
        private readonly List<Payment> payments;

        public CustomerCreditTransferInitiation(SwiftString1To35 messageIdentification, ExtendedSwiftString1To70 senderName,
            ExtendedSwiftString1To70 softwareName, ExtendedSwiftString1To35 softwareVersion, IEnumerable<Payment> payments)
        {
            this.messageIdentification = messageIdentification.ThrowIfNull(nameof(messageIdentification));
            this.senderName = senderName.ThrowIfNull(nameof(senderName));
            this.softwareName = softwareName.ThrowIfNull(nameof(softwareName));
            this.softwareVersion = softwareVersion.ThrowIfNull(nameof(softwareVersion));
            // ToList takes a snapshot, so later changes to the caller's sequence do not alter the
            // count, the sum or the order written.
            this.payments = payments.ThrowIfNull(nameof(payments)).ToList();
        }

        /// <summary>
        /// Writes the message; the XML declaration names the writer's encoding.
        /// </summary>
        public void Write(TextWriter textWriter)
        {
            using (XmlWriter writer = XmlWriter.Create(textWriter, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Document", Namespace);
                writer.WriteStartElement("CstmrCdtTrfInitn");
                writer.WriteStartElement("GrpHdr");
                writer.WriteElementString("MsgId", messageIdentification.Value);
                // Local clock time, formatted without fractions of a second or a zone offset.
                writer.WriteElementString("CreDtTm", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                writer.WriteElementString("NbOfTxs", payments.Count.ToString(CultureInfo.InvariantCulture));
                // Sums the amount values of all payments; for example, 100.00 and 50.5 give
                // "150.50". An empty list writes "0" here and in NbOfTxs.
                writer.WriteElementString("CtrlSum", payments.Sum(p => p.Amount.Value.Value).ToString(CultureInfo.InvariantCulture));
                writer.WriteStartElement("InitgPty");
                writer.WriteElementString("Nm", senderName.Value);
                writer.WriteStartElement("CtctDtls");
                writer.WriteElementString("Nm", softwareName.Value);
                // The software name and version go into the contact details of the initiating
                // party.
                writer.WriteElementString("Othr", softwareVersion.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                for (int i = 0; i < payments.Count; i++)
                {
                    // Passing i + 1 makes the first PmtInfId PMTINF-1.
                    payments[i].Write(writer, i + 1);
                }

                // WriteEndDocument closes the elements still open, CstmrCdtTrfInitn and Document.
                // Disposing the writer at the end of the using block then flushes the output to
                // the text writer.
                writer.WriteEndDocument();
            }
        }
    }
}
