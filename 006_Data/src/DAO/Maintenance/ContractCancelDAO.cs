/*
 * Reads and numbers contract-cancellation records through the NHibernate session inherited from
 * RepositoryBase. Numbering uses the integer Number: a duplicate check, a next-number generator,
 * and first, previous, next and last lookups. The previous and next lookups find a neighbouring
 * Number with a MIN or MAX aggregate and then load the record holding it through
 * GetContractCancelByNumber. A filtered search returns flat rows that are rebuilt into partial
 * ContractCancelVO objects.
 */
using Data.CommonMethods;
using Data.VO.Maintenance;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Data.DAO.Maintenance
{
    public class ContractCancelDAO : RepositoryBase
    {
        /// <summary>
        /// Counts other records with the same Number. The record's own Id is excluded, so re-saving
        /// an existing cancellation does not match itself.
        /// </summary>
        public async Task<bool> isNumberExist(ContractCancelVO contractCancel)
        {
            long count = await Session.CreateQuery(
            @"
            SELECT COUNT (contractCancel.Id)
			FROM ContractCancelVO as contractCancel

            WHERE contractCancel.Number= :number
			AND contractCancel.Id <> :id
			")
            .SetParameter("number", contractCancel.Number)
			.SetParameter("id", contractCancel.Id)
            .UniqueResultAsync<long>();

            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The next Number is the current maximum plus one, so a highest Number of 41 gives 42; a
        /// maximum of 0 gives 1.
        /// </summary>
        public async Task<int> GetLastCode()
        {
            int lastCode;

            lastCode = await Session.CreateQuery(
            @"
			SELECT MAX (contractCancel.Number) FROM ContractCancelVO as contractCancel
			")
            .SetMaxResults(1)
            .UniqueResultAsync<int>();

            if (lastCode != 0)
            {
                return lastCode += 1;
            }
            return 1;
        }

        public async Task<ContractCancelVO> GetPreviousContractCancel(ContractCancelVO contractCancele)
        {
            // Projections.Max over the numbers below the current one picks the nearest lower
            // Number. With current 7 and numbers 3, 5 and 9, the result is 5, and that record is
            // loaded in full.
            int ContractCancelEntryPriviousNumber = await GetContractCancelPreviousNumber(contractCancele.Number, Projections.Max);

            return await GetContractCancelByNumber(ContractCancelEntryPriviousNumber);

        }

        /// <summary>
        /// The aggregate is passed in, so the same query serves as MAX or MIN. Any exception from
        /// the query returns currentNumber, and the caller then reloads the record it started from.
        /// </summary>
        private async Task<int> GetContractCancelPreviousNumber(int currentNumber, Func<string, AggregateProjection> projectionFun)
        {
            try
            {
                return await Session.QueryOver<ContractCancelVO>()
                   .Select(
                       projectionFun("Number")
                       )
                   .And(o => o.Number < currentNumber)
                   .SingleOrDefaultAsync<int>();
            }
            catch (Exception)
            {
                return currentNumber;
            }
        }

        public async Task<ContractCancelVO> GetNextContractCancel(ContractCancelVO contractCancele)
        {
            // Projections.Min over the numbers above the current one picks the nearest higher
            // Number. With current 7 and numbers 3, 5 and 9, the result is 9.
            int ContractCancelEntryPriviousNumber = await GetContractCancelNextNumber(contractCancele.Number, Projections.Min);

            return await GetContractCancelByNumber(ContractCancelEntryPriviousNumber);
        }

        private async Task<int> GetContractCancelNextNumber(int currentNumber, Func<string, AggregateProjection> projectionFun)
        {
            try
            {
                return await Session.QueryOver<ContractCancelVO>()
                   .Select(
                       projectionFun("Number")
                       )
                   .And(o => o.Number > currentNumber)
                   .SingleOrDefaultAsync<int>();
            }
            catch (Exception)
            {
                return currentNumber;
            }
        }

        /// <summary>
        /// SetMaxResults(1) keeps UniqueResultAsync from failing when several records share a
        /// Number. No match gives null.
        /// </summary>
        public async Task<ContractCancelVO> GetContractCancelByNumber(int number)
        {
            return await Session.CreateQuery(
                @"
			FROM ContractCancelVO as contractCancel
			WHERE
			contractCancel.Number = :number
			")
            .SetParameter("number", number)
            .SetMaxResults(1)
            .UniqueResultAsync<ContractCancelVO>();
        }

        public async Task<ContractCancelVO> GetContractCancelById(Guid contractCancelId)
        {
            return await Session.CreateQuery(
                @"
			FROM ContractCancelVO as contractCancel
			WHERE
			contractCancel.Id = :contractCancelId
			")
            .SetParameter("contractCancelId", contractCancelId)
            .SetMaxResults(1)
            .UniqueResultAsync<ContractCancelVO>();
        }

        /// <summary>
        /// A MIN subquery selects the record with the lowest Number, and GetGetContractCancelLast
        /// mirrors it with MAX. The row limit guards against ties.
        /// </summary>
        public async Task<ContractCancelVO> GetGetContractCancelFirst()
        {
            return await Session.CreateQuery(
                @"
			FROM ContractCancelVO as contractCancel
			WHERE
			contractCancel.Number = (SELECT Min(contractCancel2.Number) FROM ContractCancelVO as contractCancel2)
			")
            .SetMaxResults(1)
            .UniqueResultAsync<ContractCancelVO>();
        }

        public async Task<ContractCancelVO> GetGetContractCancelLast()
        {
            return await Session.CreateQuery(
                @"
			FROM ContractCancelVO as contractCancel
			WHERE
			contractCancel.Number = (SELECT Max(contractCancel2.Number) FROM ContractCancelVO as contractCancel2)
			")
            .SetMaxResults(1)
            .UniqueResultAsync<ContractCancelVO>();
        }

        /// <summary>How many maintenance requests were made under the cancelled contract.</summary>
        public async Task<int> IsContractHasAnyRequest(Guid contractCancelId)
        {
            // Requests are matched through the MaintenanceContract the cancellation points to. The
            // long count is narrowed to int.
            return (int)await Session.CreateQuery(
                @"
			SELECT COUNT(request.Id)
			FROM MaintenanceRequestVO as request, ContractCancelVO as contractCancel
			WHERE contractCancel.Id = :contractCancelId
			AND request.MaintenanceContract = contractCancel.MaintenanceContract
			")
            .SetParameter("contractCancelId", contractCancelId)
            .SetReadOnly(true)
            .UniqueResultAsync<long>();
        }

        public async Task<IList<ContractCancelVO>> GetContractsCancelBy(string fromCode, int fromNumber, int toNumber, string specialNumber, DateTime dateFrom, DateTime dateTo, MaintenanceContractVO maintenanceContract)
        {
            try
            {
                // A toNumber of 0 means no upper bound, so the range runs from fromNumber to
                // int.MaxValue.
                if (toNumber == 0)
                    toNumber = int.MaxValue;

                // Selects seven scalar columns, and GetContractsCanceList depends on their order.
                // A null maintenanceContract binds AllMaintenanceContractIds = 1, so 1 = 1 admits
                // every contract. In the OR group, a null fromCode becomes "%%", which matches any
                // non-null Code. An empty specialNumber binds null, so that branch alone never
                // matches. Both dates are cut to midnight.
                IList list= await Session.CreateQuery(
		        @"
			SELECT cc.Id,cc.Code,cc.Number,cc.SpecialNumber,cc.CanceledDate, maintenanceContract.Code, cc.Note

            FROM ContractCancelVO as cc
            LEFT JOIN cc.MaintenanceContract as maintenanceContract

			WHERE
            (cc.CanceledDate BETWEEN :dateFrom AND :dateTo) 
            AND (cc.Number BETWEEN :fromNumber AND :toNumber) 
            AND (maintenanceContract.Id = :maintenanceContractId OR 1= :AllMaintenanceContractIds)
			AND
			(
                cc.Number LIKE :fromNumber
				OR cc.Code LIKE :fromCode
				OR cc.SpecialNumber LIKE :specialNumber
			)
			")
           .SetParameter("maintenanceContractId", (maintenanceContract != null) ? maintenanceContract.Id : Guid.Empty)
            .SetParameter("AllMaintenanceContractIds", (maintenanceContract == null) ? 1 : 0)
           .SetParameter("fromCode", "%"+ fromCode + "%")
           .SetParameter("fromNumber", fromNumber)
           .SetParameter("toNumber", toNumber)
           .SetParameter("specialNumber", string.IsNullOrEmpty(specialNumber) ? null : "%" + specialNumber + "%", NHibernateUtil.String)
           .SetParameter("dateFrom", dateFrom.Date)
           .SetParameter("dateTo", dateTo.Date)
           .ListAsync();

                // Any failure in the query or the row conversion returns null instead of a list.
                return await GetContractsCanceList(list);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads each object[] row in select order with an index reset to 0 per row.
        /// MaintenanceContract is a new VO holding only its Code. Convert.ToString turns a null
        /// column, such as a missing joined contract, into an empty string.
        /// </summary>
        private async Task<IList<ContractCancelVO>> GetContractsCanceList(IList list)
        {
            IList<ContractCancelVO> resultList = new List<ContractCancelVO>();
            int i = 0;
            foreach (object[] o in list)
            {
                ContractCancelVO result = new ContractCancelVO();
                i = 0;
                result.Id = (Guid)o[i++];
                result.Code = Convert.ToString(o[i++]);
                result.Number = Convert.ToInt32(o[i++]);
                result.SpecialNumber = Convert.ToString(o[i++]);
                result.CanceledDate = Convert.ToDateTime(o[i++]);
                result.MaintenanceContract = new MaintenanceContractVO();
                result.MaintenanceContract.Code = Convert.ToString(o[i++]);
                result.Note = Convert.ToString(o[i++]);

                resultList.Add(result);
            }

            return resultList;
        }

    }
}
