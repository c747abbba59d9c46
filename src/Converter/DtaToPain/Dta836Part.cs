/*
 * Reads an 836 record, which must have exactly five blocks, as typed properties at fixed
 * positions. Index 0 holds the reference, debit account, date, currency and amount. The later
 * indexes hold the ordering party, the institution and IBAN, the beneficiary, and the purpose with
 * charges.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Dta836Part : DtaPart
    {
        public Dta836Part(IEnumerable<Block> blocks)
            : base(blocks)
        {
        }

        protected override int MinBlockNumber => 5;
        protected override int MaxBlockNumber => 5;

        public string ReferenceNumber => GetStringAt(0, 58, 11);
        public string AccountToBeDebited => GetStringAt(0, 69, 24).TrimEnd();
        public DateTime PaymentAmountDate => Tools.Converter.ParseDateTime(GetStringAt(0, 93, 6));
        public string PaymentAmountCurrency => GetStringAt(0, 99, 3);
        public decimal PaymentAmountValue => Tools.Converter.ParseDtaDecimal(GetStringAt(0, 102, 15).TrimEnd());

        public IEnumerable<string> OrderingPartyAddress => GetStringsAt(1, 14, 3, 35);

        public string BeneficiaryInstitutionType => GetStringAt(2, 2, 1);
        public IEnumerable<string> BeneficiaryInstitution => GetStringsAt(2, 3, 2, 35);
        /// <summary>
        /// Trailing padding is trimmed from the IBAN, while the one-character type and charge
        /// fields are returned as read.
        /// </summary>
        public string BeneficiaryIban => GetStringAt(2, 73, 35).TrimEnd();

        public IEnumerable<string> Beneficiary => GetStringsAt(3, 2, 3, 35);
        public string PurposeType => GetStringAt(4, 2, 1);
        public IEnumerable<string> Purpose => GetStringsAt(4, 3, 3, 35);
        public string Charges => GetStringAt(4, 108, 1);
    }
}
