/*
 * Gives access to vacation-return records: save (alone or with a VacationOrderVO), delete,
 * new-code generation, first/last/previous/next navigation, and search. Saves, deletes and new
 * codes go through ReturnVacationBE. Every read goes straight to ReturnVacationDAO. The nested
 * Search class carries the filter values that GetReturnVacationBy(Search) unpacks.
 */
using Business.HR.Vacation;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.Vacation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR.Vacation
{
    public class ReturnVacationFDM : FDMBase
    {
        public async Task<string> Persist(ReturnVacationVO returnVacation)
        {
            return await new ReturnVacationBE().Persist(
                returnVacation);
        }

        public async Task<string> Persist(ReturnVacationVO returnVacation, VacationOrderVO vacationOrder)
        {
            return await new ReturnVacationBE().Persist(
                returnVacation, vacationOrder);
        }

        public async Task<string> Delete(ReturnVacationVO returnVacation)
        {
            return await new ReturnVacationBE().Delete(
                returnVacation);
        }

        /// <summary>
        /// Delegates to the BE's GetNewCode with the given record and returns the record that call
        /// builds.
        /// </summary>
        public async Task<ReturnVacationVO> GetNew(ReturnVacationVO returnVacation)
        {
            return await new ReturnVacationBE().GetNewCode(returnVacation);
        }

        public async Task<ReturnVacationVO> GetNextReturnVacation(ReturnVacationVO returnVacation)
        {
            return
                await new ReturnVacationDAO().GetNextReturnVacation(returnVacation);
        }

        public async Task<ReturnVacationVO> GetPreviousReturnVacation(ReturnVacationVO returnVacation)
        {
            return
                await new ReturnVacationDAO().GetPreviousReturnVacation(returnVacation);
        }

        public async Task<ReturnVacationVO> GetReturnVacationFirst()
        {
            return
                  await new ReturnVacationDAO().GetReturnVacationFirst();
        }

        public async Task<ReturnVacationVO> GetReturnVacationLast()
        {
            return
                 await new ReturnVacationDAO().GetReturnVacationLast();
        }

        public async Task<ReturnVacationVO> GetReturnVacationBy(Guid guid)
        {
            return
                  await new ReturnVacationDAO().GetReturnVacationBy(guid);
        }

        public async Task<IList<ReturnVacationVO>>
            GetReturnVacationBy(Search search)
        {
            // The arguments are positional, so their order must match the DAO signature: code,
            // date range, code range, employee, then vacation. Code, From and To are inherited
            // from BaseFromToSearch. A null search throws here before the DAO is reached.
            return
                  await new ReturnVacationDAO().GetReturnVacationBySearch(
                      search.Code,
                      search.From,
                      search.To,

                      search.FromCode,
                      search.ToCode,
                      search.Employee,
                      search.Vacation
                      );
        }

        /// <summary>
        /// Takes no input and returns the same constant on every call.
        /// </summary>
        public int IsReturnDateGreaterThanExpectedDate()
        {
            return 109;
        }

        /// <summary>
        /// Holds the filters for GetReturnVacationBy. When unset, FromCode and ToCode stay 0 and
        /// the reference filters stay null.
        /// </summary>
        public class Search: BaseFromToSearch 
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public EmployeeVO Employee { get; set; }
            public VacationVO Vacation { get; set; }
        }

    }
}
