/*
 * Reads cheques attached to vouchers through NHibernate HQL and QueryOver queries on the inherited
 * Session. GetCheques builds one filtered, grouped HQL string from optional criteria, binds just
 * the parameters whose filter text it added, and passes the positional object[] rows to
 * bindVoucherCheque, which rebuilds VoucherChequeVO graphs by column index. GetChequesForReminder
 * and BindChequesForReminder follow the same pattern with a shorter column list. The first, last,
 * previous and next methods each work out a cheque Number and load it through
 * GetVoucherChequeByNumber. The remaining methods load single cheques or vouchers, aggregate
 * receipt and payment cheques over a cheque-date range, and map voucher ids to cheque numbers in
 * chunks.
 */
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Commons.Reminder;
using Data.VO.Online;
using Data.VO.RealEstate;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.Accounts
{
    /// <summary>
    /// Data access for VoucherChequeVO; every query here runs on the Session inherited from
    /// RepositoryBase.
    /// </summary>
    public class VoucherChequeDAO : RepositoryBase
	{
		/// <summary>
		/// Returns one VoucherChequeVO per non-deleted cheque in the date window chosen by
		/// dateSearch, narrowed by the optional code, voucherKind, chequeStatus, customerSupplier
		/// (with userKind on the web runtime) and bank filters, ordered by cheque Number.
		/// </summary>
		public async Task<IList<VoucherChequeVO>> GetCheques(DateTime fromDate, DateTime toDate
				, VoucherVO.VoucherKinds? voucherKind
                , UserVO user, int fromNumber, int toNumber
				, AccountVO account, string bankName, string bookNumber
                , VoucherChequeVO.ChequeStatuses? chequeStatus, string code
                , VoucherChequeVO.DateSearch dateSearch, CustomerSupplierVO customerSupplier,
				OnlineUserVO.OnlineUserKind? userKind, BankVO bank)
		{
			// Stays empty unless the collection-date search is chosen; it is spliced in right
			// after GROUP BY.
			string having = string.Empty;
			// The default window tests the cheque's own date; the voucher-date search swaps the
			// column below.
			string f1 = "AND (cheque.ChequeDate BETWEEN :fromDate AND :toDate)";

			if (dateSearch == VoucherChequeVO.DateSearch.VoucherDate)
				f1 = "AND (voucher.VoucherDate BETWEEN :fromDate AND :toDate)";
			else if (dateSearch == VoucherChequeVO.DateSearch.CollectionDate)
			{
				// The collection date is MAX(lastVoucher.VoucherDate), an aggregate, so it cannot
				// appear in WHERE. The window moves to HAVING and f1 is cleared. Example: with a
				// window of 1 to 31 January, a cheque whose latest linked voucher is dated 5
				// February is dropped even if its cheque date is in January.
				f1 = string.Empty;
				having = "HAVING"
				+"  MAX(lastVoucher.VoucherDate) BETWEEN :fromDate AND :toDate";
			}

			// The chosen column name is interpolated into the COALESCE that builds the customer or
			// account name; anything other than true selects EnglishName.
			string language = (AppBaseEntity.RightToLeft == true) ? "LocalName" : "EnglishName";

			// Both strings collect optional HQL fragments. Each filter fragment carries its own
			// AND, so it can follow the isDeleted condition and f1 directly, whether or not f1 is
			// empty.
			string filterPart = "";
			string joinPart = "";

			// The code is matched as a substring (wrapped in % when bound) against either the
			// cheque number or the bank's LocalName; the bank side uses LocalName whatever the
			// language setting.
			if (!string.IsNullOrEmpty(code))
			{
				filterPart = @"
        AND (
         (cheque.ChequeNumber LIKE :code)
        OR (bank.LocalName LIKE :code))";

			}

			// These conditions are paired with the parameter bindings further down under identical
			// null checks. The pairs must stay in step, because NHibernate fails both when a named
			// parameter in the query is left unbound and when a parameter is set that the query
			// does not contain.
			if (voucherKind != null)
				filterPart += "AND (voucher.VoucherKind = :voucherKind)";
			if (chequeStatus != null)
				filterPart += "AND (cheque.chequeStatus = :chequeStatus)";

			if (customerSupplier != null)
			{
				// On the web runtime, the customer filter depends on the online user kind.
				// Landlords are matched through the owner join added below; every other user kind,
				// and no user kind, is matched on the voucher item's customer, as on the other
				// runtimes.
				if (UserSessionManager.RuntimePlatform == CommonMethods.RuntimePlatforms.Web)
				{
					if (userKind != null)
					{
						switch (userKind)
						{
							case OnlineUserVO.OnlineUserKind.Landlord:
								// The owner join is appended after all the fixed joins, so the
								// realEstate alias already exists. A cheque with no lease has a
								// null realEstate, so LandlordOwner.Id is null and this condition
								// drops it.
								filterPart += " AND (LandlordOwner.Id = :customerSupplierId)";
								joinPart += " LEFT OUTER JOIN realEstate.CustomerSupplierOwner AS LandlordOwner";
								break;

							case OnlineUserVO.OnlineUserKind.Tenant:
							case OnlineUserVO.OnlineUserKind.Management:
                            default:
								filterPart += " AND (customerSupplier.Id = :customerSupplierId)";
								break;
                        }
					}
					else
						filterPart += " AND (customerSupplier.Id = :customerSupplierId)";
				}
				else
					filterPart += " AND (customerSupplier.Id = :customerSupplierId)";
            }

			// Filters by the bank's Id, so a BankVO with only names set matches nothing useful.
			if (bank != null)
			{
				filterPart += @" AND ( bank.Id = :bankId)";
            }

			// The SELECT yields 49 columns in a fixed order that bindVoucherCheque reads by
			// position: 0 to 10 cheque fields, 11 and 12 customer name and phone, 13 latest
			// voucher date, 14 to 21 voucher, 22 to 29 opposite account, currency, bank and branch
			// names, 30 to 37 lease, tenant, unit, real estate and landlord, 38 to 45 landlord
			// contact, 46 to 48 classification. Any column change must be mirrored in GROUP BY and
			// in the binder. The voucher-item and lastVoucher joins multiply rows; grouping on the
			// to-one columns, with MAX over the multi-valued ones, folds them back to one row per
			// cheque.
			string hqlselect = $@"
            SELECT 
            cheque.Id, cheque.Number, cheque.LocalAmount, cheque.AmountPaid, cheque.AmountLeft, 
            cheque.ChequeNumber, cheque.ChequeDate, cheque.chequeStatus, cheque.LocalName, 
            cheque.EnglishName, cheque.Note,
            MAX(COALESCE(customerSupplier.{language}, account.{language}, '')) AS CustomerSupplierName,
            MAX(COALESCE(customerSupplier.CellPhone, '')) AS CustomerSupplierCellPhone,
            MAX(lastVoucher.VoucherDate) AS LastVoucherDate,
            voucher.Id, voucher.Code, voucher.VoucherKind, voucher.VoucherType, voucher.VoucherDate,
            voucher.IsPost, voucher.IsDeleted, voucher.Document,
            oppositeAccount.LocalName AS OppositeAccountLocalName,
            oppositeAccount.EnglishName AS OppositeAccountEnglishName,
            currency.LocalName AS CurrencyLocalName,
            currency.EnglishName AS CurrencyEnglishName,
            bank.LocalName AS BankLocalName,
            bank.EnglishName AS BankEnglishName,
            branch.LocalName AS BranchLocalName,
            branch.EnglishName AS BranchLocalName,
            lease.Code AS LeaseCode,
            tenant.LocalName AS TenantLocalName,
            tenant.EnglishName AS TenantLocalName,
            realEstateUnit.LocalName AS RealEstateUnitLocalName,
            realEstateUnit.EnglishName AS RealEstateUnitEnglishName,
            realEstate.LocalName AS RealEstateLocalName,
            realEstate.EnglishName AS RealEstateEnglishName,
            realEstate.Landlord AS RealEstateLandlord,
            landlordContact.LandPhone, landlordContact.CellPhone, landlordContact.Fax,
            landlordContact.Email, landlordContact.WebSite,
            landlordContact.HomeAdrees, landlordContact.WorkAdrees, landlordContact.PostCode,
            classification.Id AS ClassificationId,
            classification.LocalName AS ClassificationLocalName,
            classification.EnglishName AS ClassificationEnglishName

            FROM VoucherChequeVO AS cheque
            LEFT JOIN cheque.VoucherMain AS voucher
            LEFT OUTER JOIN voucher.Branch AS branch
            LEFT JOIN cheque.Bank AS bank
            LEFT JOIN voucher.OppositeAccount AS oppositeAccount
            LEFT JOIN voucher.Currency AS currency
            LEFT JOIN voucher.Lease AS lease
            LEFT JOIN lease.Tenant AS tenant
            LEFT JOIN lease.RealEstateUnit AS realEstateUnit
            LEFT JOIN realEstateUnit.RealEstate AS realEstate
            LEFT OUTER JOIN cheque.Classification AS classification
            LEFT OUTER JOIN realEstate.Contact AS landlordContact
            LEFT JOIN VoucherItemVO AS voucherItem ON voucherItem.VoucherMain.Id = voucher.Id
            LEFT JOIN VoucherVO AS lastVoucher ON lastVoucher.Cheque.Id = cheque.Id
            LEFT OUTER JOIN voucherItem.CustomerSupplier AS customerSupplier
            LEFT OUTER JOIN voucherItem.Account AS account
            {joinPart}
            WHERE
                cheque.IsDeleted = :isDeleted
                {f1}
                {filterPart}
                

            GROUP BY
                cheque.Id, cheque.Number, cheque.LocalAmount, cheque.AmountPaid, cheque.AmountLeft, 
                cheque.ChequeNumber, cheque.ChequeDate, cheque.chequeStatus, cheque.LocalName, 
                cheque.EnglishName, cheque.Note, voucher.Id, voucher.Code, voucher.VoucherKind, 
                voucher.VoucherType, voucher.VoucherDate, voucher.IsPost, voucher.IsDeleted, 
                voucher.Document, oppositeAccount.LocalName, oppositeAccount.EnglishName, 
                currency.LocalName, currency.EnglishName, bank.LocalName, bank.EnglishName, 
                branch.LocalName, branch.EnglishName, lease.Code, tenant.LocalName, tenant.EnglishName, 
                realEstateUnit.LocalName, realEstateUnit.EnglishName, realEstate.LocalName, 
                realEstate.EnglishName, realEstate.Landlord, landlordContact.LandPhone, 
                landlordContact.CellPhone, landlordContact.Fax, landlordContact.Email, 
                landlordContact.WebSite, landlordContact.HomeAdrees, landlordContact.WorkAdrees, 
                landlordContact.PostCode, classification.Id, classification.LocalName, 
                classification.EnglishName
{having}
            ORDER BY cheque.Number
            ";

			// fromDate and toDate are always bound because exactly one of f1 or having carries
			// them.
			IQuery q = Session.CreateQuery(hqlselect)
				.SetParameter<bool>("isDeleted", false)
				.SetParameter<DateTime>("fromDate", fromDate)
				.SetParameter<DateTime>("toDate", toDate)
				.SetReadOnly(true);

            // Example: code "12" is bound as "%12%" and matches cheque number "A-1234" or any bank
            // LocalName containing "12".
            if (!string.IsNullOrEmpty(code))
				q.SetParameter<string>("code", "%" + code + "%");

			if (voucherKind != null)
				q.SetParameter<VoucherVO.VoucherKinds?>("voucherKind", voucherKind);
			if (chequeStatus != null)
				q.SetParameter<VoucherChequeVO.ChequeStatuses?>("chequeStatus", chequeStatus);

			if (customerSupplier != null)
				q.SetParameter("customerSupplierId", customerSupplier.Id);

			if (bank != null)
				q.SetParameter("bankId",bank.Id);

			// Each element of the list is an object[] in SELECT order.
			IList result = await q.ListAsync();
			return await bindVoucherCheque(result, dateSearch, fromDate, toDate);
		}

		/// <summary>
		/// Builds each cheque by walking an index across the row; every read advances it, so
		/// skipped columns must still be stepped over to keep later reads aligned.
		/// </summary>
		private async Task<IList<VoucherChequeVO>> bindVoucherCheque(IList voucherChequelist
		, VoucherChequeVO.DateSearch dateSearch
		, DateTime fromDate, DateTime toDate)
		{
			IList<VoucherChequeVO> cheques = new List<VoucherChequeVO>();

			foreach (object[] item in voucherChequelist)
			{
				VoucherChequeVO cheque = new VoucherChequeVO();

				int index = 0;
				cheque.Id = (Guid)item[index++];
				cheque.Number = Convert.ToInt32(item[index++]);
				cheque.LocalAmount = Convert.ToDecimal(item[index++]);
				cheque.AmountPaid = Convert.ToDecimal(item[index++]);
				cheque.AmountLeft = Convert.ToDecimal(item[index++]);
				cheque.ChequeNumber = Convert.ToString(item[index++]);
				cheque.ChequeDate = Convert.ToDateTime(item[index++]);
				cheque.chequeStatus = (VoucherChequeVO.ChequeStatuses)Convert.ToInt32(item[index++]);
				cheque.LocalName = Convert.ToString(item[index++]);
				cheque.EnglishName = Convert.ToString(item[index++]);
				cheque.Note = Convert.ToString(item[index++]);
				cheque.CustomerSupplierName = Convert.ToString(item[index++]);
				cheque.CustomerSupplierCellPhone = Convert.ToString(item[index++]);
				// Column 13 is null when no voucher references the cheque through the lastVoucher
				// join. The index advances in both branches so that column 14 is the next one
				// read.
				if (item[index] != null)
					cheque.LastVoucherDate = Convert.ToDateTime(item[index++]);
				else
				{
					if (cheque.chequeStatus == VoucherChequeVO.ChequeStatuses.Ready)
						cheque.LastVoucherDate = null;

					index++;
				}

				// Voucher fields come from columns 14 to 21, then the opposite account and
				// currency names from 22 to 25.
				cheque.VoucherMain = new VoucherVO
				{
					Id = (Guid)item[index++],
					Code = Convert.ToInt32(item[index++]),
					VoucherKind = (VoucherVO.VoucherKinds)item[index++],
					VoucherType = (VoucherVO.VoucherTypes)item[index++],
					VoucherDate = Convert.ToDateTime(item[index++]),
					IsPost = Convert.ToBoolean(item[index++]),
					IsDeleted = Convert.ToBoolean(item[index++]),
					Document = Convert.ToString(item[index++]),
					OppositeAccount = new AccountVO
					{
						LocalName = Convert.ToString(item[index++]),
						EnglishName = Convert.ToString(item[index++]),
					},
					Currency = new CurrencyVO
					{
						LocalName = Convert.ToString(item[index++]),
						EnglishName = Convert.ToString(item[index++]),
					}
				};
				// For vouchers of type Cheque, the cheque date replaces whatever LastVoucherDate
				// came from column 13.
				if (cheque.VoucherMain.VoucherType == VoucherVO.VoucherTypes.Cheque)
					cheque.LastVoucherDate = cheque.ChequeDate;

				// Bank names come from columns 26 and 27 and branch names from 28 and 29; both
				// objects are created even when every name is null.
				cheque.Bank = new BankVO
				{
					LocalName = Convert.ToString(item[index++]),
					EnglishName = Convert.ToString(item[index++]),
				};

				cheque.VoucherMain.Branch = new BranchVO()
				{
					LocalName = Convert.ToString(item[index++]),
					EnglishName = Convert.ToString(item[index++])
				};

				// Column 30 (lease code) decides whether a lease graph is built. When it is null,
				// the index jumps straight to 46, the classification Id, skipping the lease,
				// landlord and contact columns.
				if (item[index] != null)
				{
					cheque.VoucherMain.Lease = new LeaseVO
					{
						Code = item[index++] == null ? null : item[index - 1].ToString(),

						Tenant = new CustomerSupplierVO
						{
							LocalName = item[index++] == null ? null : item[index - 1].ToString(),
							EnglishName = item[index++] == null ? null : item[index - 1].ToString(),
						},

						RealEstateUnit = new RealEstateUnitVO
						{
							LocalName = item[index++] == null ? null : item[index - 1].ToString(),
							EnglishName = item[index++] == null ? null : item[index - 1].ToString(),
							RealEstate = new RealEstateVO
							{
								LocalName = item[index++] == null ? null : item[index - 1].ToString(),
								EnglishName = item[index++] == null ? null : item[index - 1].ToString()
							}
						},
					};


					// Column 37 holds the landlord value.
					cheque.VoucherMain.Lease.RealEstateUnit
					   .RealEstate.Landlord = item[index++] == null ? null : item[index - 1].ToString();

					// Contact columns 38 to 45 leave the index at 46, the same position the
					// no-lease branch jumps to.
					cheque.VoucherMain.Lease.RealEstateUnit
					.RealEstate.Contact = new ContactVO
					{
						LandPhone = Convert.ToString(item[index++]),
						CellPhone = Convert.ToString(item[index++]),
						Fax = Convert.ToString(item[index++]),
						Email = Convert.ToString(item[index++]),
						WebSite = Convert.ToString(item[index++]),
						HomeAdrees = Convert.ToString(item[index++]),
						WorkAdrees = Convert.ToString(item[index++]),
						PostCode = Convert.ToString(item[index++])
					};
				}
				else
					index = 46;
				// Classification is built from columns 46 to 48 only when its Id is present;
				// otherwise this method leaves Classification unset.
				if (item[index] != null)
				{
					cheque.Classification = new TemplateVO();
					cheque.Classification.Id = (Guid)item[index++];
					cheque.Classification.LocalName = item[index++].ToString();
					cheque.Classification.EnglishName = item[index++].ToString();
				}
				cheques.Add(cheque);
			}

			return cheques;
		}
		/// <summary>
		/// Loads a cheque by Number with its voucher and bank fetched in the same query.
		/// SetMaxResults(1) caps the result at one row, and UniqueResultAsync gives null when
		/// nothing matches.
		/// </summary>
		private async Task<VoucherChequeVO> GetVoucherChequeByNumber(int number)
		{
			return await Session
			   .CreateQuery(@"
			FROM VoucherChequeVO as cheque
            LEFT JOIN FETCH cheque.VoucherMain as voucher
            LEFT JOIN FETCH cheque.Bank as bank
            WHERE
            (cheque.Number = :number)
			")
			   .SetParameter<int>("number", number)
			   .SetMaxResults(1).UniqueResultAsync<VoucherChequeVO>();
		}

		/// <summary>
		/// Looks up exactly Number - 1, so a gap in the numbering gives null. Example: from 10 with
		/// no cheque 9, the result is null instead of cheque 8.
		/// </summary>
		public async Task<VoucherChequeVO> GetPreviousVoucherCheque(int number)
		{
			number = number - 1;
			return await GetVoucherChequeByNumber(number);
		}

		/// <summary>
		/// Looks up exactly Number + 1; a gap gives null, as in the previous lookup.
		/// </summary>
		public async Task<VoucherChequeVO> GetNextVoucherCheque(int number)
		{
			number = number + 1;
			return await GetVoucherChequeByNumber(number);
		}

		/// <summary>
		/// Loads the cheque with the lowest Number.
		/// </summary>
		public async Task<VoucherChequeVO> GetFirstVoucherCheque()
		{
			int number = await getFirstNumber();
			return await GetVoucherChequeByNumber(number);
		}

		/// <summary>
		/// getLastNumber returns the highest Number plus one, so one is subtracted here. Example: a
		/// highest Number of 57 gives 58, and cheque 57 is loaded.
		/// </summary>
		public async Task<VoucherChequeVO> GetLastVoucherCheque()
		{
			int number = await getLastNumber();
			return await GetVoucherChequeByNumber(number - 1);
		}
		/// <summary>
		/// Returns one more than the highest existing cheque Number, not the highest itself.
		/// </summary>
		public async Task<int> getLastNumber()
		{
			return await Session
				 .CreateQuery(@"
			SELECT MAX (cheque.Number) FROM VoucherChequeVO as cheque
			")
				 .SetMaxResults(1)
				 .SetReadOnly(true)
				 .UniqueResultAsync<int>() + 1;
		}
		/// <summary>
		/// Returns the lowest existing cheque Number.
		/// </summary>
		private async Task<int> getFirstNumber()
		{
			return await Session
				 .CreateQuery(@"
			SELECT MIN (cheque.Number) FROM VoucherChequeVO as cheque
			")
				 .SetMaxResults(1)
				 .SetReadOnly(true)
				 .UniqueResultAsync<int>();
		}
		/// <summary>
		/// Like GetChequeById, but it also fetches the voucher's lease, so bank, voucher and lease
		/// arrive in one query.
		/// </summary>
		public async Task<VoucherChequeVO> GetVoucherChequeByGenertatedVoucher(Guid chequeId)
		{
			return await Session
			   .CreateQuery(@"
			FROM VoucherChequeVO as cheque
            LEFT JOIN FETCH cheque.Bank as bank
            LEFT JOIN FETCH cheque.VoucherMain as voucherMain
            LEFT OUTER JOIN FETCH voucherMain.Lease as lease
            WHERE
            (cheque.Id = :chequeId)
			")
			   .SetParameter<Guid>("chequeId", chequeId)
			   .UniqueResultAsync<VoucherChequeVO>();
		}

		/// <summary>
		/// Loads a cheque by Id with its voucher and bank fetched, or null when the Id is unknown.
		/// </summary>
		public async Task<VoucherChequeVO> GetChequeById(Guid chequeId)
		{
			return await Session
			   .CreateQuery(@"
			FROM VoucherChequeVO as cheque
            LEFT JOIN FETCH cheque.VoucherMain as voucher
            LEFT JOIN FETCH cheque.Bank as bank
            WHERE
            cheque.Id = :chequeId
			")
			.SetParameter<Guid>("chequeId", chequeId)
			   .UniqueResultAsync<VoucherChequeVO>();
		}

		/// <summary>
		/// Returns only the cheque's voucher entity, not the cheque.
		/// </summary>
		public async Task<VoucherVO> GetVoucherMainChequeById(Guid chequeId)
		{
			return await Session
			   .CreateQuery(@"
            SELECT cheque.VoucherMain
			FROM VoucherChequeVO as cheque
            LEFT JOIN cheque.VoucherMain as voucher
            LEFT JOIN cheque.Bank as bank
            WHERE
            cheque.Id = :chequeId
			")
			.SetParameter<Guid>("chequeId", chequeId)
			   .UniqueResultAsync<VoucherVO>();
		}

		/// <summary>
		/// Lists cheques for reminders: cheques that are not collected, not delivered and not
		/// deleted, filtered by date, voucher kind, code and Number range, ordered by Number.
		/// </summary>
		public async Task<IList<VoucherChequeVO>> GetChequesForReminder(DateTime fromDate, DateTime toDate, VoucherVO.VoucherKinds? voucherKind, UserVO user
			, int fromCode, int toCode, AccountVO account, string bankName, string bookNumber
			, VoucherChequeVO.ChequeStatuses? chequeStatus, string code, ReminderVO.ReoccurringKinds reoccurringKind)
		{
			// For the Day kind, only cheques dated exactly fromDate or toDate match. The OR is
			// wrapped in parentheses where it is spliced in, so it cannot escape the surrounding
			// ANDs.
			string filterPart = "cheque.ChequeDate BETWEEN :fromDate AND :toDate";
            if (reoccurringKind == ReminderVO.ReoccurringKinds.Day)
				filterPart = "cheque.ChequeDate = :fromDate OR cheque.ChequeDate = :toDate";

			// A toCode of 0 is treated as no upper limit on cheque Number.
			if (toCode == 0)
				toCode = int.MaxValue;

			// Any failure during the query or binding returns null rather than an empty list, so
			// callers must check for null.
			try
			{
				// When voucherKind is null, AllvoucherKind is bound to 1, which makes 1=1 true and
				// lifts the kind filter. A null code binds "%%", which matches any non-null bank
				// name or cheque number. Results go into the "VoucherChequeVO" cache region.
				IList result = await Session
							.CreateQuery(@"
            SELECT cheque.Id,cheque.Number,cheque.LocalAmount,cheque.AmountPaid,cheque.AmountLeft,cheque.ChequeNumber,cheque.ChequeDate,cheque.chequeStatus
            ,cheque.LocalName,cheque.EnglishName,cheque.Note
            ,voucher.Code,voucher.VoucherKind,voucher.VoucherType,voucher.VoucherDate,voucher.IsPost,voucher.IsDeleted,voucher.Document
            ,oppositeAccount.LocalName,oppositeAccount.EnglishName
            ,currency.LocalName,currency.EnglishName
            ,bank.LocalName,bank.EnglishName

            ,lease.Code
            ,tenant.LocalName,tenant.EnglishName
			,realEstateUnit.LocalName ,realEstateUnit.EnglishName
			,realEstate.LocalName ,realEstate.EnglishName

			FROM VoucherChequeVO as cheque
            LEFT JOIN  cheque.VoucherMain as voucher
            LEFT JOIN  cheque.Bank as bank
            LEFT JOIN  voucher.OppositeAccount as oppositeAccount
            LEFT JOIN  voucher.Currency as currency
            LEFT JOIN  voucher.Lease as lease
            LEFT JOIN  lease.Tenant as tenant
            LEFT JOIN  lease.RealEstateUnit realEstateUnit
            LEFT JOIN  realEstateUnit.RealEstate as realEstate
            WHERE
            ( voucher.VoucherKind =: voucherKind OR 1=:AllvoucherKind )
			AND ( cheque.chequeStatus !=: Collected)
            AND ( cheque.chequeStatus !=: Delivered)
            AND ("+ filterPart + @")
			AND (bank.LocalName LIKE :code OR bank is NULL)
            AND (cheque.ChequeNumber LIKE :code OR cheque.ChequeNumber LIKE :fromCode)
			AND (cheque.IsDeleted = :isDeleted)
			AND (cheque.Number BETWEEN :fromCode AND :toCode)
            ORDER BY cheque.Number
			")
						.SetParameter<DateTime>("fromDate", fromDate)
						.SetParameter<DateTime>("toDate", toDate)
						.SetParameter("voucherKind", voucherKind != null ? voucherKind : null)
						.SetParameter<int>("AllvoucherKind", (voucherKind == null) ? 1 : 0)
						.SetParameter<VoucherChequeVO.ChequeStatuses>("Collected", VoucherChequeVO.ChequeStatuses.Collected)
						.SetParameter<VoucherChequeVO.ChequeStatuses>("Delivered", VoucherChequeVO.ChequeStatuses.Delivered)
						.SetParameter<string>("code", "%" + code + "%")
						.SetParameter<bool>("isDeleted", false)
						.SetParameter<string>("fromCode", fromCode.ToString())
						.SetParameter<int>("toCode", toCode)
						.SetReadOnly(true)
						.SetCacheable(true)
						.SetCacheRegion("VoucherChequeVO")
						.ListAsync();

				// Rows follow the shorter column layout read by BindChequesForReminder.
				return await BindChequesForReminder(result);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Reads by position: 0 to 10 cheque fields, 11 to 17 voucher fields (there is no voucher
		/// Id column, so VoucherMain.Id stays unset), 18 to 23 opposite account, currency and bank
		/// names, 24 to 30 lease, tenant, unit and real estate names.
		/// </summary>
		private async Task<IList<VoucherChequeVO>> BindChequesForReminder(IList voucherChequelist)
		{
			IList<VoucherChequeVO> cheques = new List<VoucherChequeVO>();

			foreach (object[] item in voucherChequelist)
			{
				VoucherChequeVO cheque = new VoucherChequeVO();

				int index = 0;
				cheque.Id = (Guid)item[index++];
				cheque.Number = Convert.ToInt32(item[index++]);
				cheque.LocalAmount = Convert.ToDecimal(item[index++]);
				cheque.AmountPaid = Convert.ToDecimal(item[index++]);
				cheque.AmountLeft = Convert.ToDecimal(item[index++]);
				cheque.ChequeNumber = Convert.ToString(item[index++]);

				cheque.ChequeDate = Convert.ToDateTime(item[index++]);
				cheque.chequeStatus = (VoucherChequeVO.ChequeStatuses)Convert.ToInt32(item[index++]);
				cheque.LocalName = Convert.ToString(item[index++]);
				cheque.EnglishName = Convert.ToString(item[index++]);
				cheque.Note = Convert.ToString(item[index++]);

				cheque.VoucherMain = new VoucherVO
				{
					Code = Convert.ToInt32(item[index++]),
					VoucherKind = (VoucherVO.VoucherKinds)item[index++],
					VoucherType = (VoucherVO.VoucherTypes)item[index++],
					VoucherDate = Convert.ToDateTime(item[index++]),
					IsPost = Convert.ToBoolean(item[index++]),
					IsDeleted = Convert.ToBoolean(item[index++]),
					Document = Convert.ToString(item[index++]),
					OppositeAccount = new AccountVO
					{
						LocalName = Convert.ToString(item[index++]),
						EnglishName = Convert.ToString(item[index++]),
					},
					Currency = new CurrencyVO
					{
						LocalName = Convert.ToString(item[index++]),
						EnglishName = Convert.ToString(item[index++]),
					}
				};
				cheque.Bank = new BankVO
				{
					LocalName = Convert.ToString(item[index++]),
					EnglishName = Convert.ToString(item[index++]),
				};

				// Column 24 (lease code) decides whether a lease graph is built; no columns follow
				// it, so no index jump is needed.
				if (item[index] != null)
				{
					cheque.VoucherMain.Lease = new LeaseVO
					{
						Code = item[index++] == null ? null : item[index - 1].ToString(),

						Tenant = new CustomerSupplierVO
						{
							LocalName = item[index++] == null ? null : item[index - 1].ToString(),
							EnglishName = item[index++] == null ? null : item[index - 1].ToString(),
						},

						RealEstateUnit = new RealEstateUnitVO
						{
							LocalName = item[index++] == null ? null : item[index - 1].ToString(),
							EnglishName = item[index++] == null ? null : item[index - 1].ToString(),
							RealEstate = new RealEstateVO
							{
								LocalName = item[index++] == null ? null : item[index - 1].ToString(),
								EnglishName = item[index++] == null ? null : item[index - 1].ToString()
							}
						},
					};
				}
				cheques.Add(cheque);
			}

			return cheques;
		}

		/// <summary>
		/// Returns a list of two result lists, receipts first and then payments. Each holds one row
		/// per cheque (grouped on cheque.Id), ordered by cheque date, with kind, type, amounts,
		/// discount, status and date.
		/// </summary>
		public async Task<IList> GetVoucherPDC(DateTime fromDate, DateTime toDate)
		{
			// The start is moved to noon of its own day. Example: a fromDate of 08:30 on 3 March
			// becomes 12:00 on 3 March, so cheques stamped earlier that day fall outside the
			// BETWEEN range.
			fromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, 12, 00, 00);
			IMultiQuery m = Session.CreateMultiQuery();

			IQuery q1 = Session.CreateQuery(@"
            SELECT voucher.VoucherKind,voucher.VoucherType,
            cheque.LocalAmount,cheque.AmountPaid,cheque.Discount,cheque.chequeStatus,
            cheque.ChequeDate
			FROM VoucherChequeVO as cheque
            LEFT JOIN  cheque.VoucherMain as voucher
            WHERE
			(cheque.ChequeDate BETWEEN :fromDate AND :toDate)
            and ( voucher.VoucherKind =:receipt)
            Group BY cheque.Id,voucher.VoucherKind,voucher.VoucherType,
            cheque.LocalAmount,cheque.AmountPaid,cheque.Discount,cheque.chequeStatus,
            cheque.ChequeDate

            ORDER BY cheque.ChequeDate
			")
			   .SetParameter<DateTime>("fromDate", fromDate)
			   .SetParameter<DateTime>("toDate", toDate)
			   .SetParameter<VoucherVO.VoucherKinds>("receipt", VoucherVO.VoucherKinds.Receipt)
			   .SetReadOnly(true);

			// The order of the Add calls fixes the order of the lists in the multi-query result.
			m.Add(q1);

			IQuery q2 = Session.CreateQuery(@"
            SELECT voucher.VoucherKind,voucher.VoucherType,
            cheque.LocalAmount,cheque.AmountPaid,cheque.Discount,cheque.chequeStatus,
            cheque.ChequeDate
			FROM VoucherChequeVO as cheque
            LEFT JOIN  cheque.VoucherMain as voucher
            WHERE
			(cheque.ChequeDate BETWEEN :fromDate AND :toDate)
            and (voucher.VoucherKind =:payment )
            Group BY cheque.Id,voucher.VoucherKind,voucher.VoucherType,
            cheque.LocalAmount,cheque.AmountPaid,cheque.Discount,cheque.chequeStatus,
            cheque.ChequeDate

            ORDER BY cheque.ChequeDate
			")
			   .SetParameter<DateTime>("fromDate", fromDate)
			   .SetParameter<DateTime>("toDate", toDate)
			   .SetParameter<VoucherVO.VoucherKinds>("payment", VoucherVO.VoucherKinds.Payment)
			   .SetReadOnly(true);
			m.Add(q2);

			return await m.ListAsync();
		}

		/// <summary>
		/// Get the total number and total amount per status of collected 
		/// and not collected 
		/// and the summation of total paid amounts
		/// and total discount amount 
		/// and the summation of all remaining amounts  
		/// </summary>
		/// <param name="fromDate"></param>
		/// <param name="toDate"></param>
		/// <param name="VoucherKind"></param>
		/// <returns></returns>
		public async Task<IList> GetVoucherPaymentReciveCheq(DateTime fromDate, DateTime toDate
			, VoucherVO.VoucherKinds VoucherKind)
		{
			// Applies the same noon adjustment to the start date as GetVoucherPDC.
			fromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, 12, 00, 00);

			// Each row holds the sums of amount, paid and discount, the status, the voucher kind
			// and the count. A status with no cheques in the range produces no row at all.
			return await Session.CreateQuery(@"
            SELECT
            SUM(cheque.LocalAmount),SUM(cheque.AmountPaid) ,SUM(cheque.Discount),cheque.chequeStatus
            ,voucher.VoucherKind,    COUNT(*)

			FROM VoucherChequeVO as cheque
            LEFT JOIN  cheque.VoucherMain as voucher
             WHERE
			(cheque.ChequeDate BETWEEN :fromDate AND :toDate)
            AND(voucher.VoucherKind = :VoucherKind)

            GROUP BY cheque.chequeStatus,voucher.VoucherKind
			")
			.SetParameter<DateTime>("fromDate", fromDate)
			.SetParameter<DateTime>("toDate", toDate)
			 .SetParameter<VoucherVO.VoucherKinds>("VoucherKind", VoucherKind)
			 .SetReadOnly(true)
			 .ListAsync();
		}

		/// <summary>
		/// Matches a cheque by exact amount, where the phone belongs to a customer on any item of
		/// the cheque's voucher. UniqueResultAsync gives null for no match and fails if more than
		/// one distinct cheque matches.
		/// </summary>
		public async Task<VoucherChequeVO> GetChequeBy(decimal chequeAmount, string cellPhone)
		{
			return await Session.CreateQuery(@"
			FROM VoucherChequeVO as cheque
            LEFT JOIN FETCH cheque.VoucherMain as voucher
            LEFT JOIN FETCH cheque.Bank as bank
            WHERE
            cheque.LocalAmount = :chequeAmount
            AND :cellPhone IN (SELECT DISTINCT voucherItem.CustomerSupplier.CellPhone FROM VoucherItemVO as voucherItem WHERE voucherItem.VoucherMain.Id = voucher.Id)
			")
			.SetParameter<decimal>("chequeAmount", chequeAmount)
			.SetParameter<string>("cellPhone", cellPhone)
			   .UniqueResultAsync<VoucherChequeVO>();
		}

		/// <summary>
		/// Get cheque numbers for multiple vouchers with cheques in a single query for optimization
		/// </summary>
		/// <param name="voucherIds">List of voucher IDs that have cheques</param>
		/// <returns>Dictionary with voucher ID as key and list of cheque numbers as value</returns>
		public async Task<Dictionary<Guid, List<string>>> GetChequeNumbersByVoucherIds(List<Guid> voucherIds)
		{
			// Null or empty input returns null, not an empty dictionary.
			if (voucherIds == null || voucherIds.Count == 0)
			{
				return null;
			}

			// Bounds the number of ids in each IN list. Example: 4,500 ids run as three queries,
			// covering ids 0 to 1999, 2000 to 3999 and 4000 to 4499.
			const int chunkSize = 2000;

			var voucherIdsList = voucherIds.ToList();

			var finalResult = new Dictionary<Guid, List<string>>();

			for (int i = 0; i < voucherIdsList.Count; i += chunkSize)
			{
				var voucherIdsChunk = voucherIdsList.Skip(i).Take(chunkSize).ToList();

				// Each row is a voucher id and a cheque number; vouchers without cheques produce
				// no rows and so never appear as keys.
				var result = await Session.QueryOver<VoucherChequeVO>()
					.JoinQueryOver(cheque => cheque.VoucherMain)
					.WhereRestrictionOn(voucher => voucher.Id).IsIn(voucherIdsChunk)
					.SelectList(list => list
						.Select(voucher => voucher.VoucherMain.Id)
						.Select(cheque => cheque.ChequeNumber)
					).ListAsync<object[]>();

				foreach (var row in result)
				{
					var voucherId = (Guid)row[0];
					var chequeNumber = (string)row[1];

					// Numbers are grouped under their voucher id in the order the query returns
					// them.
					if (!finalResult.ContainsKey(voucherId))
					{
						finalResult[voucherId] = new List<string>();
					}

					finalResult[voucherId].Add(chequeNumber);
				}
			}
			return finalResult;
		}

	}
}
