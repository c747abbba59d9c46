/*
 * Converts a DTA or OPAE payment file into a credit transfer initiation XML message, with a log
 * file written next to it. Main reads the positional arguments in order and passes each through
 * Step or Check, so any failure becomes a Failure carrying a localized text for that step. After
 * the arguments come reading the records, converting them to payments and writing the message. On
 * success Main returns 0; on any exception it writes the message chain to the trace and to
 * standard error and returns 1.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Quanotra.Pain.Converter.DtaToPain;
using Quanotra.Pain.Converter.OpaeToPain;
using Quanotra.Pain.Converter.Resources;
using Quanotra.Pain.Generator.CreditTransfer;

namespace Quanotra.Pain.Converter
{
    /// <summary>
    /// The command line:
    /// PainConverter LANGUAGE TYPE INPUT OUTPUT MESSAGE-ID SENDER-NAME SOFTWARE-NAME SOFTWARE-VERSION [--salary] [ADDITIONAL-ARGUMENTS-FILE]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Removed from the trailing options wherever it stands; List.Remove drops only its first
        /// occurrence.
        /// </summary>
        private const string SalaryOption = "--salary";

        internal static int Main(string[] args)
        {
            // Registers the code page encodings, which .NET does not offer by default, for the
            // rest of the process.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Declared outside the try so the finally can detach and dispose it; it stays null
            // when a failure comes before the log is opened.
            TextWriterTraceListener log = null;
            try
            {
                // The language is parsed and the culture set before anything else, so every later
                // error text is in the asked language; any value other than German selects French,
                // and a missing argument surfaces as this step's failure.
                Language language = Step(() => Enum.Parse<Language>(args[0], true), Texts.ErrorParseLangage);
                Texts.Culture = CultureInfo.GetCultureInfo(language == Language.German ? "de" : "fr");
                FileType fileType = Step(() => Enum.Parse<FileType>(args[1], true), Texts.ErrorParseInputFileType);
                FileInfo input = Step(() => new FileInfo(args[2]), Texts.ErrorParseInputFile);
                Check(input.Exists, Texts.ErrorInputFileDoesNotExists);
                FileInfo output = Step(() => new FileInfo(args[3]), Texts.ErrorParseOutputFile);
                Check(output.Directory.Exists, Texts.ErrorParseOutputFile);
                // Fit cuts and replaces rather than rejects, so a 40-character identification is
                // cut to 35 instead of failing.
                var messageIdentification = Step(() => Tools.Converter.ToSwiftString1To35(args[4]), Texts.ErrorParseMessageIdentification);
                var senderName = Step(() => Tools.Converter.ToExtendedSwiftString1To70(args[5]), Texts.ErrorParseSenderName);
                var softwareName = Step(() => Tools.Converter.ToExtendedSwiftString1To70(args[6]), Texts.ErrorParseSoftwareName);
                var softwareVersion = Step(() => Tools.Converter.ToExtendedSwiftString1To35(args[7]), Texts.ErrorParseSoftwareVersion);

                // Everything after the eighth argument is an option; after the salary flag is
                // removed, only the first remaining one is read as the additional arguments file.
                var options = args.Skip(8).ToList();
                bool isSalary = options.Remove(SalaryOption);
                var additionalArguments = new AdditionalArguments(null);
                if (options.Count > 0)
                {
                    Check(File.Exists(options[0]), Texts.ErrorAddArgsFileDoesNotExists);
                    additionalArguments = Step(() => new AdditionalArguments(File.ReadAllLines(options[0])), Texts.ErrorParseAddArgsFile);
                }

                // The log is opened only once every argument has been checked, so an argument
                // failure is reported on standard error alone; AutoFlush makes each trace line
                // reach the file at once.
                log = Step(() => new TextWriterTraceListener(new StreamWriter(output.FullName + ".log")), Texts.ErrorLogFailure);
                Trace.Listeners.Add(log);
                Trace.AutoFlush = true;

                // Reading yields deferred GetPayment delegates, so a fault in the input file and a
                // fault in converting a record report different texts; ToList forces the reading
                // inside this step.
                var records = Step(
                    () => fileType == FileType.Dta
                        ? DtaPayment.Create(Block.ReadBlocks(input), additionalArguments.BillIds).Select(p => (Func<Payment>)p.GetPayment).ToList()
                        : OpaePayment.ReadOpaePayments(input, isSalary, additionalArguments.BillIds).Select(p => (Func<Payment>)p.GetPayment).ToList(),
                    Texts.ErrorParseInputFile);
                var payments = Step(() => records.Select(getPayment => getPayment()).ToList(), Texts.ErrorDataConversion);
                var message = new CustomerCreditTransferInitiation(messageIdentification, senderName, softwareName, softwareVersion, payments);

                // The message is serialized into memory first and the file written only
                // afterwards, so a failing Write leaves no partial output; the file uses the
                // encoding the writer reports.
                Step(
                    () =>
                    {
                        var text = new StringBuilder();
                        using (var writer = new Utf8StringWriter(text))
                        {
                            message.Write(writer);
                            File.WriteAllText(output.FullName, text.ToString(), writer.Encoding);
                        }

                        // The length only gives Step a value to return.
                        return text.Length;
                    },
                    Texts.ErrorWritePainFile);
                Trace.WriteLine($"{payments.Count} payments written to {output.FullName}");
                return 0;
            }
            catch (Exception e)
            {
                // A Failure already holds its step's text; any other exception, such as one thrown
                // outside a step, gets the generic prefix, and each inner message is appended
                // after a space.
                string message = e is Failure ? e.Message : Texts.ErrorOccured + " " + e.Message;
                for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
                {
                    message += " " + inner.Message;
                }

                Trace.WriteLine(message);
                Console.Error.WriteLine(message);
                return 1;
            }
            finally
            {
                // Removing the listener keeps repeated calls to Main in one process, as in tests,
                // from tracing into a disposed writer.
                if (log != null)
                {
                    Trace.Listeners.Remove(log);
                    log.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs one step of the conversion; its failure becomes the text that tells the user which step failed.
        /// </summary>
        private static T Step<T>(Func<T> step, string error)
        {
            try
            {
                return step();
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner one, so its message is appended to
                // the step's text in Main.
                throw new Failure(error, e);
            }
        }

        private static void Check(bool condition, string error)
        {
            if (!condition)
            {
                // No inner exception, so the output is the check's text alone.
                throw new Failure(error, null);
            }
        }

        private sealed class Failure : Exception
        {
            public Failure(string message, Exception innerException) : base(message, innerException)
            {
            }
        }
    }
}
