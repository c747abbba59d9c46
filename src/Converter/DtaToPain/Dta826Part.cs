/*
 * Exposes the fields of a record that spans three blocks, since MinBlockNumber and MaxBlockNumber
 * are both 3. Each property cuts a fixed slice from one block through the DtaPart helpers. Block 0
 * holds the reference, the debit account, the currency and the amount. Block 1 holds the
 * ordering-party address lines. Block 2 holds the beneficiary account, address and reference.
 */
using System.Collections.Generic;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Dta826Part : DtaPart
    {
        public Dta826Part(IEnumerable<Block> blocks) : base(blocks)
        {
        }

        protected override int MinBlockNumber
        {
            get
            {
                return 3;
            }
        }

        protected override int MaxBlockNumber
        {
            get
            {
                return 3;
            }
        }
                
        public string ReferenceNumber
        {
            get
            {
                return this.GetStringAt(0, 58, 11);
            }
        }

        public string AccountToBeDebited
        {
            get
            {
                return this.GetStringAt(0, 69, 24).TrimEnd();
            }
        }

        public string PaymentAmountCurrency
        {
            get
            {
                return this.GetStringAt(0, 99, 3);
            }
        }

        public decimal PaymentAmountValue
        {
            get
            {
                // The 12-character amount field is right-trimmed and then parsed into a decimal by
                // Tools.Converter.ParseDtaDecimal.
                return Tools.Converter.ParseDtaDecimal(this.GetStringAt(0, 102, 12).TrimEnd());
            }
        }

        public IEnumerable<string> OrderingPartyAddress
        {
            get
            {
                return this.GetStringsAt(1, 2, 4, 20);
            }
        }

        public IEnumerable<string> BeneficiaryAddress
        {
            get
            {
                return this.GetStringsAt(2, 14, 4, 20);
            }
        }

        public string BeneficiaryIsrAccountNumber
        {
            get
            {
                string number = this.GetStringAt(2, 5, 9);

                // A nine-character number with four leading zeros is cut to its last five
                // characters, so "000012345" becomes "12345". Any other number is returned as
                // read.
                if (number.StartsWith("0000", System.StringComparison.Ordinal))
                {
                    return number.Substring(4);
                }

                return number;
            }
        }

        public string IsrReferenceNumber
        {
            get
            {
                string referenceNumber = this.GetStringAt(2, 94, 27);

                // This reads BeneficiaryIsrAccountNumber, so its layout rule decides this one. A
                // five-character account keeps the whole 27-character field, only right-trimmed.
                // Otherwise eleven leading zeros are dropped to leave 16 characters, and any other
                // value is returned unchanged.
                if (this.BeneficiaryIsrAccountNumber.Length == 5)
                {
                    return referenceNumber.TrimEnd();
                }
                else if (referenceNumber.StartsWith("00000000000", System.StringComparison.Ordinal))
                {
                    return referenceNumber.Substring(11);
                }

                return referenceNumber;
            }
        }
    }
}
