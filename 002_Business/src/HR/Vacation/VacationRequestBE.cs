/*
 * Stores and deletes vacation requests, and attaches an employee's earlier vacation orders to a
 * new request or order. validate checks the code, vacation and employee and, unless a setting
 * disables it, that RequestDays does not exceed the Balance already on the request. It then points
 * each earlier order at the request through VacationRequestHistory. Delete clears that link and
 * merges each order before deleting the request.
 */
using Data.DAO.HR.Vacation;
using Data.DAO.HR.Salary;
using Data.DAO.Settings;
using Data.VO.HR.Vacation;
using Data.VO.Settings;
using System;
using System.Threading.Tasks;
using Data.DAO.Commons;

namespace Business.HR.Vacation
{
    public class VacationRequestBE
    {
        VacationRequestDAO _dao = new VacationRequestDAO();


        public async Task<string> Persist(VacationRequestVO vacationRequest)
        {
            await validate(vacationRequest);
            return await _dao.MergeAsync(vacationRequest);
        }

        private async Task validate(VacationRequestVO vacationRequest)
        {
            // The check excludes the request's own Id, so saving an existing request with its own
            // code passes.
            if (await _dao.IsCodeExist(vacationRequest.GetType(), vacationRequest.Id, vacationRequest.Code, "Code"))
            {
                throw new BEException(vacationRequest.Code, BEException.MessageNumber.CodeExist);
            }

            if (vacationRequest.Vacation == null)
            {
                throw new BEException(vacationRequest.Code, BEException.MessageNumber.FieldIsNull);
            }

            if (vacationRequest.Employee == null)
            {
                throw new BEException(vacationRequest.Code, BEException.MessageNumber.NoEmployee);
            }
            SalaryCalcSettingDAO daoSalaryCalcSetting = new SalaryCalcSettingDAO();
            SalaryCalcSettingVO salaryCalcSetting = await daoSalaryCalcSetting.GetSalaryCalcSetting();
            if (!salaryCalcSetting.IgnoreVacationRequestBalance)
            {
                // Balance is used as it was supplied on the request and is not recomputed here.
                // For example, a balance of 5 accepts 5 requested days and rejects 6.
                if (vacationRequest.RequestDays > vacationRequest.Balance)
                {
                    throw new BEException($"Balance = {vacationRequest.Balance}", BEException.MessageNumber.NumberDaysMustNotBeLonger);
                }
            }

            if (vacationRequest.LastVacationOrders != null)
            {
                foreach (VacationOrderVO vo in vacationRequest.LastVacationOrders)
                {
                    vo.VacationRequestHistory = vacationRequest;
                }
            }
        }


        public async Task<string> Delete(VacationRequestVO vacationRequest)
        {
            if (vacationRequest.LastVacationOrders != null)
            {
                foreach (VacationOrderVO vo in vacationRequest.LastVacationOrders)
                {
                    // Each order is merged on its own after its link is cleared, so the request no
                    // longer has referencing orders when it is deleted.
                    vo.VacationRequestHistory = null;
                    await _dao.MergeAsync(vo);
                }
            }
            return await _dao.DeleteAsync(vacationRequest);
        }

        public async Task<VacationRequestVO> GetNewCode()
        {
            VacationRequestVO vacationRequestVO = new VacationRequestVO();
            // Number is parsed from the code with Convert.ToInt32, which throws if the code is not
            // numeric. All three dates start at the current time.
            vacationRequestVO.Code = (await _dao.GetLastCode()).ToString();
            vacationRequestVO.Number = Convert.ToInt32(vacationRequestVO.Code);
            vacationRequestVO.RequestDate = DateTime.Now;
            vacationRequestVO.FromDate = DateTime.Now;
            vacationRequestVO.ToDate = DateTime.Now;
            return vacationRequestVO;

        }

        public async Task getLastVacationOrders(VacationRequestVO vacationRequest)
        {
            // Orders are loaded only for a new request that has an employee, so a saved request
            // keeps the links it already has.
            if (vacationRequest.Employee == null || vacationRequest.Id != Guid.Empty)
            {
                return;
            }
            vacationRequest.LastVacationOrders = await new VacationOrderDAO().getLastVacationOrders(vacationRequest.Employee, vacationRequest.Vacation);
        }

        /// <summary>
        /// This overload does the same for an order, filling LastVacationOrders, which validate in
        /// VacationOrderBE then links as children.
        /// </summary>
        public async Task getLastVacationOrders(VacationOrderVO vacationOrder)
        {
            if (vacationOrder.Employee == null || vacationOrder.Id != Guid.Empty)
            {
                return;
            }
            vacationOrder.LastVacationOrders = await new VacationOrderDAO().getLastVacationOrders(vacationOrder.Employee, vacationOrder.Vacation);
        }


        /// <summary>Vacation requests whose code or name contains the text.</summary>
        public async Task<IList<VacationRequestVO>> GetVacationRequestBy(string searchText)
            => await Data.IndexedObjects.IndexedObjectServices<VacationRequestVO>.GetBy(searchText);
    }
}
