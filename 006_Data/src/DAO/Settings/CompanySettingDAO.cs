/*
 * Reads the company settings record, either whole or as narrow projections: auto-translation flag,
 * background image path, email, SMS and country code. No query filters the settings entity, so
 * each reads whatever rows it holds. getCompanySetting and getCountryCode substitute a blank
 * object or an empty string when nothing is found, while getSmsSetting requires a row to exist.
 * getEmailSetting alone opens its own stateless session scope instead of using the base session.
 */
using Data.DAO.Store;
using Data.VO.Store;
using Data.VO.Settings;
using NHibernate;
using NHibernate.Exceptions;
using NHibernate.UserTypes;
using static Data.VO.Commons.CommonVO;

namespace Data.DAO.Settings
{
	public class CompanySettingDAO : RepositoryBase
	{
		public async Task<CompanySettingVO> getCompanySetting()
		{
			// Without SetMaxResults, more than one settings row makes UniqueResultAsync throw.
			// With none, an empty CompanySettingVO is returned, so callers never get null.
			var result = await Session.CreateQuery(@"
			FROM CompanySettingVO as companySetting
			")
				.SetCacheable(true)
				.UniqueResultAsync<CompanySettingVO>();

			if (result == null)
			{
				result = new CompanySettingVO();
			}

			return result;
		}


		public async Task<bool> IsAutoTranslater()
		{
			// With no settings row, the bool result falls back to false.
			return await Session.CreateQuery(@"
			SELECT 	companySetting.IsAutoTranslater
			FROM CompanySettingVO as companySetting
			")
			.UniqueResultAsync<bool>();
		}
		public async Task<string> GetBackgroundImagePath()
		{
			return await Session.CreateQuery(@"
			SELECT 	companySetting.BackgroundImagePath
			FROM CompanySettingVO as companySetting
			")
							.SetReadOnly(true)
							.SetMaxResults(1)
			.UniqueResultAsync<string>();
		}

		public async Task<CompanySettingVO> getEmailSetting()
		{
			await using (StatelessSessionScope scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync())
			{
			var list = await scope.Session.CreateQuery(@"
			SELECT 	companySetting.Email,companySetting.EmailPassword,companySetting.SmtpHost,companySetting.Port,companySetting.Signature
			FROM CompanySettingVO as companySetting
			")
				.SetCacheable(true)
				.ListAsync();

			var companySettingVO = new CompanySettingVO();

			// Columns are read back by position from the object[] row, so these indexes must
			// follow the SELECT order above.
			if (list.Count > 0)
			{
				companySettingVO.Email = (string)(((object[])list[0])[0]);
				companySettingVO.EmailPassword = (string)(((object[])list[0])[1]);
				companySettingVO.SmtpHost = (string)(((object[])list[0])[2]);
				// Convert.ToInt32 accepts whatever numeric type the column maps to and turns a
				// null port into 0.
				companySettingVO.Port = Convert.ToInt32(((object[])list[0])[3]);
				companySettingVO.Signature = (string)(((object[])list[0])[4]);
			}

			return companySettingVO;
			}
		}


		public async Task<CompanySettingVO> getSmsSetting()
		{
			var list = await Session.CreateQuery(@"
			SELECT 	companySetting.SmsUserName,companySetting.SmsPassword,companySetting.SmsUserType,companySetting.SmsLanguage
            ,companySetting.SmsSenderName,companySetting.SmsProvider
			FROM CompanySettingVO as companySetting
			")
				.SetCacheable(true)
				.ListAsync();



			// list[0] is read without a count check, so a settings row must exist here. Each index
			// follows the SELECT order.
			return new CompanySettingVO()
			{
				SmsUserName = (string)(((object[])list[0])[0]),
				SmsPassword = (string)(((object[])list[0])[1]),
				SmsUserType = (CompanySettingVO.SmsUserTypes)(((object[])list[0])[2]),
				SmsLanguage = (CompanySettingVO.SmsLanguages)(((object[])list[0])[3]),
				SmsSenderName = (string)(((object[])list[0])[4]),
				SmsProvider = (CompanySettingVO.SmsProviders)(((object[])list[0])[5])
			};
		}
		public async Task<string> getCountryCode()
		{
			var result = await Session.CreateQuery(@"
			SELECT 	companySetting.CountryCode
			FROM CompanySettingVO as companySetting
			")
				.SetMaxResults(1)
				.UniqueResultAsync<string>();

			// A missing row or a null column yields an empty string rather than null.
			if (result == null)
			{
				return "";
			}

			return result;
		}
	}
}
