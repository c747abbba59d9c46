/*
 * Exposes an 830 record, which spans four to six blocks, as typed properties read from fixed
 * slices through the base class helpers. Trailing padding is trimmed from account and institution
 * numbers. Dates and amounts are parsed only when their property is read, and again on every read.
 */
using Quanotra.Pain.Converter.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Dta830Part : DtaPart
    {
        public Dta830Part(IEnumerable<Block> blocks)
            : base(blocks)
        {
        }

        protected override int MinBlockNumber => 4;
        protected override int MaxBlockNumber => 6;

        public string ReferenceNumber => GetStringAt(0, 58, 11);
        public string AccountToBeDebited => GetStringAt(0, 69, 24).TrimEnd();
        public DateTime PaymentAmountDate => Tools.Converter.ParseDateTime(GetStringAt(0, 93, 6));
        public string PaymentAmountCurrency => GetStringAt(0, 99, 3);
        public decimal PaymentAmountValue => Tools.Converter.ParseDtaDecimal(GetStringAt(0, 102, 15).TrimEnd());

        public IEnumerable<string> OrderingPartyAddress => GetStringsAt(1, 14, 4, 24);

        public string BeneficiaryInstitutionType => GetStringAt(2, 2, 1);
        public string BeneficiaryInstitutionNumber => GetStringAt(2, 6, 21).TrimEnd();

        public IEnumerable<string> BeneficiaryInstitutionData => GetStringsAt(2, 27, 4, 24);

        /// <summary>
        /// When the institution data has exactly four lines and the fourth is two characters long,
        /// that line decides, and only "CH" counts as domestic. Otherwise the first character of
        /// the field at offset 123 must be '0'. Example: data ending in "DE" gives false even if
        /// that flag is '0'.
        /// </summary>
        public bool IsDomesticFinancialInstitution
        {
            get
            {
                char fiType = GetStringAt(2, 123, 5)[0];
                string[] beneficiaryInstitutionDataParts = this.BeneficiaryInstitutionData.ToArray();
                if (beneficiaryInstitutionDataParts.Length == 4 && beneficiaryInstitutionDataParts[3].Length == 2)
                {
                    return beneficiaryInstitutionDataParts[3] == "CH";
                }
                return fiType == '0';
            }
        }

        public string BeneficiaryAccountNumber => GetStringAt(3, 5, 21).TrimEnd();
        public IEnumerable<string> BeneficiaryAddress => GetStringsAt(3, 26, 4, 24);
        public IEnumerable<string> PaymentReason => GetStringsAt(4, 2, 4, 30);
        public IEnumerable<string> PaymentInstructions => GetStringsAt(5, 2, 4, 30);
    }
}
