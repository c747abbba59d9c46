/*
 * Exposes the fields of a record that spans three to five blocks, per its MinBlockNumber and
 * MaxBlockNumber. Block 0 holds the reference, the debit account, the currency and the amount.
 * Block 1 holds the ordering-party address, and block 2 the beneficiary account and address. Block
 * 3 holds four payment-reason lines, and block 4 an end-beneficiary account and address. Every
 * field is a fixed slice read through the DtaPart helpers.
 */
using System.Collections.Generic;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Dta827Part : DtaPart
    {
        public Dta827Part(IEnumerable<Block> blocks) : base(blocks)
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
                return 5;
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
                // The 12-character amount field is right-trimmed and parsed into a decimal by
                // Tools.Converter.ParseDtaDecimal.
                return Tools.Converter.ParseDtaDecimal(this.GetStringAt(0, 102, 12).TrimEnd());
            }
        }
        
        public IEnumerable<string> OrderingPartyAddress
        {
            get
            {
                // Four address lines of 24 characters each start at position 2; Dta826Part uses
                // 20-character lines instead.
                return this.GetStringsAt(1, 2, 4, 24);
            }
        }
        
        public string BeneficiaryAccountNumber
        {
            get
            {
                // Both account numbers are 27 characters starting at position 5, with trailing
                // padding removed.
                return this.GetStringAt(2, 5, 27).TrimEnd();
            }
        }
        
        public IEnumerable<string> BeneficiaryAddress
        {
            get
            {
                return this.GetStringsAt(2, 32, 4, 24);
            }
        }
        
        public IEnumerable<string> PaymentReason
        {
            get
            {
                // Four reason lines of 28 characters each start at position 2 of block 3.
                return this.GetStringsAt(3, 2, 4, 28);
            }
        }
        
        public string EndBeneficiaryAccountNumber
        {
            get
            {
                string number = this.GetStringAt(4, 5, 27);

                // A null result from GetStringAt is returned as null instead of being trimmed.
                if (number != null)
                {
                    return number.TrimEnd();
                }

                return null;
            }
        }
        
        public IEnumerable<string> EndBeneficiaryAddress
        {
            get
            {
                return this.GetStringsAt(4, 32, 4, 24);
            }
        }
    }
}
