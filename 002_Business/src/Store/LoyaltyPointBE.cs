/*
 * Reads loyalty-point movements and a customer's point balance through one LoyaltyPointDAO per
 * instance. GetLoyaltyPointList maps each raw row into a LoyaltyPointVO with its customer and
 * invoice. GetCustomerLoyaltyPoint_Value prices the balance with the redeem rate from the invoice
 * settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;

namespace Business.Store
{
    public class LoyaltyPointBE
    {
        private LoyaltyPointDAO _dao = new LoyaltyPointDAO();

        public async Task<IList<LoyaltyPointVO>> GetLoyaltyPointList(
            DateTime fromDate,
            DateTime toDate,
            string code,
            List<Guid> customerIds,
            BranchVO branch)
        {
            IList someDataInRows = await this._dao.GetLoyaltyPointList(fromDate, toDate, code, customerIds, branch);
            IList<LoyaltyPointVO> list = new List<LoyaltyPointVO>();
            LoyaltyPointVO r = null;
            int i = 0;

            foreach (object[] row in someDataInRows)
            {
                // The column index restarts at zero for each row. Columns run id, points in,
                // points out, date, earn point, amount, three customer fields, then invoice id,
                // code, kind and type.
                i = 0;
                r = new LoyaltyPointVO();
                r.Id = (Guid)row[i++];
                r.PointsIn = Convert.ToInt32(row[i++]);
                r.PointsOut = Convert.ToInt32(row[i++]);
                r.MovementDate = Convert.ToDateTime(row[i++]);
                r.EarnPoint = Convert.ToInt32(row[i++]);
                r.ForAmount = Convert.ToDecimal(row[i++]);
                r.CustomerSupplier = new CustomerSupplierVO();
                r.CustomerSupplier.Code = Convert.ToString(row[i++]);
                r.CustomerSupplier.LocalName = Convert.ToString(row[i++]);
                r.CustomerSupplier.EnglishName = Convert.ToString(row[i++]);
                r.Invoice = new InvoiceVO();
                // Direct casts here need the column to already hold a Guid or the enum value,
                // while the Convert calls on the other columns accept other compatible types.
                r.Invoice.Id = (Guid)row[i++];
                r.Invoice.Code = Convert.ToString(row[i++]);
                r.Invoice.Kind = (InvoiceVO.Kinds)row[i++];
                r.Invoice.Type = (InvoiceVO.InvoiceTypes)row[i++];

                list.Add(r);
            }

            return list;
        }

        public async Task<Tuple<int, decimal, decimal>> GetCustomerLoyaltyPoint_Value(Guid customerId)
        {
            int points = await this._dao.GetLoyaltyPointBalanceBy(customerId);
            InvoiceSettingsDAO sDao = new InvoiceSettingsDAO();
            decimal redeem_rate = (await sDao.GetInvoiceSettings()).RedeemRate;

            // Returns (points, value, rate); for example, 250 points at a rate of 0.04 give a
            // value of 10.00.
            decimal value = points * redeem_rate;
            return new Tuple<int, decimal, decimal>(points, value, redeem_rate);
        }
    }
}
