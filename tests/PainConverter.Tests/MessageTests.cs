/*
 * Builds five payments of five different kinds by hand, has them serialized into one message, and
 * checks the resulting XML element by element. Each assertion collects one element name's values
 * in document order, so the expected arrays also fix the order of the payments.
 */
using System;
using System.Linq;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Xunit;

namespace Quanotra.Pain.Converter.Tests
{
    public class MessageTests
    {
        [Fact]
        public void AMessageHoldsAPaymentInformationForEachPaymentClass()
        {
            // The same debtor serves every payment, so only creditor side elements differ between
            // transactions.
            var debtor = Builder.GetDebtor("Muster AG", "CH9300762011623852957", "700");
            var date = Builder.GetRequestedExecutionDate(new DateTime(2026, 12, 14));
            var payments = new Payment[]
            {
                new IsrPayment("T-1", debtor, Builder.GetIsrAccount("010001628"), Builder.GetIsrReferenceNumber("210000000003139471430009017"),
                    Builder.GetSwissFrancAmount(1234.50M, "CHF"), Builder.GetEndToEndIdentification("E-1"), date, Builder.GetCreditor("EW Bern"), null),
                new DomesticPayment(null, debtor, Builder.GetCreditor("Hans Muster", "3000", "Bern", "CH"), Builder.GetDomesticAccount("CH3908704016075473007"),
                    Builder.GetDomesticFinancialInstitutionBankCode("8704"), Builder.GetSwissFrancOrEuroAmount(500M, "EUR"),
                    Builder.GetEndToEndIdentification("E-2"), date, Builder.GetCommunication(new[] { "Rechnung", "88" }), PaymentPurpose.SALA),
                new BankIsPayment(null, debtor, Builder.GetCreditor("Anna Beispiel"), Builder.GetIsBankAccount("CH5604835012345678009"),
                    Builder.GetDomesticIsBankFinancialInstitution("Berner Kantonalbank", "300012345"), Builder.GetSwissFrancAmount(980M, "CHF"),
                    Builder.GetEndToEndIdentification("E-3"), date, null, null),
                new DomesticForeignCurrencyPayment(null, debtor, Builder.GetCreditor("Peter Beispiel"), Builder.GetDomesticAccount("CH3908704016075473007"),
                    Builder.GetDomesticForeignCurrencyFinancialInstitution("UBSWCHZH80A"), RestrictedChargeBearer.ChargesAreSharedBetweenDebtorAndCreditor,
                    Builder.GetForeignAmount(99.99M, "USD"), Builder.GetEndToEndIdentification("E-4"), date, null, null),
                InternationalPayment.Create(null, debtor, Builder.GetCreditor("Max Mustermann", new[] { "Hauptstrasse 1", "DE-10115 Berlin" }, "DE"),
                    Builder.GetInternationalAccount("532013000"),
                    Builder.GetInternationalFinancialInstitution("//BL37040044", "Commerzbank AG", new[] { "Kaiserplatz", "60311 Frankfurt" }, "DE"),
                    RestrictedChargeBearer.CreditorBearsAllTransactionCharges, Builder.GetAmount(320M, "EUR"),
                    Builder.GetEndToEndIdentification("E-5"), date, null, null),
            };

            // The result is read as an XML document, which gives access to its declaration and its
            // descendants.
            var message = Samples.Message(payments);

            // The declaration must name the encoding in upper case.
            Assert.Equal("UTF-8", message.Declaration.Encoding);
            Assert.Equal(new[] { "5" }, message.Texts("NbOfTxs"));
            // The control sum adds all amounts whatever their currency: 1234.50 + 500 + 980 +
            // 99.99 + 320 = 3134.49.
            Assert.Equal(new[] { "3134.49" }, message.Texts("CtrlSum"));
            // Each payment gets its own payment information block, numbered from 1 in the order
            // given.
            Assert.Equal(new[] { "PMTINF-1", "PMTINF-2", "PMTINF-3", "PMTINF-4", "PMTINF-5" }, message.Texts("PmtInfId"));
            // Only the ISR payment was given an instruction id; the others pass null and write
            // none.
            Assert.Equal(new[] { "T-1" }, message.Texts("InstrId"));
            Assert.Equal(new[] { "E-1", "E-2", "E-3", "E-4", "E-5" }, message.Texts("EndToEndId"));
            // Only two of the five payments carry a proprietary code.
            Assert.Equal(new[] { "CH01", "CH03" }, message.Texts("Prtry"));
            Assert.Equal(
                new[] { "CHF", "EUR", "CHF", "USD", "EUR" },
                message.Descendants(Samples.Pain + "InstdAmt").Select(a => a.Attribute("Ccy").Value));
            // Only the foreign currency and international payments state a charge bearer, in the
            // order they were built.
            Assert.Equal(new[] { "SHAR", "CRED" }, message.Texts("ChrgBr"));
            Assert.Equal(new[] { "SALA" }, message.Texts("Purp"));
            // The ISR payment writes no creditor agent, so five payments give four entries;
            // "//BL37040044" is split by DeriveBankCodeType into the clearing system DEBLZ and the
            // member id 37040044, and the IS bank is written as its name with its postal account
            // under Othr.
            Assert.Equal(
                new[]
                {
                    "ClrSysMmbId: CHBCC 8704", "Nm Othr: Berner Kantonalbank 300012345", "BIC: UBSWCHZH80A",
                    "ClrSysMmbId Nm PstlAdr: DEBLZ 37040044 Commerzbank AG DE Kaiserplatz 60311 Frankfurt",
                },
                message.Parts("CdtrAgt", "FinInstnId"));
            // A creditor built with a name alone writes only Nm.
            Assert.Equal(
                new[]
                {
                    "Nm: EW Bern", "Nm PstlAdr: Hans Muster 3000 Bern CH", "Nm: Anna Beispiel", "Nm: Peter Beispiel",
                    "Nm PstlAdr: Max Mustermann DE Hauptstrasse 1 10115 Berlin",
                },
                message.Parts("CdtTrfTxInf", "Cdtr"));
            // The ISR participant number and the international account number are written under
            // Othr/Id, the others as IBAN.
            Assert.Equal(
                new[] { "Othr: 010001628", "IBAN: CH3908704016075473007", "IBAN: CH5604835012345678009", "IBAN: CH3908704016075473007", "Othr: 532013000" },
                message.Parts("CdtrAcct", "Id"));
            // The reference appears only for the ISR payment, and the domestic communication lines
            // are joined with a space.
            Assert.Equal(new[] { "210000000003139471430009017" }, message.Texts("Ref"));
            Assert.Equal(new[] { "Rechnung 88" }, message.Texts("Ustrd"));
        }
    }
}
