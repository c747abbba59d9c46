/*
 * Base type for payments read from a file of 700-character lines. ReadOpaePayments reads Latin-1
 * lines lazily and wraps each one in an OpaeHeaderPart together with an optional bill id. It then
 * switches on the transaction type to build the matching subclass with its typed part. Header and
 * footer lines produce no payment, types 22, 27, 28 and 37 produce payments, and every other type
 * throws NotImplementedException. Subclasses implement GetPayment and share the helpers here for
 * the end-to-end identification, the execution date and the payment purpose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Quanotra.Pain.Generator;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;
using Quanotra.Pain.Converter.Tools;

using Quanotra.Common.Support.Extensions;

using SwiftString1To35 = Quanotra.Pain.Generator.Tools.SwiftString1To35;
using Date = Quanotra.Pain.Generator.Tools.Date;

namespace Quanotra.Pain.Converter.OpaeToPain
{
    public abstract class OpaePayment : BasePayment
    {
        protected OpaePayment(OpaeHeaderPart header, bool isCresusSalary) : base(isCresusSalary)
        {
            header.ThrowIfNull("header");

            this.header = header;
            // The flag goes to the base constructor and is also kept here for GetPaymentPurpose.
            this.isCresusSalary = isCresusSalary;
        }
        private readonly OpaeHeaderPart header;
        private readonly bool isCresusSalary;

        protected OpaeHeaderPart Header
        {
            get
            {
                return this.header;
            }
        }
        
        protected SwiftString1To35 GetEndToEndIdentification()
        {
            // BillId is used when it has non-whitespace text. Otherwise a new GUID in "N" format
            // (32 hex digits without hyphens) is generated, so each such call returns a different
            // id.
            return Builder.GetEndToEndIdentification(!String.IsNullOrWhiteSpace(this.Header.BillId)
                ? this.Header.BillId
                : Guid.NewGuid().ToString("N"));
        }
        protected Date GetRequestedExecutionDate()
        {
            return Builder.GetRequestedExecutionDate(this.Header.RequestedExecutionDate);
        }

        protected Nullable<PaymentPurpose> GetPaymentPurpose()
        {
            // Salary files get the SALA purpose; all other payments leave the purpose null.
            if (this.isCresusSalary)
            {
                return PaymentPurpose.SALA;
            }

            return null;
        }
        
        public abstract Payment GetPayment();

        public static IEnumerable<OpaePayment> ReadOpaePayments(FileInfo file, bool isCresusSalary, IEnumerable<string> billIds)
        {
            // This method is an iterator, so the null check runs only when enumeration starts, not
            // at the call.
            file.ThrowIfNull("file");

            int index = 0;

            foreach (string data in GetStrings(file))
            {
                // index counts only the payments already yielded, so bill ids are matched to
                // payment lines in order. A header line receives billIds[index] but does not use
                // up that slot. For example, after a header, billIds[0] still goes to the first
                // payment. When billIds is null or runs out, the remaining payments get a null
                // bill id.
                OpaePayment payment = GetOpaePayment(billIds != null && index < billIds.Count() ? billIds.ElementAt(index) : null, data, isCresusSalary);

                if (payment == null)
                {
                    continue;
                }

                yield return payment;

                // The counter advances only after the consumer asks for the next item past a
                // yielded payment.
                index++;
            }
        }
        
        private static OpaePayment GetOpaePayment(string billId, string data, bool isCresusSalary)
        {
            // Every line is first parsed as a header to learn its type, and that header is then
            // shared with the typed payment.
            OpaeHeaderPart header = new OpaeHeaderPart(billId, data);

            switch (header.TransactionType)
            {
                case OpaeTransactionType.Header:
                case OpaeTransactionType.Footer:
                    return null;

                case OpaeTransactionType.Opae22:
                    return GetOpae22Payment(data, header, isCresusSalary);

                case OpaeTransactionType.Opae27:
                    return GetOpae27Payment(data, header, isCresusSalary);

                case OpaeTransactionType.Opae28:
                    return GetOpae28Payment(data, header, isCresusSalary);

                case OpaeTransactionType.Opae37:
                    return GetOpae37Payment(data, header, isCresusSalary);

                case OpaeTransactionType.Opae24:
                case OpaeTransactionType.Opae32:
                case OpaeTransactionType.Opae34:
                case OpaeTransactionType.Opae38:
                default:
                    throw new NotImplementedException();
            }
        }
        
        private static IEnumerable<string> GetStrings(FileInfo file)
        {
            using (StreamReader reader = new StreamReader(file.FullName, Encoding.Latin1))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    // ReadLine strips line endings, so each line must carry exactly 700
                    // characters. A bad line throws only when it is reached, after earlier
                    // payments have already been yielded.
                    if (line.Length != 700)
                    {
                        throw new FormatException("Invalid line length");
                    }
                    
                    yield return line;
                }
            }
        }
        
        /// <summary>
        /// Each of these four factories parses the whole line again with its own typed part and
        /// pairs it with the header already parsed.
        /// </summary>
        private static Opae22Payment GetOpae22Payment(string data, OpaeHeaderPart header, bool isCresusSalary)
        {
            Opae22Part part = new Opae22Part(data);

            return new Opae22Payment(header, part, isCresusSalary);
        }

        private static Opae27Payment GetOpae27Payment(string data, OpaeHeaderPart header, bool isCresusSalary)
        {
            Opae27Part part = new Opae27Part(data);

            return new Opae27Payment(header, part, isCresusSalary);
        }

        private static Opae28Payment GetOpae28Payment(string data, OpaeHeaderPart header, bool isCresusSalary)
        {
            Opae28Part part = new Opae28Part(data);

            return new Opae28Payment(header, part, isCresusSalary);
        }

        private static Opae37Payment GetOpae37Payment(string data, OpaeHeaderPart header, bool isCresusSalary)
        {
            Opae37Part part = new Opae37Part(data);

            return new Opae37Payment(header, part, isCresusSalary);
        }
    }
}
