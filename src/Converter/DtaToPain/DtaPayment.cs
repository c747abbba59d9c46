/*
 * Base class for the typed DTA payments, and the factory that builds them. Create splits an
 * ordered block stream into groups, each starting at a block numbered 01, and pairs each group
 * with the bill ID at the same position. It drops groups that hold only their header and builds
 * the payment class matching the header's transaction type. The result is lazy: grouping, parsing
 * and any exceptions happen during enumeration, and each new enumeration repeats them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public abstract class DtaPayment : BasePayment
    {
        protected DtaPayment(DtaHeaderPart dtaHeaderPart) : base(dtaHeaderPart.IsSalaryOrPensionPayment)
        {
            dtaHeaderPart.ThrowIfNull(nameof(dtaHeaderPart));
            this.dtaHeaderPart = dtaHeaderPart;
        }

        public abstract Payment GetPayment();

        protected SwiftString1To35 GetEndToEndIdentification()
        {
            // The bill ID doubles as the end-to-end ID. When it is blank, a new 32-digit GUID in
            // "N" form is used, so repeated calls return different IDs.
            return Builder.GetEndToEndIdentification(!string.IsNullOrWhiteSpace(DtaHeaderPart.BillId) ? DtaHeaderPart.BillId : Guid.NewGuid().ToString("N"));
        }

        public DtaHeaderPart DtaHeaderPart
        {
            get
            {
                return dtaHeaderPart;
            }
        }

        protected PaymentPurpose? GetPaymentPurpose()
        {
            // Salary or pension payments are tagged SALA, and all others carry no purpose.
            if (DtaHeaderPart.IsSalaryOrPensionPayment)
            {
                return PaymentPurpose.SALA;
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<DtaPayment> Create(IEnumerable<Block> blocks, IEnumerable<string> billIds)
        {
            blocks.ThrowIfNull(nameof(blocks));

            // Count > 1 keeps only groups that have at least one block after the header.
            return GetGroups(blocks, billIds).Where(g => g.Item2.Count > 1).Select(g => GetDtaPayment(g));
        }

        private static IEnumerable<Tuple<string, List<Block>>> GetGroups(IEnumerable<Block> blocks, IEnumerable<string> billIds)
        {
            int billIdIndex = 0;
            Tuple<string, List<Block>> group = null;

            foreach (var block in blocks)
            {
                if (block == null)
                {
                    throw new ArgumentException("Invalid block");
                }

                int blockNumber = int.Parse(block.GetStringAt(0, 2));

                if (blockNumber == 1)
                {
                    if (group != null)
                    {
                        yield return group;
                    }

                    // Bill IDs are matched by header order, not by content. With IDs "A" and "B"
                    // and three headers, the groups get "A", "B" and null, and a null billIds
                    // gives null to every group.
                    var billId = billIds != null && billIdIndex < billIds.Count() ? billIds.ElementAt(billIdIndex) : null;
                    group = new Tuple<string, List<Block>>(billId, new List<Block>());
                    billIdIndex++;
                }

                // Every block, the header block included, joins the current group.
                group.Item2.Add(block);
            }

            // Yields last group
            if (group != null)
            {
                yield return group;
            }
        }

        private static DtaPayment GetDtaPayment(Tuple<string, List<Block>> group)
        {
            // The header is parsed from the first block, and then the whole group, header block
            // included, goes to the type-specific part.
            var header = new DtaHeaderPart(group.Item1, group.Item2[0]);

            switch (header.TransactionType)
            {
                case TransactionType.TA826:
                    return GetDta826Payment(header, group.Item2);
                case TransactionType.TA827:
                    return GetDta827Payment(header, group.Item2);
                case TransactionType.TA830:
                    return GetDta830Payment(header, group.Item2);
                case TransactionType.TA836:
                    return GetDta836Payment(header, group.Item2);
                default:
                    throw new NotImplementedException();
            }
        }

        private static Dta826Payment GetDta826Payment(DtaHeaderPart header, IEnumerable<Block> group)
        {
            var part = new Dta826Part(group);
            return new Dta826Payment(header, part);
        }

        private static Dta827Payment GetDta827Payment(DtaHeaderPart header, IEnumerable<Block> group)
        {
            var part = new Dta827Part(group);
            return new Dta827Payment(header, part);
        }

        private static Dta830Payment GetDta830Payment(DtaHeaderPart header, IEnumerable<Block> group)
        {
            var part = new Dta830Part(group);
            return new Dta830Payment(header, part);
        }

        private static Dta836Payment GetDta836Payment(DtaHeaderPart header, IEnumerable<Block> group)
        {
            var part = new Dta836Part(group);
            return new Dta836Payment(header, part);
        }

        private readonly DtaHeaderPart dtaHeaderPart;
    }
}
