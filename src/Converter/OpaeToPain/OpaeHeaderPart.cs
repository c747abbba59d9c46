/*
 * Wraps the 700-character header record of a batch. It parses the execution date and the ordering
 * party account and maps the two-character type code at 35 to an OpaeTransactionType. It also
 * carries a bill id that the caller supplies rather than one read from the data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Quanotra.Pain.Converter.Tools;

namespace Quanotra.Pain.Converter.OpaeToPain
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
  public sealed class OpaeHeaderPart : OpaePart
  {
    public OpaeHeaderPart(string billId, string data) : base(data)
    {
      this.BillId = billId;
    }

    /// <summary>
    /// Six characters at 3, parsed by ParseDateTime.
    /// </summary>
    public DateTime RequestedExecutionDate => Tools.Converter.ParseDateTime(this.GetTextAt(3, 6));

    /// <summary>
    /// Nine characters, returned without trimming.
    /// </summary>
    public string OrderingPartyAccountNumber => GetTextAt(15, 9);

    public string BillId { get; }

    public OpaeTransactionType TransactionType
    {
      get
      {
        // Unknown codes, blanks included, throw NotImplementedException, so every record type the
        // converter reads must have a case here.
        switch (this.GetTextAt(35, 2))
        {
          case "00":
            return OpaeTransactionType.Header;

          case "22":
            return OpaeTransactionType.Opae22;

          case "24":
            return OpaeTransactionType.Opae24;

          case "27":
            return OpaeTransactionType.Opae27;

          case "28":
            return OpaeTransactionType.Opae28;

          case "32":
            return OpaeTransactionType.Opae32;

          case "34":
            return OpaeTransactionType.Opae34;

          case "37":
            return OpaeTransactionType.Opae37;

          case "38":
            return OpaeTransactionType.Opae38;

          case "97":
            return OpaeTransactionType.Footer;
        }

        throw new NotImplementedException();
      }
    }

    public string TransactionNumber => GetTextAt(37, 6);
  }
}
