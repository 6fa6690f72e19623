/*
 * Reads cash-up properties through the inherited NHibernate Session: the next IdNumber, search
 * lists, single loads by Id, IdNumber or owning cash-up, and lookups of the property flagged
 * IsDefault. Some methods return untyped projection rows. GetCashupPropertiesBy instead maps its
 * rows into new CashUpPropertyVO objects that hold only the selected columns. The single loads
 * that fetch-join Cashier, Supervisor, AccountCash and Branch return those associations filled in
 * by the same query.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using NHibernate;
using Data.VO.Accounts.Cashup;

namespace Data.DAO.Accounts.Cashup
{
    public class CashUpPropertyDAO : RepositoryBase
    {
        /// <summary>
        /// Returns 1 when there are no properties, else the highest IdNumber plus one.
        /// </summary>
        public async System.Threading.Tasks.Task<int> getLastIdNumber()
        {
            // Taking the top row by IdNumber descending gives null on an empty table, which the
            // check below maps to 1.
            CashUpPropertyVO cashupProprity = await Session.CreateQuery(@"
			FROM CashUpPropertyVO as prop
			Order BY prop.IdNumber DESC
			")
                .SetMaxResults(1)
                .UniqueResultAsync<CashUpPropertyVO>();
            if (cashupProprity == null)
                return 1;
            else
                return cashupProprity.IdNumber + 1;
        }



        /// <summary>
        /// Matches code as a substring of Code, LocalName or EnglishName and lists the newest
        /// IdNumber first.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<CashUpPropertyVO>> GetCashupPropertiesBy(string code)
        {
            var list = await Session.CreateQuery(@"
           SELECT
                 prop.Id,
                 prop.IdNumber,
                 prop.LocalName,
                 prop.EnglishName,
                 prop.ImageIco,
                 cashier.LocalName,
                 cashier.EnglishName

            FROM CashUpPropertyVO as prop
            LEFT JOIN prop.Cashier as cashier
			WHERE prop.Code Like : code
			OR prop.LocalName Like : code
            OR prop.EnglishName Like : code
			Order BY prop.IdNumber DESC
			")
                .SetParameter("code", "%" + code + "%")

                .ListAsync();

            // Builds detached VOs from the projection rather than loaded entities, so fields
            // outside the select stay at their defaults.
            IList<CashUpPropertyVO> cashupPropertiesVOs = new List<CashUpPropertyVO>();
            foreach (IList item in list)
            {
                // l walks the columns in select order, so the assignments must follow the SELECT
                // list one to one.
                int l = 0;
                CashUpPropertyVO cashupPropertyVO = new CashUpPropertyVO();
                cashupPropertyVO.Id = (Guid)item[l++];
                cashupPropertyVO.IdNumber = Convert.ToInt32(item[l++]);
                cashupPropertyVO.LocalName = System.Convert.ToString(item[l++]);
                cashupPropertyVO.EnglishName = System.Convert.ToString(item[l++]);
                cashupPropertyVO.ImageIco = (byte[])item[l++];
                // Cashier is a new UserVO holding only names. With the left join, a property
                // without a cashier gets empty-string names, because Convert.ToString turns null
                // into an empty string.
                cashupPropertyVO.Cashier = new UserVO
                {
                    LocalName = System.Convert.ToString(item[l++]),
                    EnglishName = System.Convert.ToString(item[l++])
                };
               
                cashupPropertiesVOs.Add(cashupPropertyVO);
            }
            return cashupPropertiesVOs;
        }

        public async System.Threading.Tasks.Task<CashUpPropertyVO> GetById(Guid id)
        {

            return await Session.CreateQuery(@"
			FROM CashUpPropertyVO as prop
			WHERE prop.Id =: id
			")
                .SetParameter("id", id)
                .UniqueResultAsync<CashUpPropertyVO>();
        }
        /// <summary>
        /// Returns raw rows of Id, IdNumber, LocalName, EnglishName and ImageIco. user must not be
        /// null, since its Branch is read. When the user has a branch, results are limited to that
        /// branch.
        /// </summary>
        public async System.Threading.Tasks.Task<IList> GetBy(string code,UserVO user,bool readOnly = false)
        {
            string branchQuery = string.Empty;
            if (user.Branch != null)
                branchQuery = " AND branch.Id= :branchId";


            var query = Session.CreateQuery(@"
            SELECT prop.Id,prop.IdNumber,prop.LocalName,prop.EnglishName,prop.ImageIco
			FROM CashUpPropertyVO as prop
            LEFT JOIN  prop.Branch as branch
			WHERE
			(
			    prop.Code Like : code
			    OR prop.LocalName Like : code
                OR prop.EnglishName Like : code
			)
            " + branchQuery +  @"
			Order BY prop.IdNumber DESC
			")
                .SetParameter("code", "%" + code + "%")
                    .SetReadOnly(readOnly)
              ;

            // Binds branchId only when the branch clause was appended above.
            if (user.Branch != null)
                query.SetParameter("branchId", user.Branch.Id);

            return await query.ListAsync();
        }

        /// <summary>
        /// Returns the property with its cashier, supervisor, cash account and branch loaded in one
        /// query, or null when no property has that IdNumber.
        /// </summary>
        public async System.Threading.Tasks.Task<CashUpPropertyVO> GetByIdNumber(int IdNumber)
        {
            CashUpPropertyVO cashupProperty = await Session.CreateQuery(@"
			FROM CashUpPropertyVO as prop

            LEFT JOIN FETCH prop.Cashier
            LEFT JOIN FETCH prop.Supervisor
            LEFT JOIN FETCH prop.AccountCash
            LEFT JOIN FETCH prop.Branch
            WHERE
            prop.IdNumber = :IdNumber
			")
                .SetParameter("IdNumber", IdNumber)
                .SetMaxResults(1)
                .UniqueResultAsync<CashUpPropertyVO>();

            return cashupProperty;
        }

        /// <summary>
        /// Reaches the property through the cash-up's association. It returns null when the cash-up
        /// does not exist or has no property.
        /// </summary>
        public async System.Threading.Tasks.Task<CashUpPropertyVO> GetPropertyByCashUpId(Guid cashUpId)
        {
            CashUpPropertyVO cashupProperty = await Session.CreateQuery(@"
            SELECT prop
			FROM CashUpVO as cashUp
            LEFT JOIN  cashUp.CashUpProperty as prop

            WHERE
            cashUp.Id = :cashUpId
			")
                .SetParameter("cashUpId", cashUpId)
                .UniqueResultAsync<CashUpPropertyVO>();

            return cashupProperty;
        }




        /// <summary>
        /// If several properties carry IsDefault = 1, only the first row returned is used.
        /// </summary>
        public async System.Threading.Tasks.Task<CashUpPropertyVO> GetDefaultCashupProperty()
        {
            return await Session.CreateQuery(@"
			FROM CashUpPropertyVO as prop

            LEFT JOIN FETCH prop.Cashier
            LEFT JOIN FETCH prop.Supervisor
            LEFT JOIN FETCH prop.AccountCash
            LEFT JOIN FETCH prop.Branch
            WHERE
            prop.IsDefault = 1
			")
                .SetMaxResults(1)
                .UniqueResultAsync<CashUpPropertyVO>();
        }

        public async System.Threading.Tasks.Task<Guid> GetDefaultCashupPropertyId()
        {
            Guid res = await Session.CreateQuery(@"
            SELECT prop.Id
			FROM CashUpPropertyVO as prop
                LEFT JOIN FETCH prop.Cashier
                LEFT JOIN FETCH prop.Supervisor
                LEFT JOIN FETCH prop.AccountCash
                LEFT JOIN FETCH prop.Branch
            WHERE
                prop.IsDefault = 1
			")
                .SetMaxResults(1)
                .UniqueResultAsync<Guid>();
            return res;
        }

        /// <summary>
        /// Counts the other properties, excluding this one by Id, whose IsDefault equals this
        /// property's flag, and returns true when at least one exists. For example, when this
        /// property is flagged default and another property is also flagged, the count is 1 and the
        /// result is true.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsDefaultCashupProperty(CashUpPropertyVO cashUpProperty)
        {
            if (await Session.CreateQuery(@"
			SELECT COUNT (prop.Id)
            FROM CashUpPropertyVO as prop

            LEFT JOIN FETCH prop.Cashier
            LEFT JOIN FETCH prop.Supervisor
            LEFT JOIN FETCH prop.AccountCash
            LEFT JOIN FETCH prop.Branch
            WHERE
            prop.IsDefault = :default
			AND prop.Id <> :id
			")
                .SetMaxResults(1)
                .SetParameter("id", cashUpProperty.Id)
                .SetParameter("default", cashUpProperty.IsDefault)
                .UniqueResultAsync<long>() == 0)
            {
                return false;
            }
            return true;
        }
    }
}
