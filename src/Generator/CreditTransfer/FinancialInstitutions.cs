using System;
using System.Collections.Generic;
using System.Xml;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Generator.CreditTransfer
{
    /// <summary>
    /// A clearing system code (ExternalClearingSystemIdentification1Code), such as CHBCC.
    /// </summary>
    public sealed class BankCodeType : RestrictedString
    {
        public BankCodeType(string value) : base(value, "^[A-Z]{1,5}$", "clearing system code") { }
    }

    /// <summary>
    /// A financial institution, identified by a BIC, by a clearing member (bank code and its clearing system),
    /// or by its name and address; a postal account may stand beside the name.
    /// </summary>
    public abstract class FinancialInstitution
    {
        private static readonly Dictionary<string, string> ClearingSystems = new Dictionary<string, string>
        {
            ["AT"] = "ATBLZ", ["AU"] = "AUBSB", ["BL"] = "DEBLZ", ["CC"] = "CACPA", ["CN"] = "CNAPS",
            ["CP"] = "USPID", ["ES"] = "ESNCC", ["FW"] = "USABA", ["GR"] = "GRBIC", ["HK"] = "HKNCC",
            ["IE"] = "IENCC", ["IN"] = "INFSC", ["IT"] = "ITNCC", ["NZ"] = "NZNCC", ["PL"] = "PLKNR",
            ["PT"] = "PTNCC", ["RU"] = "RUCBC", ["SC"] = "GBDSC", ["SW"] = "CHBCC", ["ZA"] = "ZANCC",
        };

        private readonly Bic bic;
        private readonly BankCodeType bankCodeType;
        private readonly ExtendedSwiftString1To35 bankCode;
        private readonly ExtendedSwiftString1To70 name;
        private readonly Address address;
        private readonly PostalAccount postalAccount;

        protected FinancialInstitution(Bic bic)
        {
            this.bic = bic.ThrowIfNull(nameof(bic));
        }

        protected FinancialInstitution(ExtendedSwiftString1To35 bankCode, BankCodeType bankCodeType)
        {
            this.bankCode = bankCode.ThrowIfNull(nameof(bankCode));
            this.bankCodeType = bankCodeType;
        }

        protected FinancialInstitution(ExtendedSwiftString1To70 name, Address address, PostalAccount postalAccount)
        {
            this.name = name.ThrowIfNull(nameof(name));
            this.address = address;
            this.postalAccount = postalAccount;
        }

        protected FinancialInstitution(ExtendedSwiftString1To35 bankCode, BankCodeType bankCodeType, ExtendedSwiftString1To70 name, Address address)
            : this(name, address, null)
        {
            var derived = bankCodeType == null ? DeriveBankCodeType(bankCode.ThrowIfNull(nameof(bankCode)).Value) : null;
            this.bankCode = derived?.Item2 ?? bankCode.ThrowIfNull(nameof(bankCode));
            this.bankCodeType = bankCodeType ?? derived?.Item1;
        }

        /// <summary>
        /// Reads the clearing system from a national clearing code in the Swift form "//XX" followed by the member
        /// id ("//BL37040044" is the German bank code 37040044).
        /// </summary>
        /// <returns>null for a blank code; else the clearing system (null where the code names none) and the member id.</returns>
        public static Tuple<BankCodeType, ExtendedSwiftString1To35> DeriveBankCodeType(string bankCode)
        {
            if (string.IsNullOrWhiteSpace(bankCode))
            {
                return null;
            }

            bankCode = bankCode.Trim();
            if (bankCode.Length > 4 && bankCode.StartsWith("//", StringComparison.Ordinal)
                && ClearingSystems.TryGetValue(bankCode.Substring(2, 2), out string clearingSystem))
            {
                return Tuple.Create(new BankCodeType(clearingSystem), new ExtendedSwiftString1To35(bankCode.Substring(4).Trim()));
            }

            return Tuple.Create((BankCodeType)null, new ExtendedSwiftString1To35(bankCode));
        }

        internal void Write(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);
            writer.WriteStartElement("FinInstnId");
            if (bic != null)
            {
                writer.WriteElementString("BIC", bic.Value);
            }

            if (bankCode != null)
            {
                writer.WriteStartElement("ClrSysMmbId");
                if (bankCodeType != null)
                {
                    writer.WriteElementPath(bankCodeType.Value, "ClrSysId", "Cd");
                }

                writer.WriteElementString("MmbId", bankCode.Value);
                writer.WriteEndElement();
            }

            if (name != null)
            {
                writer.WriteElementString("Nm", name.Value);
                address?.Write(writer);
            }

            if (postalAccount != null)
            {
                postalAccount.WriteXml(writer);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// The institution of a Swiss account: a BIC or a Swiss bank code.
    /// </summary>
    public sealed class DomesticFinancialInstitution : FinancialInstitution
    {
        public DomesticFinancialInstitution(Bic bic) : base(bic) { }

        public DomesticFinancialInstitution(ExtendedSwiftString1To35 bankCode) : base(bankCode, new BankCodeType("CHBCC")) { }
    }

    /// <summary>
    /// The bank of an IS bank payment: its Swiss bank code, or its name and postal account.
    /// </summary>
    public sealed class DomesticIsBankFinancialInstitution : FinancialInstitution
    {
        public DomesticIsBankFinancialInstitution(ExtendedSwiftString1To35 bankCode) : base(bankCode, new BankCodeType("CHBCC")) { }

        public DomesticIsBankFinancialInstitution(ExtendedSwiftString1To70 name, PostalAccount postalAccount)
            : base(name, null, postalAccount.ThrowIfNull(nameof(postalAccount)))
        {
        }
    }

    public sealed class DomesticForeignCurrencyFinancialInstitution : FinancialInstitution
    {
        public DomesticForeignCurrencyFinancialInstitution(Bic bic) : base(bic) { }

        public DomesticForeignCurrencyFinancialInstitution(ExtendedSwiftString1To35 bankCode, ExtendedSwiftString1To70 name, UnstructuredAddress address)
            : base(bankCode, new BankCodeType("CHBCC"), name, address)
        {
        }

        public DomesticForeignCurrencyFinancialInstitution(ExtendedSwiftString1To70 name, UnstructuredAddress address) : base(name, address, null) { }
    }

    public sealed class InternationalFinancialInstitution : FinancialInstitution
    {
        public InternationalFinancialInstitution(Bic bic) : base(bic) { }

        public InternationalFinancialInstitution(ExtendedSwiftString1To70 name, Address address) : base(name, address, null) { }

        /// <summary>
        /// An institution with a national bank code; without a clearing system, the code's own "//XX" prefix names it.
        /// </summary>
        public InternationalFinancialInstitution(ExtendedSwiftString1To70 name, Address address, ExtendedSwiftString1To35 bankCode, BankCodeType bankCodeType)
            : base(bankCode, bankCodeType, name, address)
        {
        }
    }
}
