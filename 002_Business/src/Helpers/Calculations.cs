/*
 * Numeric helpers for amounts given as plain numbers, percentages or formulas, where most failures
 * or results above the reference total come back as 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Business.Helpers
{
    public class Calculations
    {
        /// <summary>
        /// A leading % has every % replaced by 0, so "%15" reads as 015; a trailing % is removed.
        /// Either way, with amount 200 the result is 30. A plain number is returned as is, and
        /// unparsable or null input gives 0.
        /// </summary>
        public decimal ConvertPercentagetoNumber(string str, decimal amount)
        {
            try
            {
                if (str.StartsWith("%", StringComparison.CurrentCultureIgnoreCase))
                {
                    //amount is relative
                    //for example 1 which can be amount or percentage
                    return Convert.ToDecimal(str.Replace('%', '0')) * amount / 100;
                }
                else if (str.EndsWith("%", StringComparison.CurrentCultureIgnoreCase))
                {
                    return Convert.ToDecimal(str.Remove(str.Length - 1)) * amount / 100;
                }
                return Convert.ToDecimal(str);
            }
            catch (Exception e)
            {
                return 0;
            }
        }



        /// <summary>
        /// With isPercentage, the evaluated formula is read as a percent of total. For example
        /// "10*2" with total 500 gives 20, then "20%", then 100. A formula containing % is parsed
        /// as a percentage without evaluation. Any result above total gives 0.
        /// </summary>
        public double FormulaCalculation(string formula, decimal total,bool isPercentage = false)
        {
            double calculation = 0;
            if (formula == null) return 0;
            StringToFormula s = new StringToFormula();
            if (isPercentage)
            {
                calculation = s.Eval(formula);
                formula = Convert.ToString(calculation) + "%";
                calculation = Convert.ToDouble(ConvertPercentagetoNumber(formula, total));
                if (calculation > (double)total)
                {
                    return 0;
                }
                return calculation;
            }
            if (formula.Contains('%'))
            {
                calculation = Convert.ToDouble(ConvertPercentagetoNumber(formula, total));
                if (calculation > (double)total)
                {
                    return 0;
                }
                return calculation;
            }
            calculation = s.Eval(formula);
            if (calculation > (double)total)
            {
                return 0;
            }
            return calculation;
        }

        /// <summary>
        /// The check number &gt; amount comes first, so 50 of 200 gives 25 while 250 of 200 gives
        /// 0; a zero amount also gives 0.
        /// </summary>
        public decimal ConvertNumberToPercentage(decimal number, decimal amount)
        {
            try
            {
                if(number > amount)
                {
                     return 0;
                }
                if (amount == 0)
                {
                    return 0;
                }
                    return (number / amount) * 100;
            }
            catch (Exception e)
            {
                return 0;
            }
        }


        /// <summary>
        /// Removes a percentage markup: 150 with 50 percent gives 150 / 1.5 = 100. A percentage of
        /// −100 divides by zero, and the exception is caught and returns 0.
        /// </summary>
        public decimal GetOrginalAmount(decimal percentage, decimal TotalAmount)
        {
            try
            {
                //131.32 /(1+0.5)
                TotalAmount /=  1 +  percentage/100; 
                return TotalAmount;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
    }



}
