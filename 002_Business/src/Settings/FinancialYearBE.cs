/*
 * Creates, validates, saves and deletes financial-year records, which are grouped by kind. GetNew
 * proposes the next number and code. Persist checks the year against every year of the same kind,
 * moves the opening balance voucher to the new start date, then merges the year.
 */
using Data.DAO;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.VO.Commons;
using Business.Accounts;
using Business.Tools;
using Data.VO.Settings;
using Data.VO.Store;
using Data.DAO.Settings;

namespace Business.Settings
{
    public class FinancialYearBE
    {
        FinancialYearDAO _dao = new FinancialYearDAO();

        public async Task<FinancialYearVO> GetNew(FinancialYearVO.Kinds kind)
        {
            var financialYear = new FinancialYearVO();
            // The number is the last one for this kind, incremented below. The code is derived
            // from the last code for that number through StringLib.GetLastDigit.
            financialYear.Number = await _dao.GetLastNumber(kind);
            financialYear.Code = await _dao.GetLastCode(financialYear.Number, kind);
            financialYear.Code = StringLib.GetLastDigit(financialYear.Code);
            financialYear.Number++;
            financialYear.Kind = kind;
            return financialYear;
        }

        public async Task<string> Persist(FinancialYearVO financialYear, BranchVO branch)
        {
            await validation(financialYear);
            var voucherDao = new VoucherDAO();
            // The voucher is saved again before the year is merged, so a failed merge leaves the
            // voucher already dated to the new start.
            var openingBalanceVoucher = await voucherDao.GetOpeningBalance(financialYear.Id, branch);
            if (openingBalanceVoucher != null)
            {
                openingBalanceVoucher.VoucherDate = financialYear.FinancialYearStart;
                VoucherBE voucherBE = new VoucherBE();
                await voucherBE.PersistVoucher(openingBalanceVoucher);
            }
            return await _dao.MergeAsync(financialYear);
        }

        async Task validation(FinancialYearVO financialYear)
        {
            var financialYears = await _dao.GetAll(financialYear.Kind);
            foreach (var fis in financialYears)
            {
                // The third clause alone is the overlap test. For an existing year spanning months
                // 1 to 12, a new one spanning months 10 to 21 has End >= 1 and Start <= 12 and is
                // rejected. A record with the same Id is skipped so an edited year is not compared
                // with itself.
                if (financialYear.FinancialYearStart >= fis.FinancialYearStart && financialYear.FinancialYearEnd <= fis.FinancialYearEnd ||
                 financialYear.FinancialYearStart <= fis.FinancialYearEnd && financialYear.FinancialYearEnd >= fis.FinancialYearEnd ||
                 financialYear.FinancialYearEnd >= fis.FinancialYearStart && financialYear.FinancialYearStart <= fis.FinancialYearEnd)
                {
                    if (financialYear.Id != fis.Id)
                        throw new BEException(financialYear.Name, BEException.MessageNumber.FinancialYearRange);
                }
            }
            // Start must be strictly before End, so equal dates are also rejected.
            if (financialYear.FinancialYearStart >= financialYear.FinancialYearEnd)
                throw new BEException(financialYear.Name, BEException.MessageNumber.FinancialYearStartBigger);

            // For the FinancialYear kind, any other year already marked current rejects the save,
            // whatever the flag on this year is.
            if (financialYear.Kind == FinancialYearVO.Kinds.FinancialYear && financialYears.Count(o => o.IsCurrent == true && financialYear.Id != o.Id) > 0)
                throw new BEException(financialYear.Name, BEException.MessageNumber.FinancialYearOneCurrent);

            if (await _dao.isCodeExisted(financialYear))
                throw new BEException(financialYear.Code, BEException.MessageNumber.CodeExist);

            if (string.IsNullOrEmpty(financialYear.LocalName))
                throw new BEException(financialYear.Code, BEException.MessageNumber.NameIsEmpty);
        }

        public async Task<string> Delete(FinancialYearVO financialYear)
        {
            return await _dao.DeleteAsync(financialYear);
        }
    }
}
