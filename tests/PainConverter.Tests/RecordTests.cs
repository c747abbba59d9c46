/*
 * Tests the reading of DTA and OPAE sample files into payment records, the payment each record
 * becomes, and the text, amount and IBAN helpers those payments use. Each test reads a sample or
 * edits copies of its lines that Samples writes to temporary files, to provoke a failure or choose
 * a field value.
 */
using System;
using System.IO;
using System.Linq;
using Quanotra.Pain.Converter.DtaToPain;
using Quanotra.Pain.Converter.OpaeToPain;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;
using Xunit;

namespace Quanotra.Pain.Converter.Tests
{
    public class RecordTests
    {
        [Fact]
        public void DtaRecordsStartAtBlockOneAndBecomeThePaymentTheirCodeChooses()
        {
            // The bill ids are handed to the records in order, so only the first two records
            // receive one.
            var records = DtaPayment.Create(Block.ReadBlocks(new FileInfo(Samples.Dta)), new[] { "BILL-1", "BILL-2" }).ToList();

            // Characters 3 to 5 of each record class name give its type number, listed here in
            // file order.
            Assert.Equal(
                new[] { "826", "827", "827", "827", "830", "830", "830", "836", "836", "836" },
                records.Select(r => r.GetType().Name.Substring(3, 3)));
            Assert.Equal(new[] { "BILL-1", "BILL-2", null }, records.Take(3).Select(r => r.DtaHeaderPart.BillId));
            // Records of one type number can become different payment classes, for example 827
            // gives both BankIsPayment and DomesticPayment, so the content of each record decides.
            Assert.Equal(
                new[]
                {
                    typeof(IsrPayment), typeof(BankIsPayment), typeof(DomesticPayment), typeof(BankIsPayment),
                    typeof(DomesticPayment), typeof(DomesticForeignCurrencyPayment), typeof(InternationalPayment),
                    typeof(DomesticPayment), typeof(DomesticForeignCurrencyPayment), typeof(InternationalPayment),
                },
                records.Select(r => r.GetPayment().GetType()));
        }

        [Fact]
        public void ADtaLineOfAnotherLengthIsRefused()
        {
            var lines = Samples.Read(Samples.Dta).Take(3).ToArray();
            // Trimming trailing spaces shortens the second line; ToList forces the lazy read so
            // the exception is thrown inside Assert.Throws.
            lines[1] = lines[1].TrimEnd();

            Assert.Throws<FormatException>(() => Block.ReadBlocks(Samples.Write(Samples.Dta, lines)).ToList());
        }

        [Fact]
        public void OpaeLinesSkipTheHeaderAndTheTotal()
        {
            // Five payments come from the sample because its header and total lines yield none.
            var records = OpaePayment.ReadOpaePayments(new FileInfo(Samples.Opae), false, null).ToList();

            Assert.Equal(
                new[] { typeof(DomesticPayment), typeof(BankIsPayment), typeof(DomesticPayment), typeof(IsrPayment), typeof(InternationalPayment) },
                records.Select(r => r.GetPayment().GetType()));
        }

        [Fact]
        public void OpaeRecordsOfTheTypesNotConvertedAreRefused()
        {
            // The first record after the header gets "24" written over the two characters at index
            // 35, a record type that is not converted.
            var lines = Samples.Read(Samples.Opae).Skip(1).Take(1).Select(l => l.Remove(35, 2).Insert(35, "24"));

            Assert.Throws<NotImplementedException>(() => OpaePayment.ReadOpaePayments(Samples.Write(Samples.Opae, lines), false, null).ToList());
        }

        [Fact]
        public void AmountsReadTheDtaDecimalCommaAndTheOpaeImpliedDecimals()
        {
            Assert.Equal(1234.5M, Tools.Converter.ParseDtaDecimal("1234,50"));
            // The last two digits are implied decimals: 12355 / 100 = 123.55.
            Assert.Equal(123.55M, Tools.Converter.ParseOpaeDecimal("0000000012355"));
            Assert.Throws<FormatException>(() => Tools.Converter.ParseDtaDecimal("1'234.50"));
        }

        [Fact]
        public void TextsAreFittedToTheCharacterSetAndLengthOfTheirType()
        {
            // The SWIFT type replaces ü with u and & with a point, the extended type keeps both,
            // and an overlong text is cut to 35 characters, while the constructors throw instead
            // of fitting.
            Assert.Equal("Zurich . Cie", Tools.Converter.ToSwiftString1To35("Zürich & Cie").Value);
            Assert.Equal("Zürich & Cie", Tools.Converter.ToExtendedSwiftString1To70("Zürich & Cie").Value);
            Assert.Equal(new string('x', 35), Tools.Converter.ToExtendedSwiftString1To35(new string('x', 40)).Value);
            Assert.Throws<ArgumentException>(() => new SwiftString1To35("Zürich"));
            Assert.Throws<ArgumentException>(() => new ExtendedSwiftString1To16(new string('x', 17)));
        }

        [Fact]
        public void IbanCheckDigitsAreChecked()
        {
            Assert.True(IbanChecker.IsIban("CH9300762011623852957"));
            // Changing the check digits from 93 to 94 makes the IBAN check fail.
            Assert.False(IbanChecker.IsIban("CH9400762011623852957"));
            Assert.Throws<ArgumentException>(() => new Iban("CH9400762011623852957"));
        }

        [Theory]
        [InlineData("0", "DEBT")]
        [InlineData("1", "CRED")]
        [InlineData("2", "SHAR")]
        public void TheChargesOfATa836RecordNameTheChargeBearer(string charges, string chargeBearer)
        {
            // These five lines hold one TA 836 record, and index 108 of its last line carries the
            // charges code.
            var lines = Samples.Read(Samples.Dta).Skip(44).Take(5).ToArray();
            lines[4] = lines[4].Remove(108, 1).Insert(108, charges);

            // Single proves that the edited file yields exactly one record.
            var payment = DtaPayment.Create(Block.ReadBlocks(Samples.Write(Samples.Dta, lines)), null).Single().GetPayment();

            Assert.Equal(new[] { chargeBearer }, Samples.Message(payment).Texts("ChrgBr"));
        }
    }
}
