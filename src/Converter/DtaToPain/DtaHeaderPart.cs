/*
 * Reads the fields of a payment group's header at fixed offsets within its single block, which
 * must carry block number 01. The bill ID is supplied from outside and is not read from the block.
 * Blank clearing numbers come back as null, and an unknown transaction code throws.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class DtaHeaderPart : DtaPart
    {
        public DtaHeaderPart(string billId, Block block) : base(new List<Block> { block })
        {
            BillId = billId;
        }

        /// <summary>
        /// Both bounds return constants because DtaPart's constructor reads them before this
        /// class's constructor body has run.
        /// </summary>
        protected override int MinBlockNumber
        {
            get
            {
                return 1;
            }
        }

        protected override int MaxBlockNumber
        {
            get
            {
                return 1;
            }
        }

        public string BillId
        {
            get;
        }

        public DateTime RequestedProcessingDate
        {
            get
            {
                // Six characters from offset 2 are parsed with the converter's default format and
                // the invariant culture.
                return Tools.Converter.ParseDateTime(GetStringAt(0, 2, 6));
            }
        }

        public string BeneficiaryBankClearingNumber
        {
            get
            {
                // Twelve characters are read from offset 8, and a blank value gives null. A space
                // at index 5 marks a short number, which is right-trimmed, e.g. "12345" followed
                // by spaces gives "12345". Otherwise characters 2 to 6 are kept, e.g.
                // "001234567890" gives "12345".
                string bankClearingNumber = GetStringAt(0, 8, 12);
                if (Tools.Converter.IsNullOrWhiteSpace(bankClearingNumber))
                {
                    return null;
                }

                if (bankClearingNumber[5] == ' ')
                {
                    return bankClearingNumber.TrimEnd();
                }

                return bankClearingNumber.Substring(2, 5); // Remove the 2 starting '0'
            }
        }

        public string OrderingPartyBankClearingNumber
        {
            get
            {
                string orderingPartyBankClearingNumber = GetStringAt(0, 31, 7);
                if (Tools.Converter.IsNullOrWhiteSpace(orderingPartyBankClearingNumber))
                {
                    return null;
                }

                return orderingPartyBankClearingNumber.TrimEnd();
            }
        }

        public TransactionType TransactionType
        {
            get
            {
                // The three-character code at offset 48 selects the record type. Any other code
                // throws NotImplementedException, which stops DtaPayment.GetDtaPayment for that
                // group.
                switch (GetStringAt(0, 48, 3))
                {
                    case "826":
                        return TransactionType.TA826;
                    case "827":
                        return TransactionType.TA827;
                    case "830":
                        return TransactionType.TA830;
                    case "836":
                        return TransactionType.TA836;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public bool IsSalaryOrPensionPayment
        {
            get
            {
                // True only when offset 51 holds exactly "1".
                return GetStringAt(0, 51, 1) == "1";
            }
        }
    }
}
