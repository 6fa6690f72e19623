/*
 * Loads, creates, validates and saves installments that may belong to an invoice, a maintenance
 * contract or a lease. It also checks voucher payments against an installment's amount. Lists are
 * built by reading flat, untyped DAO rows by column position into nested objects. New and
 * validated installments choose their code and number by switching on the parent's runtime type;
 * each parent helper attaches that parent and asks the single shared DAO for the next unique
 * values within that parent's scope. Persist always runs Validation first, and list validation
 * looks up code and number only for the first or already-saved entries, continuing the others from
 * running values.
 */
using Business.Tools;
using Data;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace Business.Commons
{
    /// <summary>
    /// Its only state is the DAO. The template-building methods create a fresh InstallmentBE rather
    /// than reusing this instance.
    /// </summary>
    public class InstallmentBE
    {
        /// <summary>
        /// One DAO instance serves every call on this object, including all code and number lookups
        /// and the final persist.
        /// </summary>
        InstallmentDAO _dao = new InstallmentDAO();
        public async Task<InstallmentVO> GetInstallmentById(Guid id)
        {
            return await _dao.GetInstallmentById(id);
        }
        /// <summary>
        /// Relies entirely on column position. Columns 0–6 hold the installment, an invoice block
        /// of 9 starts at 7, a maintenance block of 10 starts at 16, a lease block of 9 starts at
        /// 26, and the voucher Id and code sit at 35–36.
        /// </summary>
        public async Task<IList<InstallmentVO>> GetInstallmentListBy(DateTime from, DateTime to, Guid? entityId, InstallmentVO.InstallmentTypes installmentType)
        {
            IList dataList = await _dao.GetInstallmentListBy(from, to, entityId, installmentType);
            IList<InstallmentVO> retList = new List<InstallmentVO>();
            int j = 0;
            foreach (System.Object[] row in dataList)
            {
                // The cursor is reset for every row. Each optional block either reads its columns
                // or skips its full width, so the next block always starts at a fixed index.
                j = 0;
                var installment = new InstallmentVO
                {
                    Id = (System.Guid)row[j++],
                    Code = System.Convert.ToString(row[j++]),
                    LocalName = System.Convert.ToString(row[j++]),
                    EnglishName = System.Convert.ToString(row[j++]),
                    Date = System.Convert.ToDateTime(row[j++]),
                    Amount = System.Convert.ToDecimal(row[j++]),
                    Note = System.Convert.ToString(row[j++]),
                };
                // A null invoice Id means no invoice, and skipping 9 takes j from 7 to 16. With an
                // invoice, its Id and code move j to 9, and the customer branches below skip the
                // remaining 7 or 3, so j also ends at 16.
                if (row[j] != null)
                {
                    installment.Invoice = new InvoiceVO
                    {
                        Id = (System.Guid)row[j++],
                        Code = System.Convert.ToString(row[j++]),
                    };
                    if (row[j] != null)
                    {
                        installment.Invoice.CustomerSupplier = new CustomerSupplierVO
                        {
                            Id = (System.Guid)row[j++],
                            LocalName = System.Convert.ToString(row[j++]),
                            EnglishName = System.Convert.ToString(row[j++]),
                            CellPhone = System.Convert.ToString(row[j++]),
                        };
                        if (row[j] != null)
                        {
                            installment.Invoice.CustomerSupplier.Parent = new CustomerSupplierVO
                            {
                                Id = (System.Guid)row[j++],
                                LocalName = System.Convert.ToString(row[j++]),
                                EnglishName = System.Convert.ToString(row[j++]),
                            };
                        }
                        else
                        {
                            // Skips the three parent columns, so a customer without a parent also
                            // leaves j at 16.
                            j += 3;
                        }
                    }
                    else
                    { j += 7; }
                }
                else
                { j += (9); }

                // The maintenance block is 10 wide: 3 contract, 4 customer and 3 parent columns.
                // Every path ends at 26; for example, a contract with no customer goes 16 + 3 =
                // 19, then + 7 = 26.
                if (row[j] != null)
                {
                    installment.MaintenanceContract = new MaintenanceContractVO
                    {
                        Id = (System.Guid)row[j++],
                        LocalName = System.Convert.ToString(row[j++]),
                        EnglishName = System.Convert.ToString(row[j++]),
                    };
                    if (row[j] != null)
                    {
                        installment.MaintenanceContract.Customer = new CustomerSupplierVO
                        {
                            Id = (System.Guid)row[j++],
                            LocalName = System.Convert.ToString(row[j++]),
                            EnglishName = System.Convert.ToString(row[j++]),
                            CellPhone = System.Convert.ToString(row[j++]),
                        };
                        if (row[j] != null)
                        {
                            installment.MaintenanceContract.Customer.Parent = new CustomerSupplierVO
                            {
                                Id = (System.Guid)row[j++],
                                LocalName = System.Convert.ToString(row[j++]),
                                EnglishName = System.Convert.ToString(row[j++]),
                            };
                        }
                        else
                        { j += 3; }
                    }
                    else
                    { j += 7; }
                }
                else
                { j += (10); }
                // The lease block has the same shape as the invoice block (2 lease, 4 tenant and 3
                // parent columns), so every path ends at 35.
                if (row[j] != null)
                {
                    installment.Lease = new LeaseVO
                    {
                        Id = (System.Guid)row[j++],
                        Code = System.Convert.ToString(row[j++]),
                    };
                    if (row[j] != null)
                    {
                        installment.Lease.Tenant = new CustomerSupplierVO
                        {
                            Id = (System.Guid)row[j++],
                            LocalName = System.Convert.ToString(row[j++]),
                            EnglishName = System.Convert.ToString(row[j++]),
                            CellPhone = System.Convert.ToString(row[j++]),
                        };
                        if (row[j] != null)
                        {
                            installment.Lease.Tenant.Parent = new CustomerSupplierVO
                            {
                                Id = (System.Guid)row[j++],
                                LocalName = System.Convert.ToString(row[j++]),
                                EnglishName = System.Convert.ToString(row[j++]),
                            };
                        }
                        else
                        { j += 3; }
                    }
                    else
                    { j += 7; }
                }
                else
                { j += 9; }

                // The voucher is the last block and needs no skip. Its code column is read as an
                // integer, unlike the string codes above.
                if (row[j] != null)
                {
                    installment.Voucher = new VoucherVO
                    {
                        Id = (System.Guid)row[j++],
                        Code = System.Convert.ToInt32(row[j++]),
                    };
                }

                retList.Add(installment);
            }
            return retList;
        }

        /// <summary>
        /// A null or unrecognized parent matches no type pattern and falls to the default branch,
        /// which takes code and number across all installments rather than per parent. The local
        /// current time is stamped after whichever branch ran.
        /// </summary>
        public async Task<InstallmentVO> GetNewInstallment(AppBaseEntity appBaseEntity)
        {
            var installment = new InstallmentVO();
            switch (appBaseEntity)
            {
                case InvoiceVO invoice:
                    installment = await getInvoiceCodeNumber(installment, invoice);
                    break;
                case MaintenanceContractVO maintenance:
                    installment = await getMaintenanceContractCodeNumber(installment, maintenance);
                    break;
                case LeaseVO lease:
                    installment = await getLeaseCodeNumber(installment, lease);
                    break;
                default:
                    installment.Code = await _dao.GetLastCodePlusOne<InstallmentVO>();
                    installment.Number = await _dao.GetLastNumber(installment.GetType());
                    break;
            }
            installment.Date = DateTime.Now;
            return installment;
        }
        /// <summary>
        /// A fresh template is always built first, so the parent is attached and the DAO is queried
        /// even when a list is given. A non-empty list then overrides only code and number; numbers
        /// 3, 5, 4 give 6, with the code derived from the entry numbered 5 (the first such entry if
        /// several tie).
        /// </summary>
        public async Task<InstallmentVO> GetNewInstallment(IList<InstallmentVO> installmentList, AppBaseEntity appBaseEntity)
        {
            var installmentTemplate = await new InstallmentBE().GetNewInstallment(appBaseEntity);
            if (installmentList == null || installmentList.Count == 0)
                return installmentTemplate;
            var maxNumber = installmentList.Max(x => x.Number);
            var lastInstallment = installmentList.FirstOrDefault(i => i.Number == maxNumber);
            installmentTemplate.Code = lastInstallment.Code.GetLastDigit();
            installmentTemplate.Number = lastInstallment.Number + 1;
            return installmentTemplate;
        }
        /// <summary>
        /// The template counts as the first entry and the loop runs while i &lt;= totalRecords - 1.
        /// With the default of 10, that gives the template plus 9 more entries, 10 in total.
        /// </summary>
        public async Task<IList<InstallmentVO>> GetNewEmptyInstallmentList(AppBaseEntity appBaseEntity, int totalRecords = 10)
        {
            // Only the template's code and number come from a lookup. All later entries derive
            // theirs locally, with no further DAO queries.
            var installmentTemplate = await new InstallmentBE().GetNewInstallment(appBaseEntity);
            var installmentList = new List<InstallmentVO>();
            installmentList.Add(installmentTemplate);
            --totalRecords;
            string code = installmentTemplate.Code;
            int Number = installmentTemplate.Number;
            // A totalRecords of 1 or less skips the loop, leaving only the template in the list.
            for (int i = 1; i <= totalRecords; i++)
            {
                // Extra entries share the template's date and reference the same parent object.
                // Amount and name stay at their defaults.
                var installment = new InstallmentVO { Date = installmentTemplate.Date };
                switch (appBaseEntity)
                {
                    case InvoiceVO invoice:
                        installment.Invoice = invoice;
                        break;
                    case MaintenanceContractVO maintenance:
                        installment.MaintenanceContract = maintenance;
                        break;
                    case LeaseVO lease:
                        installment.Lease = lease;
                        break;
                }
                // Each code is derived from the previous entry's code, not the template's, so the
                // chain advances once per entry. Numbers likewise run template + 1, template + 2,
                // and so on.
                code = await code.GetLastDigitAsync();
                installment.Code = code;
                installment.Number = ++Number;
                installmentList.Add(installment);
            }
            return installmentList;
        }

        /// <summary>
        /// Scopes code and number to installments linked to any lease; unlike the invoice and
        /// maintenance helpers, it has no property Id filter. The condition reaches the DAO twice,
        /// once as an AND fragment and once as a full Where clause, together with the join.
        /// </summary>
        private async Task<InstallmentVO> getLeaseCodeNumber(InstallmentVO installment, LeaseVO lease)
        {
            if (lease == null)
            {
                throw new BEException(nameof(lease), BEException.MessageNumber.FieldIsNull);
            }
            string leftJoin = $"LEFT OUTER JOIN entity.Lease as lease ";
            string whereCondition = $"lease <> NULL";
            string where = $"Where lease <> null";
            installment.Lease = lease;
            // The installment's current code and number are passed as the starting values for the
            // DAO's unique lookups.
            installment.Code = await _dao.GetNextUniqueCode(installment, installment.Code, $"AND {whereCondition}", where,
                leftjoin: leftJoin);
            installment.Number = await _dao.GetNextUniqueNumber(installment, installment.Number, whereCondition, leftjoin: leftJoin);
            return installment;
        }

        /// <summary>
        /// Scopes code and number to installments whose maintenance contract has the same contract
        /// property, by putting that property's Id into the condition text. A contract without a
        /// property is rejected before any query text is built.
        /// </summary>
        private async Task<InstallmentVO> getMaintenanceContractCodeNumber(InstallmentVO installment, MaintenanceContractVO maintenanceContract)
        {
            if (maintenanceContract.MaintenanceContractProperty == null)
            {
                throw new BEException("Maintenance Property", BEException.MessageNumber.FieldIsNull);
            }
            string leftJoin = $@"LEFT OUTER JOIN entity.MaintenanceContract as maintenance
                            LEFT JOIN maintenance.MaintenanceContractProperty as property  ";
            string whereCondition = $"maintenance <> NULL AND property.Id = '{maintenanceContract.MaintenanceContractProperty.Id}'";
            string where = $"Where maintenance <> NULL AND property.Id = '{maintenanceContract.MaintenanceContractProperty.Id}'";
            installment.MaintenanceContract = maintenanceContract;
            installment.Code = await _dao.GetNextUniqueCode(installment, installment.Code, $"AND {whereCondition}", where,
                leftjoin: leftJoin);
            installment.Number = await _dao.GetNextUniqueNumber(installment, installment.Number, whereCondition, leftjoin: leftJoin);
            return installment;
        }

        /// <summary>
        /// Follows the same scheme as the maintenance helper but is scoped by the invoice's
        /// property. It throws when the property is missing because its Id is needed in the filter.
        /// </summary>
        public async Task<InstallmentVO> getInvoiceCodeNumber(InstallmentVO installment, InvoiceVO invoice)
        {
            if (invoice.InvoiceProperty == null)
            {
                throw new BEException("Invoice Property", BEException.MessageNumber.FieldIsNull);
            }
            string leftJoin = $@"LEFT OUTER JOIN entity.Invoice as invoice
                            LEFT JOIN invoice.InvoiceProperty as property  ";
            // The condition tests entity.Invoice directly, while the join still supplies the
            // property alias used by the Id filter.
            string whereCondition = $"entity.Invoice <> NULL AND property.Id = '{invoice.InvoiceProperty.Id}'";
            string where = $"Where entity.Invoice <> NULL AND property.Id = '{invoice.InvoiceProperty.Id}'";
            installment.Invoice = invoice;

            installment.Code = await _dao.GetNextUniqueCode(installment, installment.Code, $"AND {whereCondition}", where,
                leftjoin: leftJoin);
            installment.Number = await _dao.GetNextUniqueNumber(installment, installment.Number, whereCondition, leftjoin: leftJoin);
            return installment;

        }
        /// <summary>
        /// Code and number are always recomputed through Validation before saving, so values set by
        /// the caller are replaced. Validation errors are thrown before the DAO is reached, and the
        /// result is whatever string the DAO's persist returns.
        /// </summary>
        public async Task<string> Persist(InstallmentVO installment, AppBaseEntity appBaseEntity)
        {
            installment = await Validation(installment, appBaseEntity);
            return await _dao.PersistAsync(installment);

        }
        /// <summary>
        /// When CheckCodeNumber is true, code and number are reassigned with the same parent
        /// dispatch as GetNewInstallment, but the date is left alone. When it is false, the values
        /// already set are kept. In both cases a missing Code or LocalName throws FieldIsNull.
        /// </summary>
        public async Task<InstallmentVO> Validation(InstallmentVO installment, AppBaseEntity appBaseEntity, bool CheckCodeNumber = true)
        {
            #region Check Code , Number 
            if (CheckCodeNumber)
            {
                switch (appBaseEntity)
                {
                    case InvoiceVO invoice:
                        installment = await getInvoiceCodeNumber(installment, invoice);
                        break;
                    case MaintenanceContractVO maintenance:
                        installment = await getMaintenanceContractCodeNumber(installment, maintenance);
                        break;
                    case LeaseVO lease:
                        installment = await getLeaseCodeNumber(installment, lease);
                        break;
                    default:
                        installment.Code = await _dao.GetLastCodePlusOne<InstallmentVO>();
                        installment.Number = await _dao.GetLastNumber(installment.GetType());
                        break;
                }
            }

            #endregion
            if (string.IsNullOrEmpty(installment.Code))
            {
                throw new BEException("Code", BEException.MessageNumber.FieldIsNull);
            }
            if (string.IsNullOrEmpty(installment.LocalName))
            {
                throw new BEException("LocalName", BEException.MessageNumber.FieldIsNull);
            }
            return installment;
        }
        /// <summary>
        /// A null or empty input is returned unchanged. Otherwise the method works on a new list
        /// holding only entries with a positive amount, so zero or negative lines are dropped and
        /// the result may be shorter. The surviving entries are the same objects and are changed in
        /// place.
        /// </summary>
        public async Task<IList<InstallmentVO>> Validation(IList<InstallmentVO> InstallmentList, AppBaseEntity appBaseEntity)
        {
            if (InstallmentList == null || InstallmentList.Count == 0)
            {
                return InstallmentList;
            }
            InstallmentList = InstallmentList.Where(x => x.Amount > 0).ToList();
            int itemSequence = 1;
            string code = string.Empty;
            int number = 0;
            for (int i = 0; i < InstallmentList.Count; i++)
            {
                InstallmentVO installment = InstallmentList[i];
                // Sequence is assigned after filtering, so it runs 1, 2, 3 without gaps even when
                // lines were dropped.
                installment.ItemSequence = itemSequence++;
                if (string.IsNullOrEmpty(installment.LocalName))
                {
                    // The generated name depends on GetOrdinal for the sequence word and on the
                    // current culture for the short date format.
                    installment.LocalName = $"{installment.ItemSequence.GetOrdinal()} Installment: Amount {installment.Amount} scheduled for {installment.Date.ToShortDateString()}";
                }
                // The first entry and any already-saved entry (non-empty Id) get a full lookup,
                // and their results become the running code and number. For example, if the first
                // lookup gives 7, the next two new entries get 8 and 9; a saved entry would reset
                // the running values to its own lookup.
                if (installment.ItemSequence==1 || installment.Id != Guid.Empty)
                {
                    installment = await Validation(installment, appBaseEntity);
                    code = installment.Code;
                    number = installment.Number;
                }
                else
                {
                    // Code and number continue from the running values, so the validation does
                    // not look them up.
                    code = code.GetLastDigit();
                    installment.Code = code;
                    installment.Number = ++number;
                    installment = await Validation(installment, appBaseEntity, CheckCodeNumber:false);
                }
                InstallmentList[i] = installment;
            }

            return InstallmentList;

        }
        /// <summary>
        /// Only vouchers linked to an installment are checked. The installment is replaced by its
        /// Unproxy result before its amount is read and it is updated.
        /// </summary>
        public void ValidationVoucher(ref VoucherVO voucher)
        {
            if (voucher.Installment == null)
                return;
            voucher.Installment=voucher.Installment.Unproxy<InstallmentVO>();
            decimal amount = voucher.Installment.Amount;
            // Receipts match on credit and all other kinds on debit, using exact decimal equality;
            // one matching line is enough. For example, an amount of 500 on a receipt with credits
            // 200 and 500 passes, while credits 250 and 250 fail.
            var amountMatches = voucher.VoucherKind == VoucherVO.VoucherKinds.Receipt
                ? voucher.VoucherItems.Any(x => x.InputCredit == amount)
                : voucher.VoucherItems.Any(x => x.InputDebit == amount);
            if (!amountMatches)
            {
                throw new BEException("Installment Amount", BEException.MessageNumber.AmountMustBeEqualTo);
            }
           
            // Status is set only after the amount check passes, so a mismatch leaves the
            // installment's status as it was.
            voucher.Installment.Status = SearchParameterVO.CashedUp.Collected;
            // Both notes get the same text, and each only when it is empty, so existing notes are
            // kept.
            if (string.IsNullOrEmpty(voucher.Note))
            {
                voucher.Note = $"Installment payment for the customer on {voucher.VoucherDate.ToShortDateString()}, amounting to {amount}.";
            }
            if (string.IsNullOrEmpty(voucher.Installment.Note))
            {
                voucher.Installment.Note = $"Installment payment for the customer on {voucher.VoucherDate.ToShortDateString()}, amounting to {amount}.";
            }
        }
    }
}
