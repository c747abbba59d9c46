/*
 * Reads one fixed-width 700-character record for a payment with a reference number and builds an
 * IsrPayment. Opae28Part slices the account, reference, names, amount and currency from set
 * offsets, trimming the account's leading zeros and cutting the reference to fit. Opae28Payment
 * combines these values with the batch header through Builder. On failure the original exception
 * is rethrown when the amount cannot be read. Otherwise it is wrapped with the amount and, where
 * readable, the account number.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.OpaeToPain
{
  [SuppressMessage("ReSharper", "InconsistentNaming")]
  public sealed class Opae28Part : OpaePart
  {
    public Opae28Part(string data) : base(data) { }

    public string Currency => GetTextAt(50, 3);

    public decimal Amount => Tools.Converter.ParseOpaeDecimal(this.GetTextAt(53, 13));

    public string IsrAccountNumber
    {
      get
      {
        // Nine characters at 74 with leading spaces removed. Four leading zeros are then cut, so
        // "000012345" becomes the 5-character "12345".
        var isrNumber = GetTextAt(74, 9).TrimStart();
        return isrNumber.StartsWith("0000", StringComparison.Ordinal) ? isrNumber.Substring(4) : isrNumber;
      }
    }

    public string IsrReferenceNumber
    {
      get
      {
        var isrReferenceNumber = GetTextAt(83, 27);
        // The reference length depends on the account, which is re-read on each access. A
        // 5-character account keeps the last 15 of the 27 characters. Any other account drops
        // exactly 11 leading zeros when present, leaving 16 characters.
        if (IsrAccountNumber.Length == 5)
        {
          return isrReferenceNumber.Substring(12);
        }

        return isrReferenceNumber.StartsWith("00000000000", StringComparison.Ordinal)
          ? isrReferenceNumber.Substring(11)
          : isrReferenceNumber;
      }
    }

    /// <summary>
    /// In this layout the ordering party name comes after the beneficiary name at 110.
    /// </summary>
    public string OrderingPartyName => GetTextAt(145, 35).Trim();

    public string BeneficiaryName => GetTextAt(110, 35).Trim();
  }

  [SuppressMessage("ReSharper", "InconsistentNaming")]
  public sealed class Opae28Payment : OpaePayment
  {
    private readonly Opae28Part opae28Part;


    public Opae28Payment(OpaeHeaderPart header, Opae28Part opae28Part, bool isCresusSalary) : base(header, isCresusSalary)
    {
      ExceptionThrower.ThrowIfNull(opae28Part, nameof(opae28Part));
      this.opae28Part = opae28Part;
    }

    private Opae28Part Opae28Part => this.opae28Part;

    public override Payment GetPayment()
    {
      try
      {
        var paymentId = Header.BillId;
        var debtor = GetDebtor();
        var creditor = GetCreditor();
        var isrAccount = GetIsrAccount();
        var referenceNumber = GetIsrReferenceNumber();
        SwiftString1To35 endToEndIdentification = GetEndToEndIdentification();
       
        return new IsrPayment(paymentId, debtor, isrAccount, referenceNumber,
          GetAmount(), endToEndIdentification, GetRequestedExecutionDate(), creditor, GetPaymentPurpose());
      }
      catch (Exception e)
      {
        // There are three outcomes. An unreadable amount rethrows the original with its stack
        // trace. An unreadable account wraps it with the amount only. Otherwise it is wrapped with
        // both the account and the amount.
        decimal amount = 0.0M;
        string account = "";
        try
        {
          amount = GetAmount().Value.Value;
        }
        catch (Exception)
        {
          ExceptionDispatchInfo.Throw(e);
        }
        try
        {
          account = GetIsrAccount().Number.Value;
        }
        catch (Exception)
        {
          throw new Exception($"Error in payment  amount {amount}", e);
        }
        throw new Exception($"Error in payment for {account} with amount {amount}", e);
      }
    }

    private Debtor GetDebtor()
    {
      var name = this.Opae28Part.OrderingPartyName;
      var accountNumber = Header.OrderingPartyAccountNumber;
      return Builder.GetPostalDebtor(name, accountNumber);
    }

    private Creditor GetCreditor()
    {
      var name = this.Opae28Part.BeneficiaryName;
      // Only a name is given for the creditor, as this part exposes no beneficiary address.
      return Builder.GetCreditor(name);
    }

    private IsrAccount GetIsrAccount()
    {
      var isrAccountNumber = this.Opae28Part.IsrAccountNumber;
      return Builder.GetIsrAccount(isrAccountNumber);
    }

    private IsrReferenceNumber GetIsrReferenceNumber()
    {
      var isrReferenceNumber = this.Opae28Part.IsrReferenceNumber;
      return Builder.GetIsrReferenceNumber(isrReferenceNumber);
    }

    private SwissFrancOrEuroAmount GetAmount()
    {
      var amount = this.Opae28Part.Amount;
      var currency = this.Opae28Part.Currency;
      // Unlike the other two record types, this uses GetSwissFrancAmount with the record's
      // currency.
      return Builder.GetSwissFrancAmount(amount, currency);
    }

    //not used
    protected override RestrictedChargeBearer GetRestrictedChargeBearer()
    {
      throw new NotImplementedException();
    }
  }
}
