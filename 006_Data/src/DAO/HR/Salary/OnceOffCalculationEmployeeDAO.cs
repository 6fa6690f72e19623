/*
 * Loads the once-off calculation settings that apply to one employee and returns them as new
 * OnceOffCalculationEmployeeVO objects that hold only a partly filled setting and an optional
 * element. A count query first checks for rows assigned directly to the employee. If there are
 * none, the row filter switches to rows assigned to the employee's department, found through a
 * subquery on EmployeeVO. The projected rows are then mapped by position, so the SELECT column
 * order and the index sequence in the loop must change together.
 */
using Data.VO.HR.Salary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Data.DAO.HR.Salary
{
    public class OnceOffCalculationEmployeeDAO : RepositoryBase
    {



        /// <summary>
        /// Returns an empty list when neither direct nor department rows match; the count query and
        /// the list query are separate round trips on the same session.
        /// </summary>
        public async Task<IList<OnceOffCalculationEmployeeVO>> GetEmployeeEquations(Guid employeeId)
        {
            long count = await Session.CreateQuery(@"
			SELECT COUNT (onceOffCalculationEmployee.Id)
            FROM OnceOffCalculationEmployeeVO as onceOffCalculationEmployee
            WHERE
            (onceOffCalculationEmployee.Employee IS NOT NULL AND onceOffCalculationEmployee.Department IS NULL AND onceOffCalculationEmployee.Employee.Id =:employeeId )
            ")
           .SetParameter("employeeId", employeeId)
           .SetReadOnly(true)
           .UniqueResultAsync<long>()
           ;

            // Employee rows that also carry a department are excluded here and in the count above,
            // so a nonzero count always matches rows of this filter.
            string whereExpression = "(onceOffCalculationEmployee.Employee IS NOT NULL AND onceOffCalculationEmployee.Department IS NULL AND onceOffCalculationEmployee.Employee.Id =:employeeId )";
            // Direct assignments take precedence over department ones. For example, with zero
            // direct rows and two rows for the employee's department, the count is 0, the
            // department filter is used, and two results come back.
            if (count == 0)
            {
                whereExpression = "(onceOffCalculationEmployee.Employee IS NULL AND onceOffCalculationEmployee.Department IS NOT NULL AND onceOffCalculationEmployee.Department.Id = (SELECT  emp.Department.Id FROM EmployeeVO as emp WHERE emp.Id =:employeeId))";
            }
            // Columns come back in this order: seven setting values, then the element's Id,
            // LocalName and EnglishName; the element join yields nulls for a setting without an
            // element.
            IList list = await Session.CreateQuery(@"
			SELECT onceOffCalculationSetting.Id, onceOffCalculationSetting.Type, onceOffCalculationSetting.FromMinute, onceOffCalculationSetting.ToMinute,
            onceOffCalculationSetting.MathEquation, onceOffCalculationSetting.Amount, onceOffCalculationSetting.IsFixedAmount
            ,element.Id,element.LocalName,element.EnglishName

            FROM OnceOffCalculationEmployeeVO as onceOffCalculationEmployee
            LEFT JOIN onceOffCalculationEmployee.OnceOffCalculationSetting as onceOffCalculationSetting
            LEFT OUTER JOIN onceOffCalculationSetting.Element as element
            LEFT JOIN onceOffCalculationEmployee.Employee as employee
            LEFT JOIN employee.Department as department
            WHERE
            " + whereExpression + @"
            ")
            .SetParameter("employeeId", employeeId)
            .SetReadOnly(true)
            .ListAsync();

            IList<OnceOffCalculationEmployeeVO> results = new List<OnceOffCalculationEmployeeVO>();

            var i = 0;
            foreach (var s in list)
            {
                // Each row is an object array in SELECT order.
                object[] item = (object[])s;
                OnceOffCalculationEmployeeVO result = new OnceOffCalculationEmployeeVO();
                // The index restarts for every row, so each row is read from column 0.
                i = 0;
                result.OnceOffCalculationSetting = new Data.VO.HR.HRCommon.OnceOffCalculationSettingVO();
                result.OnceOffCalculationSetting.Id = (Guid)item[i++];
                result.OnceOffCalculationSetting.Type = (VO.HR.HRCommon.OnceOffCalculationSettingVO.Types)item[i++];
                result.OnceOffCalculationSetting.FromMinute = Convert.ToInt32(item[i++]);
                result.OnceOffCalculationSetting.ToMinute = Convert.ToInt32(item[i++]);
                result.OnceOffCalculationSetting.MathEquation = Convert.ToString(item[i++]);
                result.OnceOffCalculationSetting.Amount = Convert.ToDecimal(item[i++]);
                result.OnceOffCalculationSetting.IsFixedAmount = Convert.ToBoolean(item[i++]);

                // Column 7 is null when the setting has no element, and Element is then left unset
                // on the result.
                if (item[i] != null)
                {
                    result.OnceOffCalculationSetting.Element = new VO.HR.HRDictionaryVO();
                    result.OnceOffCalculationSetting.Element.Id = (Guid)item[i++];
                    result.OnceOffCalculationSetting.Element.LocalName = Convert.ToString(item[i++]);
                    result.OnceOffCalculationSetting.Element.EnglishName = Convert.ToString(item[i++]);
                }
                results.Add(result);

            }
            return results;
        }



    }
}
