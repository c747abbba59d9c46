/*
 * Runs Program.Main end to end on sample DTA and OPAE files, always in French unless a test calls
 * Main itself, and checks the XML it writes. The Convert helper requires exit code 0 and a log
 * file beside the output before loading the message.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Quanotra.Pain.Converter.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ADtaFileBecomesAMessageWithATransactionForEachRecord()
        {
            var message = Convert("Dta", Samples.Dta);

            Assert.Equal(new[] { "10" }, message.Texts("NbOfTxs"));
            // The control sum is the sum of the ten amounts below: 7109.94.
            Assert.Equal(new[] { "7109.94" }, message.Texts("CtrlSum"));
            Assert.Equal(
                new[] { "1234.50", "250.00", "75.20", "980.00", "500.00", "1500.25", "320.00", "2000.00", "99.99", "150.00" },
                message.Texts("InstdAmt"));
            Assert.Equal(new[] { "CH01", "CH03", "CH03" }, message.Texts("Prtry"));
        }

        [Fact]
        public void AnOpaeFileBecomesAMessageWithATransactionForEachRecord()
        {
            var message = Convert("Opae", Samples.Opae);

            Assert.Equal(new[] { "5" }, message.Texts("NbOfTxs"));
            // OPAE amounts carry two implied decimals, so a record amount of 12355 appears as
            // 123.55.
            Assert.Equal(new[] { "123.55", "980.00", "2000.00", "1234.50", "150.00" }, message.Texts("InstdAmt"));
            // Every transaction draws on one debtor account.
            Assert.All(message.Parts("DbtrAcct", "Id"), account => Assert.Equal("IBAN: CH7009000000300381502", account));
            Assert.Equal(new[] { "DEBT" }, message.Texts("ChrgBr"));
        }

        [Fact]
        public void TheBillIdsOfTheAdditionalArgumentsFileBecomeTheTransactionIds()
        {
            string billIds = Samples.TempFile("bills.txt");
            File.WriteAllLines(billIds, new[] { "BILL-1", "BILL-2" });

            // The bill file is the first option after the salary flag is removed, so it is read as
            // the additional arguments file.
            var message = Convert("Opae", Samples.Opae, billIds);

            Assert.Equal(new[] { "BILL-1", "BILL-2" }, message.Texts("InstrId"));
            // Two bill ids for five records: only the first two transactions take them as ids.
            Assert.Equal(new[] { "BILL-1", "BILL-2" }, message.Texts("EndToEndId").Take(2));
        }

        [Fact]
        public void SalariesArePaidWithThePurposeSala()
        {
            // Changes the character at index 51 of the first line to "1" and keeps only the first
            // three lines, written out as a new DTA file.
            var salaryHeader = Samples.Read(Samples.Dta).Take(3).Select((l, i) => i == 0 ? l.Remove(51, 1).Insert(51, "1") : l);

            Assert.Equal(new[] { "SALA" }, Convert("Dta", Samples.Write(Samples.Dta, salaryHeader).FullName).Texts("Purp"));
            // For OPAE the salary is chosen by the flag instead, and each of the five transactions
            // gets SALA.
            Assert.Equal(Enumerable.Repeat("SALA", 5), Convert("Opae", Samples.Opae, "--salary").Texts("Purp"));
        }

        [Fact]
        public void TheFacChargeBearerSettingOverridesTheChargesOfTheRecord()
        {
            // The setting is saved to the executable's configuration and the section refreshed, so
            // the conversion in this process sees it; the finally removes it again so other tests
            // are unaffected.
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            configuration.AppSettings.Settings.Add("FacChargeBearer", "creditor");
            configuration.Save();
            ConfigurationManager.RefreshSection("appSettings");
            try
            {
                Assert.Equal(new[] { "CRED" }, Convert("Opae", Samples.Opae).Texts("ChrgBr"));
            }
            finally
            {
                configuration.AppSettings.Settings.Remove("FacChargeBearer");
                configuration.Save();
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        /// <summary>
        /// The language is parsed before the type, so the French text applies to the unknown type;
        /// the German case has a valid type and fails only on the missing input file.
        /// </summary>
        [Theory]
        [InlineData("German", "Dta", "missing.dta", "Fehler, die Eingabedatei existiert nicht.")]
        [InlineData("French", "Cfonb", "missing.dta", "Erreur, il n'a pas été possible de retrouver la correspondance du type.")]
        public void AFailureTellsItsTextInTheLanguageAsked(string language, string type, string input, string error)
        {
            var standardError = new StringWriter();
            Console.SetError(standardError);
            try
            {
                int exitCode = Program.Main(new[] { language, type, input, Samples.TempFile("pain.xml"), "MSG-1", "Muster AG", "Crésus", "13.1" });

                Assert.Equal(1, exitCode);
                // StartsWith, because the messages of inner exceptions may follow the step's text.
                Assert.StartsWith(error, standardError.ToString());
            }
            finally
            {
                // Restores a standard error writer so later output is not captured.
                Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
            }
        }

        private static XDocument Convert(string type, string input, params string[] options)
        {
            string output = Samples.TempFile("pain.xml");

            int exitCode = Program.Main(new[] { "French", type, input, output, "MSG-1", "Muster AG", "Crésus", "13.1" }.Concat(options).ToArray());

            Assert.Equal(0, exitCode);
            Assert.True(File.Exists(output + ".log"));
            return XDocument.Load(output);
        }
    }
}
