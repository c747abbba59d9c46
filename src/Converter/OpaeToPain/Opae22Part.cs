/*
 * Reads named fields from one fixed-layout record string passed to the base class. Each property
 * slices the text again on every access through GetTextAt or GetLinesAt, so the numbers here must
 * match the record layout.
 */
using System.Collections.Generic;

namespace Quanotra.Pain.Converter.OpaeToPain
{
	public sealed class Opae22Part : OpaePart
	{
		public Opae22Part(string data) : base(data)
		{
		}

		public string Currency
		{
			get { return GetTextAt(50, 3); }
		}

		// Format: 2.11
		public decimal Amount
		{
			get { return Tools.Converter.ParseOpaeDecimal(GetTextAt(53, 13)); } // 1'234.56 => must fit on 13 chars
		}

		public string BeneficiaryAccountNumber
		{
			// Returned untrimmed. The payment code uses it both as the postal account and as the
			// institution's account number.
			get { return GetTextAt(72, 9); }
		}

		public string EndBeneficiaryAccountNumber
		{
			get { return GetTextAt(87, 35).Trim(); }
		}

		public string BeneficiaryName
		{
			get { return GetTextAt(122, 35).Trim(); }
		}

		public string BeneficiaryPostCode
		{
			// Only trailing padding is removed from post codes, unlike names and towns, which are
			// trimmed on both sides.
			get { return GetTextAt(227, 10).TrimEnd(); }
		}

		public string BeneficiaryTownName
		{
			get { return GetTextAt(237, 25).Trim(); }
		}

		public string EndBeneficiaryName
		{
			get { return GetTextAt(262, 35).Trim(); }
		}

		public string EndBeneficiaryPostCode
		{
			get { return GetTextAt(367, 10).TrimEnd(); }
		}

		public string EndBeneficiaryTownName
		{
			get { return GetTextAt(377, 25).Trim(); }
		}

		public IEnumerable<string> CommunicationLines
		{
			get { return GetLinesAt(402, 4, 35); }
		}
		
		public string OrderingPartyName
		{
			get { return GetTextAt(546, 35).Trim(); }
		}
	}
}
