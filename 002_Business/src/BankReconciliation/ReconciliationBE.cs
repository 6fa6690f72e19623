/*
 * Holds the business rules for bank reconciliations. New reconciliations are built from the
 * selected account's movements, refreshed while keeping ticked rows, validated, numbered, saved
 * and deleted through one shared ReconciliationDAO. The movement grid can be exported to a
 * workbook. A bank statement table can be imported: its rows are matched against caller-supplied
 * debit and credit lists, each match is ticked, and unmatched rows go to a separate workbook.
 * Persist only accepts a reconciliation whose grid has at least one ticked row, so the grid must
 * be filled and ticked before saving.
 */
using Data;
using Data.DAO.BankReconciliation;
using Data.DAO.Commons;
using Data.VO.BankReconciliation;
using Data.VO.Accounts;
using System.Data;
using Business.Commons;

namespace Business.BankReconciliation
{
    public class ReconciliationBE
    {
        /// <summary>
        /// One DAO instance is created per business object and used by every method, so all calls
        /// on one object share it.
        /// </summary>
        private ReconciliationDAO _dao = new ReconciliationDAO();

        public async Task<string> Persist(ReconciliationVO reconciliation)
        {
            // Validation runs before numbering, so a rejected reconciliation never consumes a
            // number from getLastNumber.
            await validate(reconciliation);

            // Only new records (empty Id) get a Number; an existing record keeps the number it was
            // saved with.
            if (reconciliation.Id == Guid.Empty)
                reconciliation.Number = await _dao.getLastNumber();
            return await _dao.MergeAsync(reconciliation);
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure throws. With an empty grid and no
        /// account, for example, the grid error is reported rather than the account error.
        /// </summary>
        private async Task validate(ReconciliationVO reconciliation)
        {
            if (reconciliation.ReconciliationTeachers.Count == 0)
                throw new BEException(reconciliation.Code, BEException.MessageNumber.GridIsEmpty);

            // A grid with rows but none ticked fails with the same GridIsEmpty message as an empty
            // grid.
            if (reconciliation.ReconciliationTeachers.Where(o => o.IsReconciled).ToList().Count == 0)
                throw new BEException(reconciliation.Code, BEException.MessageNumber.GridIsEmpty);

            // Only differences strictly between -0.05 and 0.05 pass: 0.04 and -0.049 are accepted,
            // while 0.05 and -0.05 are rejected.
            if (reconciliation.Difference >= (decimal)0.05 || reconciliation.Difference <= (decimal)-0.05)
                throw new BEException($"{reconciliation.Difference}", BEException.MessageNumber.AmountMustBeEqualTo);

            // Unlike Difference, the balances get no tolerance and must match exactly.
            if (reconciliation.EndingBalance != reconciliation.ClearedBalance)
                throw new BEException($"{reconciliation.ClearedBalance}", BEException.MessageNumber.AmountMustBeEqualTo);

            if (reconciliation.Account == null)
                throw new BEException(reconciliation.Code, BEException.MessageNumber.SelectAccount);

            // The code check receives the object's runtime type and Id as well as the code.
            if (await _dao.IsCodeExist(reconciliation.GetType(), reconciliation.Id, reconciliation.Code))
                throw new BEException(reconciliation.Code, BEException.MessageNumber.CodeExist);

        }

        /// <summary>
        /// The entity is loaded by Id first, and that loaded object is what DeleteAsync receives.
        /// </summary>
        public async Task<string> ReconciliationDelete(Guid reconciliationId)
        {
            var reconciliation = await _dao.GetReconciliationBy(reconciliationId);
            return await _dao.DeleteAsync(reconciliation);
        }

        /// <summary>
        /// Replaces the whole grid with unticked rows, one per movement returned for the selected
        /// account from the first day of 2000 up to ReconciliationDate in the reconciliation's
        /// branch. The beginning balance is then taken from the DAO.
        /// </summary>
        private async Task getReconciliationTeacher(ReconciliationVO reconciliation)
        {
            reconciliation.ReconciliationTeachers = new List<ReconciliationTeacherVO>();

            var Accounts = new List<Guid>();
            Accounts.Add(reconciliation.Account.Id);
            var teachers = await _dao.GetReconciliationTeacherBy("", Accounts, new List<Guid>(), new List<Guid>(), new DateTime(2000, 1, 1),
               reconciliation.ReconciliationDate, reconciliation.Branch, null,null);

            for (int i = 0; i < teachers.Count; i++)
            {
                var reconciliationTeacher = new ReconciliationTeacherVO();
                reconciliationTeacher.Teacher = teachers[i];
                reconciliationTeacher.Reconciliation = reconciliation;

                reconciliation.ReconciliationTeachers.Add(reconciliationTeacher);
            }
            reconciliation.BeginningBalance = await _dao.GetLastEndingBalance(reconciliation);

        }

        /// <summary>
        /// Code is filled before the account check, so a SelectAccount error already carries the
        /// next number as its code.
        /// </summary>
        public async Task<ReconciliationVO> GetNewReconciliation(ReconciliationVO reconciliation)
        {
            reconciliation.Code = (await _dao.getLastNumber()).ToString();

            if (reconciliation.Account == null)
                throw new BEException(reconciliation.Code, BEException.MessageNumber.SelectAccount);

            await getReconciliationTeacher(reconciliation);

            return reconciliation;
        }

        /// <summary>
        /// Keeps the ticked rows and appends freshly queried movements as unticked rows. The ticked
        /// Teacher Ids are passed as the query's last argument. For example, with five rows of
        /// which two are ticked, the grid becomes those two plus whatever the query returns. The
        /// result is carried in the reconciliation itself; the returned string is always empty.
        /// </summary>
        public async Task<string> RefreshTeachers(ReconciliationVO reconciliation)
        {
            var temp = reconciliation.ReconciliationTeachers.Where(o => o.IsReconciled).Select(o => o.Teacher.Id).ToList();
            var Accounts = new List<Guid>();
            Accounts.Add(reconciliation.Account.Id);
            var teachers = await _dao.GetReconciliationTeacherBy("", Accounts, new List<Guid>(), new List<Guid>(), new DateTime(2000, 1, 1),
               reconciliation.ReconciliationDate, reconciliation.Branch, null,temp);

            // Filtering is done after the query, because the Ids in temp were read from the grid
            // before it was replaced.
            reconciliation.ReconciliationTeachers = reconciliation.ReconciliationTeachers.Where(o => o.IsReconciled).ToList();
            for (int i = 0; i < teachers.Count; i++)
            {
                var reconciliationTeacher = new ReconciliationTeacherVO();
                reconciliationTeacher.Teacher = teachers[i];
                reconciliationTeacher.Reconciliation = reconciliation;

                reconciliation.ReconciliationTeachers.Add(reconciliationTeacher);
            }
            reconciliation.BeginningBalance = await _dao.GetLastEndingBalance(reconciliation);


            return "";
        }

        /// <summary>
        /// Writes every grid row, ticked or not, as Date, Debit and Credit. The file name uses the
        /// account name and the current time parts without zero padding, so day 1 with month 12 and
        /// day 11 with month 2 both start with "112".
        /// </summary>
        public string ExportToExcel(ReconciliationVO reconciliation)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Date");
            dt.Columns.Add("Debit");
            dt.Columns.Add("Credit");

            foreach (var x in reconciliation.ReconciliationTeachers)
            {
                dt.Rows.Add(x.Teacher.MovementDate, x.Teacher.LocalDebit, x.Teacher.LocalCredit);
            }
            string fileName = $@"Reconciliation_{reconciliation.Account.Name}_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
            dt.SaveDataTableToExcel(fileName);
            // The returned text is the file name followed by a destination note, not a path that
            // can be opened.
            fileName += " To C:\\Temp";
            return fileName;
        }
        /// <summary>
        /// A static entry point so callers can save a table without holding a ReconciliationBE.
        /// </summary>
        public static void SaveDataTableToExcel(DataTable unFoundRecords, string fileName)
        {
            unFoundRecords.SaveDataTableToExcel(fileName);
        }

        /// <summary>
        /// Matches statement rows against the two lists passed by reference. Matched entries are
        /// ticked in place, and unmatched rows are collected in a clone of the input table, which
        /// copies the columns but no data. A row with an empty date, or with neither amount set,
        /// throws and stops the import; entries already ticked stay ticked.
        /// </summary>
        public string ImportReconciliationFromExcel(DataTable list, ref IList<ReconciliationTeacherVO> teacherDebitList, ref IList<ReconciliationTeacherVO> teacherCreditList)
        {
            var unFoundRecords = list.Clone();

            int row = 1;
            int TotalChequesImported = 0;

            foreach (DataRow dataRow in list.Rows)
            {
                row++;
                var cheque = Convert.ToString(dataRow["Credit"]);
                if (string.IsNullOrEmpty(dataRow["Date"].ToString()))
                    throw new Exception($"Empty Date in line {row}");
                // Both amounts present and neither equal to the text "0" counts as unmatched.
                // "0.00" is not "0", so a row with "0.00" and "150" lands here; a row with "0" and
                // "150" falls through to the credit branch, because 0 is not greater than zero.
                if (!string.IsNullOrEmpty(Convert.ToString(dataRow["Debit"])) && !string.IsNullOrEmpty(Convert.ToString(dataRow["Credit"]))
                    && !Convert.ToString(dataRow["Debit"]).Equals("0") && !Convert.ToString(dataRow["Credit"]).Equals("0"))
                    unFoundRecords.addToNewRecordToExcel(dataRow); //should add to not found
                else if (!string.IsNullOrEmpty(dataRow["Debit"].ToString()) && Convert.ToDecimal(dataRow["Debit"].ToString()) > 0)
                {
                    // Convert.ToDateTime and Convert.ToDecimal parse with the current culture;
                    // text they cannot parse throws and ends the whole import.
                    var teacherDate = Convert.ToDateTime(dataRow["Date"].ToString());
                    var teacherDebit = Convert.ToDecimal(dataRow["Debit"].ToString());
                    // A match needs the same calendar day and the exact amount. The first match
                    // wins, and an already ticked line is skipped, so duplicate bank rows each
                    // need their own movement.
                    var teacher = teacherDebitList.Where(x => !x.IsReconciled && x.Teacher.MovementDate.Date == teacherDate.Date && x.Teacher.LocalDebit == teacherDebit).FirstOrDefault();
                    if (teacher == null)
                        unFoundRecords.addToNewRecordToExcel(dataRow);
                    else
                    {
                        // Ticking through the index changes the entry inside the caller's list, so
                        // later rows skip it.
                        var index = teacherDebitList.IndexOf(teacher);
                        teacherDebitList[index].IsReconciled = true;
                        TotalChequesImported++;
                    }
                }
                else if (!string.IsNullOrEmpty(dataRow["Credit"].ToString()) && Convert.ToDecimal(dataRow["Credit"].ToString()) > 0)
                {
                    var teacherDate = Convert.ToDateTime(dataRow["Date"].ToString());
                    var teacherCredit = Convert.ToDecimal(dataRow["Credit"].ToString());
                    // Same rule as the debit branch: same calendar day, exact LocalCredit, first
                    // unticked entry wins.
                    var teacher = teacherCreditList.Where(x => !x.IsReconciled && x.Teacher.MovementDate.Date == teacherDate.Date && x.Teacher.LocalCredit == teacherCredit).FirstOrDefault();
                    if (teacher == null)
                        unFoundRecords.addToNewRecordToExcel(dataRow);
                    else
                    {
                        var index = teacherCreditList.IndexOf(teacher);
                        teacherCreditList[index].IsReconciled = true;
                        TotalChequesImported++;
                    }
                }
                else
                    throw new Exception($"both Debit and Credit are empty in line {row}");
            }
            // The unfound workbook is written only when at least one row failed to match.
            if (unFoundRecords.Rows.Count > 0)
            {
                string fileName = $@"Unfound-Bank-Reconciliation-Records_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
                unFoundRecords.SaveDataTableToExcel(fileName);
            }
            // The count includes debit and credit matches; the message text is the same whether or
            // not a workbook was written.
            return $"Imported {TotalChequesImported} Cheques, Unfound Bank Reconciliation Records have been saved to C:\\Temp folder ";

        }



    }
}
