/*
 * Turns one header plus one record part into a credit-transfer Payment for the generator.
 * GetPayment picks the variant. A non-blank end-beneficiary account yields a BankIsPayment whose
 * creditor and account come from the end-beneficiary fields; otherwise it builds a DomesticPayment
 * to the beneficiary's postal account. Both share the debtor, amount, communication and
 * header-derived identifiers, all built through Builder.
 */
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Converter.Tools;

using System;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace Quanotra.Pain.Converter.OpaeToPain
{
	public sealed class Opae22Payment : OpaePayment
	{
		public Opae22Payment(OpaeHeaderPart header, Opae22Part opae22Part, bool isCresusSalary)
			: base(header, isCresusSalary)
		{
			opae22Part.ThrowIfNull("opae22Part");
			
			this.opae22Part = opae22Part;
		}

		
		private Opae22Part Opae22Part
		{
			get { return opae22Part; }
		}
		
		
		public override Payment GetPayment()
		{
			try
			{
				// Any non-whitespace character in the end-beneficiary account selects the bank
				// route; a blank or padding-only field falls back to the postal route.
				if(!this.Opae22Part.EndBeneficiaryAccountNumber.IsNullOrWhiteSpace())
				{
					return GetBankPaymentWithPostalAccount();
				}
				return GetPostalPayment();
			}
			catch (Exception e)
			{
				// The amount and account are re-read here only to enrich the error message, and
				// the original exception stays as the inner exception.
				decimal amount = 0.0M;
				string account = "";
				try
				{
					amount = GetAmount().Value.Value;
				}
				catch (Exception)
				{
					// If even the amount cannot be built, the original exception is rethrown with
					// its stack trace intact rather than wrapped.
					ExceptionDispatchInfo.Throw(e);
				}

				try
				{
					account = GetCreditorAccountForPostalPayment().Number.Value;
				}
				catch (Exception)
				{
					// The amount is known but the account is not, so the message carries only the
					// amount.
					throw new Exception($"Error in payment  amount {amount}", e);
				}

				throw new Exception( $"Error in payment for {account} with amount {amount}",e);
			}
		}


		/// <summary>
		/// Here the end beneficiary is the creditor, while the beneficiary name and postal account
		/// number describe the creditor's financial institution.
		/// </summary>
		private BankIsPayment GetBankPaymentWithPostalAccount()
		{
			string billId = Header.BillId;
			Debtor debtor = GetDebtor();
			Creditor creditor = GetCreditorForBankPaymentWithPostalAccount();
			IsBankAccount creditorAccount = GetCreditorAccountForBankPaymentWithPostalAccount();
			DomesticIsBankFinancialInstitution creditorFinancialInstitution = GetCreditorFinancialInstitutionForBankPaymentWithPostalAccount();
			Communication communication = GetCommunication();

			return new BankIsPayment
				(
					billId,
					debtor,
					creditor,
					creditorAccount,
					creditorFinancialInstitution,
					GetAmount(),
					GetEndToEndIdentification(),
					GetRequestedExecutionDate(),
					communication,
					GetPaymentPurpose()
				);
		}

		private DomesticPayment GetPostalPayment()
		{
			string billId = Header.BillId;
			Debtor debtor = GetDebtor();
			Creditor creditor = GetCreditor();
			DomesticAccount creditorAccount = GetCreditorAccountForPostalPayment();
			DomesticFinancialInstitution creditorFinancialInstitution = GetCreditorFinancialInstitutionAsPostFinance();
			Communication communication = GetCommunication();

			return new DomesticPayment
				(
					billId,
					debtor,
					creditor,
					creditorAccount,
					creditorFinancialInstitution,
					GetAmount(),
					GetEndToEndIdentification(),
					GetRequestedExecutionDate(),
					communication,
					GetPaymentPurpose()
				);
		}

		private Debtor GetDebtor()
		{
			string name = Opae22Part.OrderingPartyName;
			string accountNumber = Header.OrderingPartyAccountNumber;
			return Builder.GetPostalDebtor( name,accountNumber);
		}

		private Creditor GetCreditor()
		{
			string name = Opae22Part.BeneficiaryName;
			string postCode = Opae22Part.BeneficiaryPostCode;
			string townName = Opae22Part.BeneficiaryTownName;
			string countryId = "CH";

			// With neither post code nor town, the creditor is built from the name alone. If
			// either one is present, the full address is sent with country CH.
			if (string.IsNullOrEmpty(postCode) && string.IsNullOrEmpty(townName))
			{
				return Builder.GetCreditor(name);
			}

			return Builder.GetCreditor(name, postCode, townName, countryId);
		}
		
		private Creditor GetCreditorForBankPaymentWithPostalAccount()
		{
			string name = Opae22Part.EndBeneficiaryName;
			string postCode = Opae22Part.EndBeneficiaryPostCode;
			string townName = Opae22Part.EndBeneficiaryTownName;
			string countryId = "CH";
			// Unlike GetCreditor, this always passes the address, even when post code and town are
			// empty.
			return Builder.GetCreditor(name, postCode, townName, countryId);
		}

		private IsBankAccount GetCreditorAccountForBankPaymentWithPostalAccount()
		{
			string accountNumber = Opae22Part.EndBeneficiaryAccountNumber;
			return Builder.GetIsBankAccount(accountNumber);
		}

		private PostalAccount GetCreditorAccountForPostalPayment()
		{
			string postalAccountNumber = Opae22Part.BeneficiaryAccountNumber;
			return Builder.GetPostalAccount(postalAccountNumber);
		}

		private DomesticIsBankFinancialInstitution GetCreditorFinancialInstitutionForBankPaymentWithPostalAccount()
		{
			string name = Opae22Part.BeneficiaryName;
			string accountNumber = Opae22Part.BeneficiaryAccountNumber;
			return Builder.GetDomesticIsBankFinancialInstitution(name, accountNumber);
		}

		private DomesticFinancialInstitution GetCreditorFinancialInstitutionAsPostFinance()
		{
			// Postal payments always use this fixed BIC as the creditor institution.
			return Builder.GetDomesticFinancialInstitutionBic("POFICHBEXXX");
		}

		private Communication GetCommunication()
		{
			return Builder.GetCommunication(Opae22Part.CommunicationLines.ToList());
		}

		private SwissFrancOrEuroAmount GetAmount()
		{
			decimal amount = Opae22Part.Amount;
			string currency = Opae22Part.Currency;
			// The currency read from the record is passed as is, alongside the parsed amount.
			return Builder.GetSwissFrancAmount(amount,currency);
		}

		//not used
		protected override RestrictedChargeBearer GetRestrictedChargeBearer()
		{
			throw new NotImplementedException();
		}


		/// <summary>
		/// The record this payment reads, fixed at construction.
		/// </summary>
		private readonly Opae22Part opae22Part;
	}
}
