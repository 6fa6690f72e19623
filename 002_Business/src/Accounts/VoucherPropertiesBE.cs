/*
 * Creates, validates, saves, seeds and deletes voucher property records through
 * VoucherPropertiesDAO. GetNew prepares an unsaved record with the next number and the main
 * currency. Persist drops blank default-value rows and runs validate before merging; validate can
 * also assign IdNumber and link grid rows back to the record. The seeding methods fill fixed
 * records for each kind and pass them to PersistDefault or Persist. Delete refuses default
 * records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections;
using Data.VO;
using System.Linq;
using System;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using Data.DAO;
using Data;
using static Data.VO.Accounts.VoucherVO;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace Business.Accounts
{
    public class VoucherPropertiesBE : BaseBE<VoucherPropertiesVO>
    {
        /// <summary>
        /// This field is used by GetNew, Persist, validate, PersistDefault and
        /// GetVoucherPropertiesBy; some methods declare a local dao with the same name.
        /// </summary>
        VoucherPropertiesDAO dao = new VoucherPropertiesDAO();
        public async Task<VoucherPropertiesVO> GetNew()
        {
            CurrencyDAO daoCurrency = new CurrencyDAO();
            // The code is the number as text, so number 12 gives code "12".
            var number = await dao.getLastNumber();
            var vp = new VoucherPropertiesVO()
            {
                Number = number,
                Code = number.ToString(),
                Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main),
                VoucherPropertyGrid = new List<VoucherPropertyGridVO>(),
                VoucherDefaultValueList = new List<VoucherDefaultValueVO>(),
            };
            return vp;
        }

        public async Task<string> Persist(VoucherPropertiesVO property)
        {
            // A default-value row is kept only if it has an account, a cost center, a positive
            // debit or credit, or a note. Blank grid lines are dropped before validation, so they
            // are neither checked nor saved.
            property.VoucherDefaultValueList = property.VoucherDefaultValueList.Where(t => t.Account != null || t.CostCenter != null || t.Debit > 0 || t.Credit > 0 || !String.IsNullOrEmpty(t.Note)).ToList();
            await validate(property);
            return await dao.MergeAsync(property);
        }

        private async Task validate(VoucherPropertiesVO property)
        {
            if (await dao.IsNameExist(property))
            {
                throw new BEException(property.NameDisplay, BEException.MessageNumber.NameIsExist);
            }

            // Automatic follow-up requires a follow-up user.
            if (property.AutoFollowup && property.UserFollowup == null)
            {
                throw new BEException(property.Code, BEException.MessageNumber.FieldIsNull);
            }

            // New records get IdNumber here, as a side effect of validation, which replaces any
            // value set earlier.
            if (property.Id == Guid.Empty)
            {
                property.IdNumber = await dao.getLastIdNumber();
            }

            if (await dao.CheckCode(property))
            {
                throw new BEException(property.Code, BEException.MessageNumber.CodeExist);
            }

            // Each grid row's back-reference is set to this record before the merge.
            if (property.VoucherPropertyGrid != null)
            {
                foreach (var vpg in property.VoucherPropertyGrid)
                {
                    vpg.VoucherProperty = property;
                }
            }

            if (property.FormControl != null)
            {
                // A form control whose PropertyId is the empty-Guid string is rejected.
                if (property.FormControl.PropertyId == Guid.Empty.ToString())
                {
                    throw new BEException("Property Id", BEException.MessageNumber.FieldIsNull);
                }
            }

            // A row with both debit and credit above zero is rejected, for example debit 100 with
            // credit 50. Because Persist filters first, only the kept rows are checked.
            if (property.VoucherDefaultValueList.Any(x => x.Debit > 0 && x.Credit > 0))
            {
                throw new BEException("Voucher Default Value",
                    BEException.MessageNumber.TheAmountMustBeGreaterThan);
            }
        }

        /// <summary>
        /// Seeds the entry, payment, receipt and invoice types, each with code "1", number 1, book
        /// "A", posting on and marked default. A kind that has a default type already (an invoice
        /// makes its own) keeps it, so seeding again adds nothing; the others go through Persist.
        /// </summary>
        public async Task<string> createDefualtVouchers()
        {
            // This local dao hides the field and is used here only for getLastIdNumber;
            // PersistDefault still goes through the field.
            VoucherPropertiesDAO dao = new VoucherPropertiesDAO();
            var voucherProp = new VoucherPropertiesVO();

            CurrencyDAO daoCurrency = new CurrencyDAO();
            UserDAO daoUser = new UserDAO();

            voucherProp.SpecialNumber = 1;
            voucherProp.VoucherKind = VoucherKinds.EntryVoucher;
            voucherProp.LocalName = "سند قيد";
            voucherProp.EnglishName = "Entry Voucher";
            voucherProp.BookNumber = "A";
            voucherProp.Code = "1";
            voucherProp.Number = 1;
            // Since Id is empty, validate replaces this IdNumber with a fresh read if the record
            // reaches Persist.
            voucherProp.IdNumber = await dao.getLastIdNumber();
            voucherProp.IsDefault = 1;
            voucherProp.IsPost = true;
            voucherProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);
            await PersistDefault(voucherProp);

            voucherProp = new VoucherPropertiesVO();
            voucherProp.SpecialNumber = 1;
            voucherProp.VoucherKind = VoucherKinds.Payment;
            voucherProp.LocalName = "سند صرف";
            voucherProp.EnglishName = "Payment Voucher";
            voucherProp.BookNumber = "A";
            voucherProp.Code = "1";
            voucherProp.Number = 1;
            voucherProp.IdNumber = await dao.getLastIdNumber();
            voucherProp.IsDefault = 1;
            voucherProp.IsPost = true;
            voucherProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);
            await PersistDefault(voucherProp);

            voucherProp = new VoucherPropertiesVO();
            voucherProp.SpecialNumber = 1;
            voucherProp.VoucherKind = VoucherKinds.Receipt;
            voucherProp.LocalName = "سند قبض";
            voucherProp.EnglishName = "Receipt Voucher";
            voucherProp.BookNumber = "A";
            voucherProp.Code = "1";
            voucherProp.Number = 1;
            voucherProp.IdNumber = await dao.getLastIdNumber();
            voucherProp.IsDefault = 1;
            voucherProp.IsPost = true;
            voucherProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);
            await PersistDefault(voucherProp);

            voucherProp = new VoucherPropertiesVO();
            voucherProp.SpecialNumber = 1;
            voucherProp.VoucherKind = VoucherKinds.InvoiceVoucher;
            voucherProp.LocalName = "فاتورة";
            voucherProp.EnglishName = "Invoice Voucher";
            voucherProp.BookNumber = "A";
            voucherProp.Code = "1";
            voucherProp.Number = 1;
            voucherProp.IdNumber = await dao.getLastIdNumber();
            voucherProp.IsDefault = 1;
            voucherProp.IsPost = true;
            voucherProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);
            // The returned string comes from the invoice record only; the results of the three
            // earlier calls are discarded.
            return await PersistDefault(voucherProp);
        }

        private async Task<string> PersistDefault(VoucherPropertiesVO property)
        {
            // If a default for the kind exists, its Id is returned as text and the passed property
            // is not saved; otherwise the property goes through Persist.
            var found = await dao.GetVoucherPropertyDefault(property.VoucherKind);
            return found != null ? found.Id.ToString() : await Persist(property);
        }

        public async Task createDefualtOpeningBalanceProperty()
        {
            VoucherPropertiesDAO dao = new VoucherPropertiesDAO();
            var voucherProp = new VoucherPropertiesVO();

            CurrencyDAO daoCurrency = new CurrencyDAO();
            UserDAO daoUser = new UserDAO();

            voucherProp.SpecialNumber = 1;
            voucherProp.VoucherKind = VoucherKinds.OpeningBalance;
            voucherProp.LocalName = "قيد افتتاحي";
            voucherProp.EnglishName = "Opening Balance";
            voucherProp.BookNumber = "A";
            voucherProp.Code = "1";
            voucherProp.Number = 1;
            voucherProp.IdNumber = await dao.getLastIdNumber();
            voucherProp.IsDefault = 1;
            voucherProp.IsPost = true;
            voucherProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);
            // This goes straight to Persist without checking for an existing default, so a
            // repeated call depends on validate's name and code checks.
            await Persist(voucherProp);
        }

        public async Task<string> Delete(VoucherPropertiesVO voucherProp)
        {
            var msg = " voucher's property has been deleted";
            VoucherPropertiesDAO dao = new VoucherPropertiesDAO();
            // A record with IsDefault equal to 1 throws CanNOTDeleteDefaultProperty. Any other
            // record is deleted, and the fixed message is returned whatever the DAO reports.
            if (voucherProp.IsDefault == 1)
            {
                throw new BEException(voucherProp.Name, BEException.MessageNumber.CanNOTDeleteDefaultProperty);
            }
            else
            {
                await dao.DeleteAsync(voucherProp);
            }
            return msg;
        }
        public async Task<IList<VoucherPropertiesVO>> GetVoucherPropertiesBy(string code)
        {
            // Each row is an object array in the order id, code, local name, English name, voucher
            // kind; i is reset to 0 for every row.
            var li = await dao.GetVoucherPropertiesBy(code);
            var lii = new List<VoucherPropertiesVO>();
            int i = 0;
            foreach (object[] el in li)
            {
                i = 0;
                var x = new VoucherPropertiesVO()
                {
                    Id = (Guid)el[i++],
                    Code = Convert.ToString(el[i++]),
                    LocalName = (Convert.ToString(el[i++])),
                    EnglishName = (Convert.ToString(el[i++])),
                    VoucherKind = (VoucherKinds)(el[i++])
                };
                lii.Add(x);
            }
            return lii;
        }
    }
}
