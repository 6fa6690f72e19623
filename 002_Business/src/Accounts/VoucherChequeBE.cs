/*
 * Builds, saves, recomputes and imports cheque vouchers, which settle part or all of a cheque's
 * local amount. GetNewVoucherCheque assembles an unsaved three-item voucher template, and
 * ImportCheque fills that template's fixed item positions from spreadsheet rows before handing
 * each result to Persist. Persist saves the voucher through VoucherBE and swaps it into the
 * cheque's voucher list. It then runs SetVoucherChequeStatus, which recomputes the paid amount and
 * status before the cheque is merged. DeleteVoucher follows the same recompute-then-merge path
 * after removing a voucher from the list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Data.DAO;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using System.Collections;
using System.Security.Principal;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Business.Commons;
using System.Data;

namespace Business.Accounts
{
    public class VoucherChequeBE
    {
        /// <summary>
        /// Shared cheque DAO used by Persist, Delete, DeleteVoucher and ImportCheque;
        /// GetNewVoucherCheque declares a local VoucherDAO with the same name, which hides this
        /// field inside that method.
        /// </summary>
        VoucherChequeDAO dao = new VoucherChequeDAO();


        /// <summary>
        /// Returns an unsaved voucher whose items sit at fixed positions that ImportCheque depends
        /// on: index 0 holds the main voucher's opposite account, index 1 the bank account, and
        /// index 2 the discount account or a note-only discount row. Amounts are left for the
        /// caller to fill in, and nothing is stored here except, on first use, the cheque voucher
        /// property.
        /// </summary>
        public async Task<VoucherVO> GetNewVoucherCheque(VoucherChequeVO voucherCheque)
        {
            VoucherVO voucher = new VoucherVO();
            VoucherDAO dao = new VoucherDAO();
            VoucherPropertiesDAO daoProperty = new VoucherPropertiesDAO();
            CurrencyDAO daoCurrency = new CurrencyDAO();

            // The cheque voucher property is looked up first and created only when none exists, so
            // the code lookup below always has a property to work from.
            VoucherPropertiesVO voucherProp = await daoProperty.GetVoucherPropertyBy(VoucherVO.VoucherKinds.ChequeVoucher);
            if (voucherProp == null)
                voucherProp = await createVoucherChequeProperty();

            voucher.VoucherProperty = voucherProp;
            voucher.VoucherKind = VoucherVO.VoucherKinds.ChequeVoucher;
            // GetLastCode reads both the kind and the property set just above, so those
            // assignments must come first.
            voucher.Code = await dao.GetLastCode(voucher.VoucherKind, voucherProp);
            voucher.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);
            voucher.CurrencyEquivalent = 1;
            voucher.Document = "D";
            voucher.BookNumber = "A";
            voucher.VoucherFollowups = new List<FollowupVO>();
            voucher.VoucherCheques = new List<VoucherChequeVO>();
            voucher.VoucherItems = new List<VoucherItemVO>();

            //1- voucher cheque
            voucher.Cheque = voucherCheque;


            //2- voucher items
            //2-1- first item
            VoucherItemVO voucherItem;
            voucherItem = new VoucherItemVO();
            voucherItem.Account = voucherCheque.VoucherMain.OppositeAccount;
            voucher.VoucherItems.Add(voucherItem);

            //2-2- bank item
            voucherItem = new VoucherItemVO();
            // With no bank, or a bank without an account, the item is still added with no account,
            // which keeps the discount row at index 2.
            if (voucherCheque.Bank != null && voucherCheque.Bank.Account != null) voucherItem.Account = voucherCheque.Bank.Account;
            voucher.VoucherItems.Add(voucherItem);

            //2-3- discount item
            if (voucherCheque.VoucherMain.DiscountAccount != null)
            {
                voucherItem = new VoucherItemVO();
                voucherItem.Account = voucherCheque.VoucherMain.DiscountAccount;
                voucher.VoucherItems.Add(voucherItem);
            }
            else
            {
                // Without a discount account the third row carries only a note; if its amounts
                // stay zero, Persist drops it through its InputCredit + InputDebit filter.
                voucherItem = new VoucherItemVO();
                voucherItem.Note = "Discount";
                voucher.VoucherItems.Add(voucherItem);
            }

            return voucher;
        }
        /// <summary>
        /// Creates and stores the cheque voucher property in the main currency, taking its IdNumber
        /// from the DAO's last id number.
        /// </summary>
        private async Task<VoucherPropertiesVO> createVoucherChequeProperty()
        {
            VoucherPropertiesDAO dao = new VoucherPropertiesDAO();
            CurrencyDAO daoCurrency = new CurrencyDAO();
            new UserDAO();

            VoucherPropertiesVO voucherProp = new VoucherPropertiesVO();
            voucherProp.SpecialNumber = 1;
            voucherProp.VoucherKind = VoucherVO.VoucherKinds.ChequeVoucher;
            voucherProp.LocalName = "شيك";
            voucherProp.EnglishName = "Cheque Voucher";
            voucherProp.BookNumber = "A";
            voucherProp.Code = "1";
            voucherProp.Number = 1;
            voucherProp.IdNumber = await dao.getLastIdNumber();
            voucherProp.IsDefault = 1;
            voucherProp.IsPost = true;
            voucherProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Main);

            // Stored before it is returned, so the voucher built from it refers to a saved
            // property.
            await dao.PersistAsync(voucherProp);

            return voucherProp;
        }

        /// <summary>
        /// Saves an optional voucher and then the cheque, returning the cheque DAO's merge result.
        /// A deleted main voucher stops everything before any write. When a voucher is given, it is
        /// persisted first, so the status computed afterwards uses the saved instance.
        /// </summary>
        public async Task<string> Persist(VoucherChequeVO voucherCheque, VoucherVO voucher)
        {
            VoucherBE voucherBE = new VoucherBE();

            validateCheque(ref voucherCheque);

            if (voucher != null)
            {
                // Keeps only items with a positive combined amount; for example, a discount row
                // with 0 debit and 0 credit is removed, while a row crediting 450 stays.
                voucher.VoucherItems = voucher.VoucherItems.Where(o => o.InputCredit + o.InputDebit > 0).ToList();


                await voucherBE.PersistVoucher(voucher);

                // The saved voucher replaces the entry with the same Id so that the paid-amount
                // sums use its current items; a voucher with no match in the list is not added
                // here.
                VoucherVO voucherFound = voucherCheque.Vouchers.FirstOrDefault(o => o.Id == voucher.Id);
                if (voucherFound != null)
                {
                    int index = voucherCheque.Vouchers.IndexOf(voucherFound);
                    voucherCheque.Vouchers[index] = voucher;
                }
            }

            voucherCheque = SetVoucherChequeStatus(voucherCheque);
            // A Number of 0 means none was assigned yet, so one is taken from the DAO; a cheque
            // that already has a number keeps it.
            if (voucherCheque.Number == 0) voucherCheque.Number = await dao.getLastNumber();
            return await dao.MergeAsync(voucherCheque);
        }

        /// <summary>
        /// Rejects a cheque whose main voucher is marked deleted, raising BEException with the
        /// cheque number.
        /// </summary>
        private void validateCheque(ref VoucherChequeVO voucherCheque)
        {
            if (voucherCheque.VoucherMain.IsDeleted)
                throw new BEException(voucherCheque.ChequeNumber, BEException.MessageNumber.AccountCanNotDeleted);
        }

        /// <summary>
        /// Recomputes AmountPaid from every linked voucher's items, then derives chequeStatus.
        /// Payment cheques sum LocalDebit and receipt cheques sum LocalCredit; other kinds keep
        /// their existing AmountPaid. The same instance is changed and returned.
        /// </summary>
        public VoucherChequeVO SetVoucherChequeStatus(VoucherChequeVO voucherCheque)
        {

            if (voucherCheque.VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Payment)
            {
                voucherCheque.AmountPaid = voucherCheque.Vouchers.Sum(o => o.VoucherItems.Sum(item => item.LocalDebit));
            }
            else if (voucherCheque.VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Receipt)
            {
                voucherCheque.AmountPaid = voucherCheque.Vouchers.Sum(o => o.VoucherItems.Sum(item => item.LocalCredit));
            }
            // A negative AmountLeft makes the save fail with ChequesAmountDifferent before the
            // status is touched.
            if (voucherCheque.AmountLeft < 0)
            {
                throw new BEException(voucherCheque.ChequeNumber, BEException.MessageNumber.ChequesAmountDifferent);
            }

            // A Returned status is never replaced. Otherwise, for example, LocalAmount 1000 with
            // 400 paid gives PartiallyCollected; 1000 paid gives Collected.
            if (voucherCheque.AmountPaid == voucherCheque.LocalAmount && voucherCheque.chequeStatus != VoucherChequeVO.ChequeStatuses.Returned)
            {
                voucherCheque.chequeStatus = VoucherChequeVO.ChequeStatuses.Collected;
            }
            else if (voucherCheque.AmountPaid > 0 && voucherCheque.AmountPaid < voucherCheque.LocalAmount && voucherCheque.chequeStatus != VoucherChequeVO.ChequeStatuses.Returned)
            {
                voucherCheque.chequeStatus = VoucherChequeVO.ChequeStatuses.PartiallyCollected;
            }
            else if (voucherCheque.chequeStatus == VoucherChequeVO.ChequeStatuses.Returned)
            {
                voucherCheque.chequeStatus = VoucherChequeVO.ChequeStatuses.Returned;
            }
            else if (voucherCheque.AmountLeft > 0 && voucherCheque.chequeStatus == VoucherChequeVO.ChequeStatuses.Delivered)
            {
                voucherCheque.chequeStatus = VoucherChequeVO.ChequeStatuses.Delivered;
            }
            else
            {
                // Any case not matched above, including a cheque with nothing paid that was not
                // Delivered, falls back to Ready.
                voucherCheque.chequeStatus = VoucherChequeVO.ChequeStatuses.Ready;
            }

            return voucherCheque;
        }

        /// <summary>
        /// Deletes the cheque through the DAO and returns its result string, with no validation or
        /// status step first.
        /// </summary>
        public async Task<string> Delete(VoucherChequeVO voucherCheque)
        {
            return await dao.DeleteAsync(voucherCheque);
        }

        /// <summary>
        /// Reloads the cheque by the voucher's cheque Id and removes the voucher by Id. It then
        /// recomputes the paid amount and status from the remaining vouchers and merges the cheque.
        /// voucher.Cheque is cleared only after its Id has served the lookup.
        /// </summary>
        public async Task DeleteVoucher(VoucherVO voucher)
        {
            VoucherChequeVO voucherCheque = await dao.GetVoucherChequeByGenertatedVoucher(voucher.Cheque.Id);
            voucherCheque.Vouchers = voucherCheque.Vouchers.Where(o => o.Id != voucher.Id).ToList();

            voucherCheque = SetVoucherChequeStatus(voucherCheque);
            voucher.Cheque = null;

            await dao.MergeAsync(voucherCheque);
        }

        /// <summary>
        /// Replaces the caller's reference with the EntityClone of the source, so the object passed
        /// in through ref is not modified.
        /// </summary>
        public void VoucherChequeClone(VoucherChequeVO souceVoucherCheque, ref VoucherChequeVO voucherCheque)
        {
            voucherCheque = souceVoucherCheque.EntityClone();
        }
        /// <summary>
        /// Matches each row to an existing cheque by amount and cell phone. Rows with no cheque, or
        /// whose cheque is already Returned or Collected, are copied into a table that is saved as
        /// an Excel file. Every other row becomes a new voucher saved through Persist, and the
        /// returned message reports how many were imported.
        /// </summary>
        public async Task<string> ImportCheque(DataTable sourceDataTable, Data.CommonMethods.ExcelRecordMessages excelRecordMessages)
        {
            StringBuilder sb = new StringBuilder();

            int counter = 0;

            // Codes from both the debit and credit columns are gathered so that all needed
            // accounts load in one call; grouping removes repeats within a column, but a code
            // present in both columns is listed twice.
            var grouppedCustomers = sourceDataTable.AsEnumerable().GroupBy(r => new { Col1 = r["Debit account code"] }).ToList();
            var accountCodess = new List<string>();

            foreach (var item in grouppedCustomers)
            {
                accountCodess.Add(item.Key.Col1.ToString());

            }

            var groppedSuppliers = sourceDataTable.AsEnumerable().GroupBy(r => new { Col1 = r["Credit account code"] }).ToList();
            foreach (var item in groppedSuppliers)
            {
                accountCodess.Add(item.Key.Col1.ToString());
            }

            IList<AccountVO> accountList = new List<AccountVO>();

            AccountDAO accountDAO = new AccountDAO();
            accountList = await accountDAO.GetBy(accountCodess, true);

            // Clone copies only the column layout, so this table collects just the rows skipped
            // below.
            var copiedDataTable = sourceDataTable.Clone();
            string message = "";
            foreach (DataRow row in sourceDataTable.Rows)
            {
                // Advanced before any parsing, so a conversion exception on this row leaves
                // CurrentRow on it.
                excelRecordMessages.CurrentRow++;

                decimal amount = Convert.ToDecimal(row["Cheque Amount"]);
                string cellPhone = row["CellPhone"].ToString();
                VoucherChequeVO voucherCheque = await dao.GetChequeBy(amount, cellPhone);
                if (voucherCheque == null)
                {
                    var dataRow = copiedDataTable.NewRow();
                    dataRow.ItemArray = row.ItemArray;
                    copiedDataTable.Rows.Add(dataRow);
                }
                else if (voucherCheque != null && (voucherCheque.chequeStatus == VoucherChequeVO.ChequeStatuses.Returned || voucherCheque.chequeStatus == VoucherChequeVO.ChequeStatuses.Collected))
                {
                    var dataRow = copiedDataTable.NewRow();
                    dataRow.ItemArray = row.ItemArray;
                    copiedDataTable.Rows.Add(dataRow);
                }
                else
                {
                    // A fresh VoucherChequeBE builds the three-item template. AmountPaid is taken
                    // from the row here, but for payment and receipt cheques Persist recomputes it
                    // from the voucher sums.
                    VoucherChequeBE be = new VoucherChequeBE();
                    VoucherVO voucher = await be.GetNewVoucherCheque(voucherCheque);
                    voucherCheque.AmountPaid = Convert.ToDecimal(row["amount paid"]);
                    voucher.SpecialNumber = Convert.ToString(row["special number"]);
                    voucher.BookNumber = Convert.ToString(row["book"]);
                    voucher.VoucherDate = Convert.ToDateTime(row["Cheque Date"]);
                    AccountVO account = null;
                    // For a receipt, the opposite account at index 0 is debited with the full
                    // amount paid, while the bank row and the discount row share the credit;
                    // AmountPaid 500 with Discount 50 gives debit 500, bank credit 450 and
                    // discount credit 50.
                    if (voucherCheque.VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Receipt)
                    {
                        voucher.VoucherItems[1].InputCredit = voucherCheque.AmountPaid - voucherCheque.Discount;
                        voucher.VoucherItems[1].InputDebit = 0;

                        string codestr = Convert.ToString(row["Debit account code"]);
                        // Convert.ToInt64 throws unless the code is a whole number. A code that
                        // matches no loaded account leaves the bank row on the account set by
                        // GetNewVoucherCheque.
                        long codeL = Convert.ToInt64(codestr);

                        account = accountList.Where(o => o.Code == codeL).FirstOrDefault();
                        if (account!=null)
                        {
                            voucher.VoucherItems[1].Account = account;
                        }
                        if (voucher.VoucherItems.Count > 2)
                        {
                            voucher.VoucherItems[2].InputCredit = voucherCheque.Discount;
                            voucher.VoucherItems[2].InputDebit = 0;
                        }
                        voucher.VoucherItems[0].InputDebit = voucherCheque.AmountPaid;
                        voucher.VoucherItems[0].InputCredit = 0;
                    }
                    else if (voucherCheque.VoucherMain.VoucherKind == VoucherVO.VoucherKinds.Payment)
                    {
                        voucher.VoucherItems[1].InputDebit = voucherCheque.AmountPaid - voucherCheque.Discount;
                        voucher.VoucherItems[1].InputCredit = 0;

                        string codestr = Convert.ToString(row["Credit account code"]);
                        long codeL = Convert.ToInt64(codestr);

                        account = accountList.Where(o => o.Code == codeL).FirstOrDefault();
                        if (account != null)
                        {
                            voucher.VoucherItems[1].Account = account;
                        }
                        if (voucher.VoucherItems.Count > 2)
                        {
                            voucher.VoucherItems[2].InputDebit = voucherCheque.Discount;
                            voucher.VoucherItems[2].InputCredit = 0;
                        }
                        voucher.VoucherItems[0].InputCredit = voucherCheque.AmountPaid;
                        voucher.VoucherItems[0].InputDebit = 0;
                    }
                    // A voucher without an Id is new, so other unsaved entries are removed first
                    // and at most one unsaved voucher remains in the list. The previous balance is
                    // LocalAmount minus all credited input amounts; 1000 with this voucher
                    // crediting 400 in total gives 600.
                    if (voucher.Id == Guid.Empty)
                    {
                        voucherCheque.Vouchers = voucherCheque.Vouchers.Where(o => o.Id != Guid.Empty).ToList();
                        voucherCheque.Vouchers.Add(voucher);
                        voucher.ChequePreviousBlance = voucherCheque.LocalAmount - voucherCheque.Vouchers.Sum(o => o.VoucherItems.Sum(item => item.InputCredit));
                    }

                    // Persist drops zero-amount rows and saves the voucher and the cheque; if it
                    // throws, the import ends at this row.
                    message = await be.Persist(voucherCheque, voucher);
                    counter++;
                    
                }

            }
            // The name joins the current day, month, year, hour, minute and second without
            // padding, and the skipped-row table is saved even when it has no rows.
            string pathFileName = $@"UncollectedCheques_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
            copiedDataTable.SaveDataTableToExcel(pathFileName);
            message = $"Imported {counter} Cheques, UncollectedCheques have been saved to C:\\Temp folder ";

            return message;
        }
    }
}
