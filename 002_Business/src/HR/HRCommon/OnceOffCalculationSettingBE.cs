/*
 * Creates, validates, saves, deletes and searches once-off calculation settings. A new setting
 * gets the next Number, and its Code is adjusted until no other setting uses it. Persist runs
 * validation, then equation evaluation, then the save, in that order. Evaluation turns
 * MathEquation into a numeric Amount by swapping bracketed names for values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Data.DAO.Commons;
using Data.DAO.HR;
using Data.DAO.HR.HRCommon;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO;
using System;
using Data.VO.Commons;
using Business.Tools;
using Business.Commons;
using DocumentFormat.OpenXml.Bibliography;
using System.Net.NetworkInformation;
using Data.VO.HR.HRCommon;
using System.Net.Sockets;
using System.Reflection.Emit;

namespace Business.HR.HRCommon
{
	public class OnceOffCalculationSettingBE
	{
		#region Variables

		/// <summary>
		/// Every call in this class goes through this one DAO instance.
		/// </summary>
		OnceOffCalculationSettingDAO _dao = new OnceOffCalculationSettingDAO();

		#endregion Variables
		public async Task<string> Delete(OnceOffCalculationSettingVO onceOffCalculationSetting)
		{
			return await _dao.DeleteAsync(onceOffCalculationSetting);
		}

		#region Setters

		/// <summary>
		/// validate checks the Amount as entered, before calcMathEquation overwrites it from the
		/// equation.
		/// </summary>
		public async Task<string> Persist(OnceOffCalculationSettingVO onceOffCalculationSetting)
		{
			await validate(onceOffCalculationSetting);
			await calcMathEquation(onceOffCalculationSetting);
			return await _dao.PersistAsync(onceOffCalculationSetting);
		}
		/// <summary>
		/// Suppose the dictionary lookup returns 1000 for [Basic]. Then "[Basic] * [Quantity]"
		/// becomes "1000 * 1", and Amount is set to the evaluated result, 1000.
		/// </summary>
		public async Task calcMathEquation(OnceOffCalculationSettingVO onceOffCalculationSetting)
		{
			// With no equation, the entered Amount is kept and nothing is evaluated.
			if (string.IsNullOrEmpty(onceOffCalculationSetting.MathEquation))
				return;

			IList<string> substrings = onceOffCalculationSetting.MathEquation.GetSubStrings("[", "]");
			Dictionary<string, decimal> amounts = await new HRDictionaryDAO().GetAmounts(substrings);

			string mathEquation = onceOffCalculationSetting.MathEquation;

			foreach (var pair in amounts)
			{
				// The whole bracketed token is replaced, so a name matches only when written with
				// both brackets.
				mathEquation = mathEquation.Replace(Convert.ToString('[' + pair.Key + ']'), Convert.ToString(pair.Value));
			}

			// These three names are not replaced by the lookup. They get 1 here so the expression
			// still evaluates when the setting is saved.
			if(mathEquation.Contains("[Quantity]"))
				mathEquation = mathEquation.Replace("[Quantity]", "1");

			if(mathEquation.Contains("[Working Days (End Of Service)]"))
					mathEquation = mathEquation.Replace("[Working Days (End Of Service)]", "1");

			if(mathEquation.Contains("[End Of Service Date]"))
                mathEquation = mathEquation.Replace("[End Of Service Date]", "1");

            // "\r\n" is removed before the lone characters so that each line break disappears
            // completely.
            mathEquation = mathEquation.Replace("\r\n", "");
            mathEquation = mathEquation.Replace("\n", "");
            mathEquation = mathEquation.Replace("\r", "");


            onceOffCalculationSetting.Amount = onceOffCalculationSetting.Amount.EvaluateExpression(mathEquation);
		}

		#endregion Setters

		#region Validation

		private async Task validate(OnceOffCalculationSettingVO onceOffCalculationSetting)
		{
			// A duplicate Code raises NameIsExist.
			if (await _dao.IsCodeExist(onceOffCalculationSetting.GetType(), onceOffCalculationSetting.Id, onceOffCalculationSetting.Code, "Code"))
				throw new BEException(onceOffCalculationSetting.Code, BEException.MessageNumber.NameIsExist);

			// A fixed-amount setting may not be saved with an Amount of zero.
			if (onceOffCalculationSetting.IsFixedAmount && onceOffCalculationSetting.Amount == 0) 
				throw new BEException(onceOffCalculationSetting.Code, BEException.MessageNumber.MustBeGreaterThanZero);
		}
		#endregion

		public async Task<OnceOffCalculationSettingVO> GetNewOnceOffCalculationSetting()
		{
			var onceOffCalculationSetting = new OnceOffCalculationSettingVO();

			await getLastCodeNumber(onceOffCalculationSetting);

            return onceOffCalculationSetting;
        }

        private async Task getLastCodeNumber(OnceOffCalculationSettingVO onceOffCalculationSetting)
        {
            // The Code starts as the new Number written as text.
            onceOffCalculationSetting.Number = await _dao.GetLastNumber(onceOffCalculationSetting.GetType(), "", "");
            onceOffCalculationSetting.Code = onceOffCalculationSetting.Number.ToString();

            // Each clash rewrites the Code through GetLastDigit, and the loop ends only when
            // IsCodeExist reports the Code free.
            while (await _dao.IsCodeExist(onceOffCalculationSetting.GetType(), onceOffCalculationSetting.Id, onceOffCalculationSetting.Code, "Code"))
                onceOffCalculationSetting.Code = Tools.StringLib.GetLastDigit(onceOffCalculationSetting.Code);
        }

        /// <summary>Once-off calculation settings whose code or name contains the text, of the type given (all with none).</summary>
        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculationSettingBy(string searchText, OnceOffCalculationSettingVO.Types? type)
            => await Data.IndexedObjects.IndexedObjectServices<OnceOffCalculationSettingVO>.GetBy(searchText, condition: "AND (entity.Type = :type OR 1 = :allTypes)",
                parameters: new (string, object)[] { ("type", type ?? default), ("allTypes", type == null ? 1 : 0) });
    }
}
