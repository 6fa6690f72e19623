/*
 * Reads and numbers accounting vouchers, their items, cheques and followups through the NHibernate
 * session inherited from RepositoryBase, using HQL, QueryOver and LINQ queries. Numbering helpers
 * take MAX over Code or Number within one voucher kind and voucher property and add one.
 * Navigation methods step through Numbers within a voucher property, limited to the current user's
 * vouchers when that user's report filter setting is on. The list and report methods add a WHERE
 * fragment only for filters the caller supplied and bind the matching named parameter in the same
 * branch. Multi-query methods return one result list per query, in the order the queries were
 * added.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Maintenance;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.DAO.Commons;
using Data.DAO.Construction;
using Data.VO.RealEstate;
using NHibernate.Criterion;
using System.Linq;
using Data.VO.Store;
using static Data.VO.Accounts.VoucherVO;
using NHibernate.Envers;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Accounts.Representative;
using System.Linq.Expressions;
using NHibernate.Linq;
using NHibernate.Envers.Query;

namespace Data.DAO.Accounts
{
	//------------------------------------
	public class VoucherDAO : RepositoryBase
	{
		



		public async Task env()
		{
			var id = "C06B1496-1B4E-418E-B0BF-AA9500B1DB2D";


			object entity = await Session.Auditer().FindAsync<VoucherVO>(Guid.Parse(id), 1);


			await Session.Auditer().CreateQuery().ForRevisionsOfEntity(new VoucherVO().GetType(), true, true).GetResultListAsync<VoucherVO>(); // Gets the list of all revisions






			var cnc = await Session.Auditer().GetCurrentRevisionAsync(persist: true); 



			var revs =await   Session.Auditer().GetRevisionsAsync(new VoucherVO().GetType(), Guid.Parse(id));

			await Session.Auditer().CreateQuery().
				ForRevisionsOfEntity(typeof(VoucherVO), false, true).
				Add(AuditEntity.Id().Eq(Guid.Parse(id))).GetResultListAsync();



			var d =await Session.Auditer().CreateQuery().ForRevisionsOfEntity(typeof(VoucherVO), false, true).
				AddProjection(AuditEntity.RevisionNumber().Max()).
				Add(AuditEntity.Id().Eq(Guid.Parse(id))).GetResultListAsync();

			var cx = await Session.Auditer().CreateQuery().ForRevisionsOfEntity(new VoucherVO().GetType(), true, true).
								AddProjection(AuditEntity.RevisionNumber().Max() ).GetResultListAsync();



			int revision = await Session.Auditer().CreateQuery().ForRevisionsOfEntity(typeof(VoucherVO), false, true).
				AddProjection(AuditEntity.RevisionNumber().Max()).
				Add(AuditEntity.Id().Eq(Guid.Parse(id))).GetSingleResultAsync<int>();

			var xv =await Session.Auditer().FindAsync<VoucherVO>(Guid.Parse(id),revision);



			await Session.Auditer().CreateQuery().ForHistoryOf<VoucherVO, DefaultRevisionEntity>()
			.Add(AuditEntity.Id().Eq(Guid.Parse(id)))
			.ResultsAsync();


            _ = (await Session.Auditer().CreateQuery().ForHistoryOf<VoucherVO, DefaultRevisionEntity>()
                .Add(AuditEntity.Id().Eq(Guid.Parse(id)))
                .ResultsAsync()).Select(x => x.RevisionEntity.Id);



			//-----------------------------------------------
			var q = await Session.Auditer().CreateQuery().ForRevisionsOfEntity(typeof(VoucherVO), false, true).Add(AuditEntity.Conjunction()).
				Add(AuditEntity.Id().Eq(Guid.Parse(id))).GetResultListAsync();




			await Session.Auditer().CreateQuery().ForEntitiesModifiedAtRevision(typeof(VoucherVO), revision).GetResultListAsync<VoucherVO>();


			var revisions = new List<long>{
				1, 2, 4
				};
                Session.Auditer().CrossTypeRevisionChangesReader().FindEntityTypes(revision);



			await Session.Auditer().CreateQuery().ForEntitiesAtRevision<VoucherVO>(revision)
			.TraverseRelation("Currency", NHibernate.SqlCommand.JoinType.InnerJoin).Up()
				.ResultsAsync();




			Session.Auditer().CreateQuery().ForRevisionsOfEntity(typeof(VoucherVO), false, true).GetResultList();



		
			await Session.Auditer().CreateQuery().ForEntitiesModifiedAtRevision(typeof(VoucherVO), revision).GetResultListAsync();






		}




		/// <summary>
		/// Computes the next Code for a voucher kind within one voucher property. Only vouchers
		/// joined to that property count, so vouchers without a property never raise the maximum.
		/// Example: existing codes 40 and 41 give 42; with no codes and a property SpecialNumber of
		/// 1000 the result is 1000; with no codes and SpecialNumber 0 the result is 1.
		/// </summary>
		public async Task<int> GetLastCode(VoucherKinds kind, VoucherPropertiesVO voucherProperty)
		{
			// MAX is an aggregate, so the query yields a single value; a result of 0 is handled
			// below as "no code yet".
			var maxCode = await Session.CreateQuery(
				@"
			SELECT MAX (voucher.Code)
            FROM VoucherVO as voucher
            INNER JOIN voucher.VoucherProperty vp
            WHERE voucher.VoucherKind = :kind
            AND vp.Id = :voucherProperty
			")
				.SetParameter("kind", kind)
				.SetParameter("voucherProperty", voucherProperty.Id)
				.SetMaxResults(1).SetReadOnly(true)
				.UniqueResultAsync<int>();

			//اگر تعییین نشده بود کد را یک لحاظ کن
			if (maxCode == 0)
			{
				// A nonzero SpecialNumber on the property sets the first code of an empty series
				// in place of the default 1.
				if (voucherProperty.SpecialNumber != 0)
				{
					return voucherProperty.SpecialNumber;
				}
				else
				{
					return 1;
				}
			}
			else
				return maxCode = maxCode + 1;
		}




		/// <summary>
		/// Returns only the Ids of the items for this customer/supplier whose account is anything
		/// other than newAccount, as a non-generic list. Items already on newAccount are left out.
		/// </summary>
		public async Task<IList> GetvoucherItemsBy(CustomerSupplierVO customerSupplier, AccountVO newAccount)
		{
			return await Session.CreateQuery(
				@"
			SELECT voucherItem.Id

			FROM VoucherItemVO as voucherItem

			WHERE
            voucherItem.CustomerSupplier.Id = :customerSupplierId
            AND voucherItem.Account.Id <> :newAccountId
			")
				.SetParameter("customerSupplierId", customerSupplier.Id)
				.SetParameter("newAccountId", newAccount.Id)
				.ListAsync();


		}

		/// <summary>
		/// FutureValue defers the query, and GetValueAsync runs it at once together with any
		/// futures still pending on the session. Yields null when no voucher has this Id.
		/// </summary>
		public async Task<VoucherVO> GetFutureVoucherBy(Guid voucherId)
		{
			return await Session.QueryOver<VoucherVO>().Where(o => o.Id == voucherId).FutureValue().GetValueAsync();
		}



		/// <summary>
		/// Next Number for a kind and property: the highest existing Number plus one. Unlike
		/// GetLastCode, an empty series simply gives 0 + 1 = 1, with no SpecialNumber seeding.
		/// Example: highest Number 17 gives 18.
		/// </summary>
		public async Task<int> getLastNumber(VoucherKinds kind, VoucherPropertiesVO voucherProperty)
		{
			int maxCode = await Session.CreateQuery(
			@"
            SELECT MAX (voucher.Number)
            FROM VoucherVO as voucher
            INNER JOIN voucher.VoucherProperty vp
            WHERE voucher.VoucherKind = :kind
            AND vp.Id = :voucherProperty
			")
			.SetParameter("kind", kind)
			.SetParameter("voucherProperty", voucherProperty.Id)
			.SetMaxResults(1)
			.SetReadOnly(true)
			.UniqueResultAsync<int>();

			return maxCode += 1;
		}

		/// <summary>
		/// Fetches both maxima in one round trip and returns them unincremented as [maxNumber,
		/// maxCode], boxed ints. Callers add one themselves when they need the next values.
		/// </summary>
		public async Task<object[]> GetMaxNumberAndCode(VoucherKinds kind, VoucherPropertiesVO voucherProperty)
		{
			object[] result = await Session.CreateQuery(
				@"
            SELECT MAX(voucher.Number), MAX(voucher.Code)
            FROM VoucherVO as voucher
            INNER JOIN voucher.VoucherProperty vp
            WHERE voucher.VoucherKind = :kind
            AND vp.Id = :voucherProperty
            ")
				.SetParameter("kind", kind)
				.SetParameter("voucherProperty", voucherProperty.Id)
				.SetReadOnly(true)
				.UniqueResultAsync<object[]>();

			// A null row or null aggregate, which is what MAX gives when no voucher matches,
			// becomes 0 so callers can always read two integers.
			return new object[]
			{
			result == null || result[0] == null ? 0 : Convert.ToInt32(result[0]) ,
			result == null || result[1] == null ? 0 : Convert.ToInt32(result[1])

			};

		}


		#region GetVoucherListBy


		/// <summary>
		/// Builds the voucher search list: one object[] row per voucher, columns in the SELECT
		/// order below, ordered by Code. The date range and the exclusion of invoice vouchers are
		/// applied on every call; the remaining filters are added only when supplied.
		/// </summary>
		public async Task<IList> GetVoucherListBy(string code, DateTime fromDate, DateTime toDate, int fromCode, int toCode, string specialNumber, string bookNumber
			, string document, UserVO UserEdited, VoucherVO.VoucherKinds? voucherKind, VoucherTypes? voucherType, bool? isPosted, VoucherPropertiesVO voucherProperty, BranchVO branch
			, List<Guid> userIds, string beneficiaryName, CustomerSupplierVO customerSupplier)
		{
			// These three parameters back the placeholders that are always present in the WHERE
			// clause. Each optional fragment below adds its own parameter in the same branch, so a
			// fragment and its parameter must be added or removed together.
			List<(string Key, dynamic Value)> parameters = new List<(string Key, dynamic Value)>(){
				("voucherKindExlude",VoucherVO.VoucherKinds.InvoiceVoucher),
				("fromDate",fromDate),  // تاریخ شروع
				("toDate",toDate) // تاریخ پایان

			};

			// Chooses the name column used by two per-voucher subqueries. It is spliced into the
			// HQL text rather than bound, so it must remain one of the fixed property names
			// LocalName or EnglishName.
			string whereLocalName = "EnglishName";

			if (AppBaseEntity.RightToLeft)
			{
				whereLocalName = "LocalName";
			}

			//فیلتر های جدید  #region new filter
			var whereCode = string.Empty;

			// The code range is active only for a positive fromCode; toCode 0 leaves the top open.
			// Example: fromCode 100 with toCode 0 becomes BETWEEN 100 AND int.MaxValue, while
			// fromCode 0 turns the range off even when toCode is set.
			if (fromCode > 0)
			{
				if (toCode == 0)
					toCode = int.MaxValue;

				whereCode = "AND (vou.Code BETWEEN :fromCode AND :toCode)"; // کد
				parameters.Add(("fromCode", fromCode));
				parameters.Add(("toCode", toCode));
			}


			var whereBeneficiaryName = string.Empty;

			// Matches either a beneficiary name containing the text or any voucher with an item
			// for customerSupplier. customerSupplier's Id is read here, so it must be non-null
			// whenever beneficiaryName is non-empty.
			if (!string.IsNullOrEmpty(beneficiaryName))
			{
				whereBeneficiaryName =
					@"AND 
                    (vou.BeneficiaryName LIKE :beneficiaryName
                    OR
                    vou.Id IN 
                        (
                            SELECT DISTINCT vi.VoucherMain.Id
                            FROM VoucherItemVO vi
                            WHERE vi.CustomerSupplier.Id = :customerSupplierId
                        )
                    )";
				parameters.Add(("beneficiaryName", "%" + beneficiaryName + "%"));
				parameters.Add(("customerSupplierId", customerSupplier.Id));

			}

			var whereSpecialNumber = string.Empty;
			// Contains-search: the text is wrapped in % on both sides, so "12" also matches
			// "A120".
			if (!string.IsNullOrEmpty(specialNumber))
			{
				whereSpecialNumber = "AND (vou.SpecialNumber Like : specialNumber )"; // عمومی
				parameters.Add(("specialNumber", "%" + specialNumber + "%"));
			}


			var whereBookNumber = string.Empty;
			// Contains-search on the book number, same wrapping as above.
			if (!string.IsNullOrEmpty(bookNumber))
			{
				whereBookNumber = "AND (vou.BookNumber Like : bookNumber )"; // دفتر
				parameters.Add(("bookNumber", "%" + bookNumber + "%"));
			}


			var whereDocument = string.Empty;
			// Contains-search on the document reference, same wrapping as above.
			if (!string.IsNullOrEmpty(document))
			{
				whereDocument = "AND (vou.Document Like : document )"; // ارجاع
				parameters.Add(("document", "%" + document + "%"));
			}

			string whereBranch = string.Empty;
			// A null branch means vouchers of every branch are listed.
			if (branch != null)
			{
				whereBranch = "AND (  vou.Branch.Id = :branch )";
				parameters.Add(("branch", branch.Id));
			}
			//پایان فیلتر های جدید #endregion

			var wherevoucherKind = string.Empty;
			// Kind and type are nullable; null leaves that column unfiltered.
			if (voucherKind != null)
			{
				wherevoucherKind = " AND ( vou.VoucherKind =: voucherKind )"; // نوع بر عکس باشه- معمول باشه
				parameters.Add(("voucherKind", voucherKind));
			}

			var wherevoucherType = string.Empty;
			if (voucherType != null)
			{
				wherevoucherType = " AND ( vou.VoucherType =: voucherType  )"; // نوع بر عکس باشه- معمول باشه
				parameters.Add(("voucherType", voucherType));

			}



			var wherevoucherProperty = string.Empty;
			if (voucherProperty != null)
			{
				wherevoucherProperty = " AND ( vou.VoucherProperty.Id = :voucherProperty )";
				parameters.Add(("voucherProperty", voucherProperty.Id));
			}



			var whereUserIds = string.Empty; // انتخاب کاربر برای مشاهده یک یا همه
			// userIds must not be null because its Count is read; an empty list means vouchers
			// edited by any user are listed.
			if (userIds.Count > 0)
			{
				whereUserIds = "AND ( vou.UserEdited.Id IN (:userIds))";

				parameters.Add(("userIds", userIds));
			}
			var whereIsPosted = string.Empty;
			// Null isPosted lists posted and unposted vouchers alike; true or false restricts to
			// one state.
			if (isPosted != null)
			{
				whereIsPosted = "AND ( vou.IsPost = :isPosted )";   //  فیلتر=  قطعی - موقت
				parameters.Add(("isPosted", isPosted));
			}



			// Callers read the rows by column position, so any column added or moved here shifts
			// every later index. The first subquery gives the alphabetically largest account name
			// among the voucher's items. The second gives a customer/supplier name only when the
			// items reference exactly one distinct customer/supplier (items without one are
			// ignored by the count), otherwise null. The last two subqueries give the smallest
			// account names. The GROUP BY repeats every plain selected column so that each voucher
			// yields one row.
			string hql = @$"
			SELECT vou.Id,vou.Code,vou.LocalTotal,vou.VoucherDate,vou.IsPost ,vou.BookNumber,vou.Note
            ,vou.VoucherKind,vou.VoucherType,cheque.Id,vou.IsDeleted,vou.SpecialNumber
            ,currency.LocalName,currency.EnglishName
            ,oppositeAccount.LocalName,oppositeAccount.EnglishName
            ,userEdited.LocalName,userEdited.EnglishName
            ,vou.Document
            ,vou.BeneficiaryName
            ,voucherProperty.Id,voucherProperty.Code,voucherProperty.LocalName,voucherProperty.EnglishName, voucherProperty.VoucherKind
            ,branch.LocalName,branch.EnglishName
            , (
                    SELECT MAX(voucherItem.Account.{whereLocalName}) 
                    FROM VoucherItemVO as voucherItem 
                    WHERE voucherItem.VoucherMain.Id = vou.Id
              )
            , (
                    SELECT MAX(voucherItem.CustomerSupplier.{whereLocalName}) 
                    FROM VoucherItemVO as voucherItem 
                    WHERE voucherItem.VoucherMain.Id = vou.Id 
                    AND voucherItem.CustomerSupplier IS NOT NULL
                    AND EXISTS (
                        SELECT 1
                        FROM VoucherItemVO as voucherItem2 
                        WHERE voucherItem2.VoucherMain.Id = vou.Id 
                        HAVING COUNT(DISTINCT voucherItem2.CustomerSupplier) = 1)
              )

            ,lease.Code
            ,tenant.LocalName,tenant.EnglishName
			,realEstateUnit.LocalName ,realEstateUnit.EnglishName
			,realEstate.LocalName ,realEstate.EnglishName
            ,realEstate.Landlord
            ,landlordContact.LandPhone, landlordContact.CellPhone , landlordContact.Fax , landlordContact.Email ,landlordContact.WebSite
            ,landlordContact.HomeAdrees, landlordContact.WorkAdrees, landlordContact.PostCode
            ,rep.Code,rep.LocalName ,rep.EnglishName

            , (
                    SELECT MIN(vi.Account.LocalName)
                    FROM VoucherItemVO vi 
                    WHERE vi.VoucherMain.Id = vou.Id
               ) AS MinAccountLocalName
            , (
                    SELECT MIN(vi.Account.EnglishName)
                    FROM VoucherItemVO vi 
                    WHERE vi.VoucherMain.Id = vou.Id
                ) AS MinAccountEnglishName

			FROM VoucherVO as vou
			LEFT JOIN  vou.Currency as currency
            LEFT JOIN  vou.OppositeAccount as oppositeAccount
            LEFT JOIN vou.UserEdited as userEdited
			LEFT  JOIN  vou.Cheque as cheque
            LEFT  JOIN  vou.VoucherProperty voucherProperty
            LEFT OUTER JOIN vou.Branch as branch
            LEFT OUTER JOIN  vou.Lease as lease
            LEFT OUTER JOIN  lease.Tenant as tenant
            LEFT OUTER JOIN  lease.RealEstateUnit realEstateUnit
            LEFT OUTER JOIN  realEstateUnit.RealEstate as realEstate
            LEFT OUTER JOIN realEstate.Contact as landlordContact
            LEFT OUTER JOIN vou.Representative as rep

			WHERE
            (vou.VoucherDate BETWEEN :fromDate AND :toDate)
			AND vou.VoucherKind <> :voucherKindExlude
			{whereCode}
			{wherevoucherKind}
			{wherevoucherType}
			{whereIsPosted}
            {wherevoucherProperty}
            {whereBranch}
            {whereUserIds}
            {whereBranch}
            {whereBeneficiaryName}
            {whereSpecialNumber}
            {whereBookNumber}
            {whereDocument}
            

            GROUP BY vou.Id, vou.Code, vou.LocalTotal, vou.VoucherDate, vou.IsPost, vou.BookNumber, vou.Note
    , vou.VoucherKind, vou.VoucherType, cheque.Id, vou.IsDeleted, vou.SpecialNumber
    , currency.LocalName, currency.EnglishName
    , oppositeAccount.LocalName, oppositeAccount.EnglishName
    , userEdited.LocalName, userEdited.EnglishName
    , vou.Document
    , vou.BeneficiaryName
    , voucherProperty.Id, voucherProperty.Code,voucherProperty.LocalName, voucherProperty.EnglishName, voucherProperty.VoucherKind
    , branch.LocalName, branch.EnglishName
    , lease.Code
    , tenant.LocalName, tenant.EnglishName
    , realEstateUnit.LocalName, realEstateUnit.EnglishName
    , realEstate.LocalName, realEstate.EnglishName
    , realEstate.Landlord
    , landlordContact.LandPhone, landlordContact.CellPhone, landlordContact.Fax, landlordContact.Email, landlordContact.WebSite
    , landlordContact.HomeAdrees, landlordContact.WorkAdrees, landlordContact.PostCode
    , rep.Code, rep.LocalName, rep.EnglishName
    ORDER BY vou.Code
			";


			return await RunHQLAsync(hql, parameters);

		}
		#endregion


		/// <summary>
		/// Fills voucher.MaintenanceJob from the link entity that ties jobs to vouchers. With no
		/// link the property becomes null; with more than one matching link UniqueResult throws.
		/// </summary>
		public async Task GetMaintenanceJob(VoucherVO voucher)
		{
			voucher.MaintenanceJob = await Session.CreateQuery(
				@"
            SELECT jobInvoice.MaintenanceJob
            FROM MaintenanceJobVoucherVO as jobInvoice

			WHERE
            jobInvoice.Voucher.Id=:voucherId

			")
				.SetParameter("voucherId", voucher.Id)
				.UniqueResultAsync<MaintenanceJobVO>();

		}
		#region objects list
		//فاکتور گیر

		public async Task<IList> GetObjectsList(VoucherPropertiesVO voucherProperty
			, VoucherVO.VoucherKinds kind
			, CostCenterVO.ObjectKinds objectKind
			)
		{
			// Sends the four lookups a voucher form needs in one multi-query round trip. The
			// result holds one list per query in this order: cost centers, currencies, voucher
			// properties, projects. Callers index it by position, so the mq.Add order must not
			// change.
			ISession session = Session;
			IMultiQuery mq = session.CreateMultiQuery();



			//ایتم ها
			NHibernate.IQuery queryGetCostCenters = await CommonDAO.GetCostCenters(voucherProperty?.CostCenterKind ?? VoucherPropertiesVO.CostCenterKinds.CostCenter, false,
				InvoiceVO.Kinds.Purchase, false, false);
			// With no voucher property given, the cost center kind defaults to CostCenter.
			mq.Add(queryGetCostCenters);



			// ارزها
			NHibernate.IQuery queryGetCurrencies = await CommonDAO.GetCurrencies();
			mq.Add(queryGetCurrencies);



			// تنظیمات سند
			NHibernate.IQuery queryVoucherParam;
			// Without a property the kind's default property (IsDefault = 1) is loaded; otherwise
			// the given property is reloaded by Id. Both queries are marked cacheable for the
			// query cache.
			if (voucherProperty == null)
			{
				queryVoucherParam = Session.CreateQuery(
					@"
				FROM VoucherPropertiesVO as vou
				WHERE
				vou.VoucherKind= :voucherKind
				AND vou.IsDefault =1
				")
					.SetParameter("voucherKind", kind)
					.SetCacheable(true);
			}
			else
			{
				queryVoucherParam = Session.CreateQuery(
				@"
				FROM VoucherPropertiesVO as vou
				WHERE
				vou.Id= :id
				")
					.SetParameter("id", voucherProperty.Id)
					.SetCacheable(true);
			}

			mq.Add(queryVoucherParam);



			//پروزه ها
			string project = await ProjectDAO.GetProjects();
			// ProjectDAO supplies HQL text, which is turned into a query on this session so it can
			// join the same multi-query.
			NHibernate.IQuery q = Session.CreateQuery(project);
			mq.Add(q);

			return await mq.ListAsync();


		}
		#endregion


		/// <summary>
		/// Looks the voucher up by Code and voucher property only; the voucher kind plays no part
		/// in the match.
		/// </summary>
		public async Task<Guid> GetVoucherIdByCode(int voucherCode, Guid voucherPropertyId)
		{
			return await Session.CreateQuery(
				@"

            SELECT voucher.Id FROM VoucherVO as voucher
            WHERE voucher.Code =: code
            AND voucher.VoucherProperty.Id = :voucherPropertyId

			")
				.SetParameter("code", voucherCode)
				.SetParameter("voucherPropertyId", voucherPropertyId)
				.SetMaxResults(1).SetReadOnly(true)
				.UniqueResultAsync<Guid>();
		}

		/// <summary>
		/// Returns one row per requested item: [item Id, TeacherDebit Id, TeacherCredit Id,
		/// TeacherDiscount Id], in that column order.
		/// </summary>
		public async Task<IList<object[]>> GetVoucherItemTeacherIds(IList<Guid> voucherItemIds)
		{
			return await Session.CreateQuery(
			@"
            SELECT
                voucherItem.Id,
                voucherItem.TeacherDebit.Id,
                voucherItem.TeacherCredit.Id,
                voucherItem.TeacherDiscount.Id
            FROM VoucherItemVO as voucherItem
            WHERE voucherItem.Id IN (:voucherItemIds)
            "
			)
			.SetParameterList("voucherItemIds", voucherItemIds)
			.SetReadOnly(true).ListAsync<object[]>();

		}


		/// <summary>
		/// Eagerly fetches the two user associations along with the voucher. With the default
		/// readOnly true NHibernate does not dirty-check the result, so changes to it are not
		/// flushed; pass false to edit and save it.
		/// </summary>
		public async Task<VoucherVO> GetVoucherByCode(int voucherCode, Guid voucherPropertyId, bool readOnly = true)
		{
			return await Session.CreateQuery(
				@"
			FROM VoucherVO as voucher
            LEFT JOIN FETCH voucher.UserEdited
            LEFT JOIN FETCH voucher.UserHolding
            WHERE voucher.Code =: code
            AND voucher.VoucherProperty.Id = :voucherPropertyId

			")
				.SetParameter("code", voucherCode)
				.SetParameter("voucherPropertyId", voucherPropertyId)
				.SetMaxResults(1).SetReadOnly(readOnly)
				.UniqueResultAsync<VoucherVO>();
		}


		/// <summary>
		/// Returns the current user's Id when that user's "VoucherUserFilter" setting under
		/// "ReportUserFilter" is on, otherwise null. Null lets navigation cover every user's
		/// vouchers.
		/// </summary>
		private async Task<Guid?> getUserId_VoucherFilter()
		{
			var userFormTabDAO = new UserDAO();
			var isUserFilerActive = await userFormTabDAO.GetUserFormTabStatus("ReportUserFilter", AppBaseEntity.Instance.UserCurrentStatic.Id, "VoucherUserFilter");
			if (isUserFilerActive)
			{
				return AppBaseEntity.Instance.UserCurrentStatic.Id;
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Finds the smallest Number above currentNumber in the property, limited to one user's
		/// vouchers when a user is given. It runs on its own stateless session scope, released by
		/// await using. Any exception returns currentNumber unchanged. Example: Numbers 3, 5 and 9
		/// with current 5 give 9; with current 9 nothing is above, and GetNextVoucher treats the
		/// resulting 0 as "go to the last voucher".
		/// </summary>
		private async Task<int> GetVoucherNextNumber(int currentNumber, Guid propertyId, Guid? userId = null)
		{
			try
			{
				// A Guid.Empty user counts the same as no user, so the filter is off.
				var hasUserFilter = userId.HasValue && userId.Value != Guid.Empty;
				await using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();

				var queryStr = @"SELECT MIN(voucher.Number)
                FROM VoucherVO as voucher
                WHERE voucher.VoucherProperty.Id = :voucherPropertyId
                AND voucher.Number > :currentNumber";

				if (hasUserFilter)
				{
					// The user condition is appended to the text, and its parameter is bound only
					// under the same flag further down.
					queryStr += " AND voucher.UserEdited.Id = :userId";
				}

				var query = scope.Session
					.CreateQuery(queryStr)
					.SetParameter("voucherPropertyId", propertyId)
					.SetParameter("currentNumber", currentNumber)
					.SetReadOnly(true);

				if (hasUserFilter)
				{
					query.SetParameter("userId", userId.Value);
				}

				return await query.UniqueResultAsync<int>();
			}
			catch
			{
				return currentNumber;
			}
		}
		/// <summary>
		/// Mirror of GetVoucherNextNumber. It takes the largest Number below currentNumber and
		/// returns currentNumber unchanged on any exception. Example: Numbers 3, 5 and 9 with
		/// current 5 give 3.
		/// </summary>
		private async Task<int> GetVoucherPreviousNumber(int currentNumber, Guid propertyId, Guid? userId = null)
		{
			try
			{
				var hasUserFilter = userId.HasValue && userId.Value != Guid.Empty;
				await using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();

				var queryStr = @"SELECT MAX(voucher.Number)
                FROM VoucherVO as voucher
                WHERE voucher.VoucherProperty.Id = :voucherPropertyId
                AND voucher.Number < :currentNumber";

				if (hasUserFilter)
				{
					queryStr += " AND voucher.UserEdited.Id = :userId";
				}

				var query = scope.Session
					.CreateQuery(queryStr)
					.SetParameter("voucherPropertyId", propertyId)
					.SetParameter("currentNumber", currentNumber)
					.SetReadOnly(true);

				if (hasUserFilter)
				{
					query.SetParameter("userId", userId.Value);
				}

				return await query.UniqueResultAsync<int>();
			}
			catch
			{
				return currentNumber;
			}
		}

		/// <summary>
		/// Moves to the voucher after voucherNumber in the property, honouring the current user's
		/// filter. A 0 from the lookup means nothing follows, so the last voucher is returned and
		/// navigation stays at the end.
		/// </summary>
		public async Task<VoucherVO> GetNextVoucher(int voucherNumber, Guid propertyId)
		{
			var userId = await getUserId_VoucherFilter();
			var givenNumber = await GetVoucherNextNumber(voucherNumber, propertyId, userId);
            if (givenNumber == 0)   
            {
                return await GetLastVoucher(propertyId);
            }
            // Loads the voucher with the found Number; null means no voucher matched that Number
            // and property.
            VoucherVO result = await GetVoucherBy(givenNumber, propertyId, true);

			
            // If nothing loaded, the smallest Number above the requested one is looked up again on
            // the main session. That voucher is loaded, or the last voucher when that lookup also
            // gives 0.
            if (result == null)   
			{
				var hasUserFilter = userId.HasValue && userId.Value != Guid.Empty;
				var queryStr = @"SELECT MIN(v.Number)
                FROM VoucherVO v
                JOIN v.VoucherProperty p
                WHERE
                v.Number > :givenNumber
                AND p.Id= :propertyId";

				if (hasUserFilter)
				{
					queryStr += " AND v.UserEdited.Id = :userId";
				}

				var query = Session.CreateQuery(queryStr)
					.SetParameter("givenNumber", voucherNumber)
					.SetParameter("propertyId", propertyId)
					.SetReadOnly(true);

				if (hasUserFilter)
				{
					query.SetParameter("userId", userId.Value);
				}

				var number = await query.UniqueResultAsync<int>();

				if (number == 0)
				{
					result = await GetLastVoucher(propertyId);
				}
				else
				{
					result = await GetVoucherBy(number, propertyId, true);
				}


			}
			return result;
		}



		/// <summary>
		/// Loads one voucher by Number within a property, with the opposite account, discount
		/// account and both users fetched in the same query. The query is cacheable, and the method
		/// returns null when no voucher matches.
		/// </summary>
		public async Task<VoucherVO> GetVoucherBy(int voucherNumber, Guid propertyId, bool isNext = false)
		{
			return await Session.Query<VoucherVO>().
				Where(o => o.VoucherProperty.Id == propertyId && o.Number == voucherNumber).
				Fetch(o => o.OppositeAccount).
				Fetch(o => o.DiscountAccount).
				Fetch(o => o.UserEdited).
				Fetch(o => o.UserHolding).
				Take(1).Cacheable().FirstOrDefaultAsync();
		}

		/// <summary>
		/// The highest Number comes from GetVoucherNumberBy, so it honours the user filter. The
		/// voucher with that Number is then loaded with the same fetches as GetVoucherBy.
		/// </summary>
		public async Task<VoucherVO> GetLastVoucher(Guid propertyId)
		{
			var maxVoucher = await GetVoucherNumberBy(propertyId, Projections.Max);
			var number = maxVoucher;

			return await Session.Query<VoucherVO>().
				Where(o => o.Number == number && o.VoucherProperty.Id == propertyId).
				Fetch(o => o.OppositeAccount).
				Fetch(o => o.DiscountAccount).
				Fetch(o => o.UserEdited).
				Fetch(o => o.UserHolding).
				Take(1).Cacheable().FirstOrDefaultAsync();
		}


		/// <summary>
		/// projectionFun is Projections.Max or Projections.Min applied to the Number property,
		/// restricted to the voucher property and, when the filter is on, to the current user's
		/// vouchers.
		/// </summary>
		private async Task<int> GetVoucherNumberBy(Guid propertyId, Func<string, AggregateProjection> projectionFun)
		{

			var userId = await getUserId_VoucherFilter();

			var queryOver = Session.QueryOver<VoucherVO>()
				.Select(projectionFun("Number")).And(o =>
					o.VoucherProperty.Id == propertyId);
			if (userId.HasValue)
			{
				queryOver = queryOver.And(o => o.UserEdited.Id == userId.Value);

			}
            return await queryOver.SingleOrDefaultAsync<int>();
           




		}



		/// <summary>
		/// LoadAsync can return an uninitialised proxy without touching the database. A missing row
		/// then surfaces as an exception only when a non-Id member is first used.
		/// </summary>
		public async Task<VoucherVO> getByIdSessionLoad(Guid id)
		{

			return await Session.LoadAsync<VoucherVO>(id);
		}


		/// <summary>
		/// Runs through the base class's ExecuteWithSessionAsync with three future queries.
		/// Enumerating the first future sends all pending futures in one batch. The voucher is
		/// read-only, fetched with four associations and cached in the "Voucher.Read" region.
		/// </summary>
		public async Task<VoucherVO> getById(Guid id)
		{
			
			
			var result = await ExecuteWithSessionAsync(async (currentSession) =>
			{
				
				var futureQuery1 = currentSession.CreateQuery(@"
            SELECT DISTINCT voucher 
            FROM VoucherVO as voucher
            LEFT JOIN FETCH voucher.OppositeAccount
            LEFT JOIN FETCH voucher.DiscountAccount  
            LEFT JOIN FETCH voucher.UserEdited
            LEFT JOIN FETCH voucher.UserHolding
            WHERE voucher.Id = :id")
					.SetParameter("id", id)
					.SetReadOnly(true)
					.SetCacheable(true)
					.SetCacheRegion("Voucher.Read")
					.Future<VoucherVO>();

				var futureQuery2 = currentSession.CreateQuery(@"
            SELECT DISTINCT vi
            FROM VoucherVO v
            JOIN v.VoucherItems vi
            WHERE v.Id = :id")
					.SetParameter("id", id)
					.SetReadOnly(true)
					.SetCacheable(true)
					.Future<VoucherItemVO>();

				var futureQuery3 = currentSession.CreateQuery(@"
            SELECT DISTINCT vc
            FROM VoucherVO v
            JOIN v.VoucherCheques vc
            WHERE v.Id = :id")
					.SetParameter("id", id)
					.SetReadOnly(true)
					.SetCacheable(true)
					.Future<VoucherChequeVO>();

				var results = futureQuery1
					;

				// DISTINCT keeps the fetch joins from producing duplicate voucher rows, so
				// SingleOrDefault gets at most one voucher and returns null when the Id is
				// unknown.
				return results.SingleOrDefault();
			});

			return result;
		}


		public async Task<VoucherVO> GetVoucherForChequeById(Guid id)
		{
			return await Session.CreateQuery(
							@"
			FROM VoucherVO as voucher
			WHERE voucher.Id= :id
			")
				.SetParameter("id", id)
                .SetFetchSize(2)
				.UniqueResultAsync<VoucherVO>();



		}

		/// <summary>
		/// Loads full vouchers for a list of Ids in one IN query; Ids with no voucher are simply
		/// absent from the result.
		/// </summary>
		public async Task<IList<VoucherVO>> GetVouchersByAsync(List<Guid> voucherIds)
		{

			return await Session.CreateQuery(
				@"
			FROM VoucherVO as voucher
			WHERE
            voucher.Id IN(:voucherIds)
			")
				.SetParameterList("voucherIds", voucherIds)
				.ListAsync<VoucherVO>();
		}



		/// <summary>
		/// A null voucher returns an empty list without querying. Otherwise each followup comes
		/// with both its sender and receiver users already fetched.
		/// </summary>
		private async Task<IList<FollowupVO>> GetVoucherFollowups(VoucherVO voucher)
		{
			if (voucher == null)
			{
				return new List<FollowupVO>();
			}


			return await Session.CreateQuery(
				@"
			FROM FollowupVO as followup
			LEFT JOIN FETCH followup.FromUser
            LEFT JOIN FETCH followup.ToUser
			WHERE followup.Voucher.Id= :id
			")
				.SetParameter("id", voucher.Id)
				.ListAsync<FollowupVO>();


		}

		/// <summary>
		/// Counterpart of GetLastVoucher: the lowest Number under the same user filter, loaded with
		/// the same four associations through a future value.
		/// </summary>
		public async Task<VoucherVO> GetFirstVoucher(Guid propertyId)
		{
			var minVoucher = await GetVoucherNumberBy(propertyId, Projections.Min);
			var number = minVoucher;
			return await Session.QueryOver<VoucherVO>().
				Where(o => o.Number == number).And(o => o.VoucherProperty.Id == propertyId).Fetch(o => o.OppositeAccount).Eager.
				Fetch(o => o.DiscountAccount).Eager.
				Fetch(o => o.UserEdited).Eager.
				Fetch(o => o.UserHolding).Eager.Take(1).Cacheable().FutureValue().GetValueAsync();
		}

		/// <summary>
		/// Moves to the voucher before number in the property. A 0 from the lookup means nothing
		/// comes earlier, so the first voucher is returned. Example: Numbers 3, 5 and 9 with number
		/// 3 give 0, and GetFirstVoucher returns voucher 3.
		/// </summary>
		public async Task<VoucherVO> GetPreviousVoucher(int number, Guid propertyId)
		{
			var userId = await getUserId_VoucherFilter();

			var givenNumber = await GetVoucherPreviousNumber(number, propertyId, userId);


			if (givenNumber == 0)
			{
				return await GetFirstVoucher(propertyId);
			}

			var result = await GetVoucherBy(givenNumber,propertyId);

			// If nothing loaded for the found Number, the largest Number below it is looked up on
			// the main session and loaded, or the first voucher when that lookup gives 0.
			if (result == null)
			{
                var hasUserFilter = userId.HasValue && userId.Value != Guid.Empty;
                var queryStr = @"SELECT MAX(v.Number)
                FROM VoucherVO v
                JOIN v.VoucherProperty p
                WHERE
                v.Number < :givenNumber
                AND p.Id= :propertyId";

                if (hasUserFilter)
                {
                    queryStr += " AND v.UserEdited.Id = :userId";
                }

                var query = Session.CreateQuery(queryStr)
                    .SetParameter("givenNumber", givenNumber)
                    .SetParameter("propertyId", propertyId)
                    .SetReadOnly(true);

                if (hasUserFilter)
                {
                    query.SetParameter("userId", userId.Value);
                }

                var givenNumberResult = await query.UniqueResultAsync<int>();

                if (givenNumberResult == 0)
                {
                    result = await GetFirstVoucher(propertyId);
                }
                else
                {
                    result = await GetVoucherBy(givenNumberResult, propertyId);
                }

            }


			return result;
		}


		/// <summary>
		/// Matches on Number and kind across all voucher properties. Take(1) returns a single
		/// voucher even when several properties share that Number.
		/// </summary>
		public async Task<VoucherVO> GetByNumber(int number, VoucherKinds kind)
		{
			return await Session.QueryOver<VoucherVO>().Where(o => o.VoucherKind == kind).
				And(o => o.Number == number).Fetch(o => o.OppositeAccount).Eager.
				Fetch(o => o.DiscountAccount).Eager.
				Fetch(o => o.UserEdited).Eager.
				Fetch(o => o.UserHolding).Eager.Take(1).Cacheable().FutureValue().GetValueAsync();
		}



		/// <summary>
		/// Counts other vouchers with the same Code, kind and property. Excluding the voucher's own
		/// Id lets an existing voucher be saved again with its unchanged Code.
		/// </summary>
		public async Task<bool> isCodeExist(VoucherVO voucher)
		{
			if (await Session.CreateQuery(
					@"SELECT COUNT(*) FROM VoucherVO as voucher

            WHERE voucher.Code= :code
            AND voucher.VoucherKind= :kind
            AND voucher.VoucherProperty.Id = :voucherProperty
            AND voucher.Id <> :voucherId
			")
				.SetParameter("code", voucher.Code)
				.SetParameter("kind", voucher.VoucherKind)
				.SetParameter("voucherProperty", voucher.VoucherProperty.Id)
				.SetParameter("voucherId", voucher.Id)
				.SetReadOnly(true)
				.UniqueResultAsync<long>() == 0)
			{
				return false;
			}

			return true;

		}

		public async Task<VoucherVO> GetOpeningBalance(Guid financialYearId, BranchVO branch = null)
		{
			// Clearing the session detaches every entity it holds and drops unflushed changes, so
			// the voucher below is loaded fresh instead of coming from the first-level cache.
			Session.Clear();

			var branchWhere = String.Empty;
			if (branch != null)
			{
				// The fragment uses the branch alias from the outer fetch join below; its
				// parameter is bound only under the same null check.
				branchWhere = "AND ( branch.Id = :branch )";
			}

			// Loads the opening-balance voucher of one financial year, with its items, the items'
			// three teacher links and the voucher's main associations fetched in the same query.
			var query = Session.CreateQuery(
				@"
			FROM VoucherVO as voucher

            LEFT JOIN FETCH voucher.VoucherItems as it
			LEFT JOIN FETCH it.TeacherDebit
			LEFT JOIN FETCH it.TeacherCredit
			LEFT JOIN FETCH it.TeacherDiscount
            LEFT JOIN FETCH voucher.OppositeAccount
            LEFT JOIN FETCH voucher.VoucherProperty
            LEFT JOIN FETCH voucher.Currency
            LEFT JOIN FETCH voucher.UserEdited
            LEFT JOIN FETCH voucher.UserHolding
            LEFT JOIN FETCH voucher.FinancialYear as financialYear
            LEFT OUTER JOIN FETCH voucher.Branch as branch
			WHERE voucher.VoucherKind= :voucherKind
            AND financialYear.Id= :financialYearId
            " + branchWhere +
				@"
			")
				.SetParameter("voucherKind", VoucherKinds.OpeningBalance)
				.SetParameter("financialYearId", financialYearId)
				.SetMaxResults(1);

			if (branch != null)
			{
				query.SetParameter("branch", branch.Id);
			}

			VoucherVO voucher = await query.UniqueResultAsync<VoucherVO>();


			if (voucher != null)
			{
				// Followups are loaded in a separate query and attached only when a voucher was
				// found.
				voucher.VoucherFollowups = await GetVoucherFollowups(voucher);
			}

			return voucher;
		}


		//گزارش ریز سند اجاره

		#region GetLeaseVouvherReportBy

		public async Task<IList> GetLeaseVouvherReportBy(string code, DateTime from
			, DateTime to
			, Guid parentId
			, int fromCode
			, int toCode
			, CostCenterVO costCenter
			, CustomerSupplierVO tenant
			, RentPriceVO.RentalKinds? rentalKind
			, RealEstateUnitVO realEstateUnit
			, LeaseVO.Statuses? status
			, LeaseVO.Kinds? kind
			, LeaseVO.LeaseDateSearch leaseDateSearch
			, Guid unitTypeId
			, List<Guid> realEstateIds)


		{
			// Returns two lists in one multi-query: [0] rows for cash receipt vouchers tied to a
			// lease, [1] rows for cheques on non-cash receipt vouchers tied to a lease. Both are
			// restricted to posted vouchers. A toCode of 0 is widened to int.MaxValue before
			// binding, so only a lower code bound applies. Optional filters are written as (column
			// = :value OR 1 = :allX): binding allX to 1 makes the condition true whatever :value
			// holds. Example: a null costCenter binds AllcostCenter 1, so every cost center
			// passes.
			IMultiQuery mq = Session.CreateMultiQuery();

			//سند
			if (toCode == 0)
				toCode = int.MaxValue;

			// The date range applies to the voucher date by default. leaseDateSearch can switch it
			// to one of the lease's start, end, contract or check-out dates, and the same fragment
			// goes into both queries.
			string whereDate = "AND (vou.VoucherDate BETWEEN :fromDate AND :toDate)";

			if (leaseDateSearch == LeaseVO.LeaseDateSearch.StartDate)
			{
				whereDate = "AND (lease.StartDate BETWEEN :fromDate AND :toDate)";
			}
			else if (leaseDateSearch == LeaseVO.LeaseDateSearch.EndDate)
			{
				whereDate = "AND (lease.EndDate BETWEEN :fromDate AND :toDate)";
			}
			else if (leaseDateSearch == LeaseVO.LeaseDateSearch.ContractDate)
			{
				whereDate = "AND (lease.ContractDate BETWEEN :fromDate AND :toDate)";
			}
			else if (leaseDateSearch == LeaseVO.LeaseDateSearch.CheckOutDate)
			{
				whereDate = "AND (lease.CheckOutDate BETWEEN :fromDate AND :toDate)";
			}



			// Besides the flag filters, the code text is a contains-match against SpecialNumber,
			// Number, BookNumber and Document. A null or empty code becomes "%%", which matches
			// any non-null value. The real-estate filter accepts a unit whose estate, or that
			// estate's parent, is listed; an empty list binds allParents 1 and turns it off.
			NHibernate.IQuery queryVoucher =

				Session.CreateQuery(
				@"
			SELECT vou.Id,vou.Code,vou.LocalTotal,vou.VoucherDate,vou.IsPost ,vou.BookNumber,vou.Note
            ,vou.VoucherKind,vou.VoucherType,cheque.Id,vou.IsDeleted,vou.SpecialNumber
            ,currency.LocalName,currency.EnglishName
            ,oppositeAccount.LocalName,oppositeAccount.EnglishName
            ,userEdited.LocalName,userEdited.EnglishName
            ,lease.Id,lease.Number,lease.Code,lease.RentalValue,lease.RentalKind,lease.Kind,lease.StartDate,lease.EndDate,lease.Status,lease.Insurance,lease.ManagementRevenueValue,lease.OtherFee
            ,lease.Discount,lease.CheckOutDate,lease.CheckOuOtherCharge,lease.InsuranceReturn
            ,tenant.LocalName,tenant.EnglishName
            ,realEstateUnit.LocalName,realEstateUnit.EnglishName
            ,realEstate.LocalName,realEstate.EnglishName
            ,vou.VoucherStatus
            ,tenant.CellPhone

			FROM VoucherVO as vou
			LEFT JOIN  vou.Currency as currency
            LEFT JOIN  vou.OppositeAccount as oppositeAccount
            LEFT JOIN vou.UserEdited as userEdited
			LEFT  JOIN  vou.Cheque as cheque
            LEFT  JOIN  vou.Lease as lease
            LEFT  JOIN  lease.Tenant as tenant
            LEFT  JOIN  lease.RealEstateUnit as realEstateUnit
            LEFT  JOIN  realEstateUnit.RealEstate as realEstate
            LEFT JOIN FETCH lease.RealEstateUnit.UnitType as unitType

			WHERE
            ( lease.RealEstateUnit.RealEstate.Parent.Id IN (:realEstateIds) OR 1=:allParents OR lease.RealEstateUnit.RealEstate.Id IN (:realEstateIds))
            AND vou.Lease IS NOT NULL
            AND vou.VoucherType = :voucherType
            AND vou.VoucherKind <> :voucherKindExlude
			" + whereDate + @"
			AND (vou.Code BETWEEN :fromCode AND :toCode)
			AND ( vou.VoucherKind =: voucherKind)
			AND ( vou.IsPost = :isPosted)
            AND( lease.RealEstateUnit.RealEstate.Id =:parentId OR 1=:allItem)
            AND ( lease.RealEstateUnit.Id =:realEstateUnitId OR 1=:allrealEstateUnit)
            AND (  lease.RealEstateUnit.CostCenter.Id = :costCenter OR 1= :AllcostCenter)
            AND (  lease.RentalKind = :rentalKind OR 1= :AllRentalKind)
            AND (  lease.Status = :status OR 1= :AllStatus)
            AND (  lease.Kind = :kind OR 1= :AllKind)
            AND ( lease.RealEstateUnit.UnitType.Id =:UnitTypeId OR 1=:allUnitType)
            AND
            (
            vou.SpecialNumber Like : code
            OR vou.Number Like : code

			OR vou.BookNumber Like : code
			OR vou.Document Like : code
            )
            ORDER BY vou.Code
			")
				.SetParameter("allParents", realEstateIds.Count == 0 ? 1 : 0)
					.SetParameterList("realEstateIds", realEstateIds == null || realEstateIds.Count == 0 ? new List<Guid>() { Guid.NewGuid() } : realEstateIds)
					.SetParameter("parentId", parentId != Guid.Empty ? parentId : Guid.Empty)
				.SetParameter("allItem", parentId != Guid.Empty ? 0 : 1)
				.SetParameter("realEstateUnitId", realEstateUnit != null ? realEstateUnit.Id : Guid.Empty)
				.SetParameter("allrealEstateUnit", realEstateUnit != null ? 0 : 1)
				.SetParameter("costCenter", costCenter != null ? costCenter.Id : Guid.Empty)
				.SetParameter("AllcostCenter", costCenter != null ? 0 : 1)
				.SetParameter("rentalKind", rentalKind != null ? rentalKind : RentPriceVO.RentalKinds.Daily)
				.SetParameter("AllRentalKind", rentalKind != null ? 0 : 1)
				.SetParameter("status", status != null ? status : LeaseVO.Statuses.Finished)
				.SetParameter("AllStatus", status != null ? 0 : 1)
				.SetParameter("kind", kind != null ? kind : LeaseVO.Kinds.New)
				.SetParameter("AllKind", kind != null ? 0 : 1)
				.SetParameter<Guid>("UnitTypeId", unitTypeId != Guid.Empty ? unitTypeId : Guid.Empty)
				.SetParameter("allUnitType", unitTypeId != Guid.Empty ? 0 : 1)
				.SetParameter("code", "%" + code + "%")
				.SetParameter("voucherKindExlude", VoucherVO.VoucherKinds.InvoiceVoucher)
				.SetParameter("fromDate", from)  //تاریخ شروع
				.SetParameter("toDate", to) //تاریخ پایان
				.SetParameter("fromCode", fromCode) //کد
				.SetParameter("toCode", toCode) //کد
				.SetParameter("voucherKind", VoucherVO.VoucherKinds.Receipt) //نوع
				.SetParameter("isPosted", true) //نوع
				.SetParameter("voucherType", VoucherVO.VoucherTypes.Cash) //نوع
				.SetReadOnly(true);
			mq.Add(queryVoucher);



			// The cheque query keeps the same filters but drops the code text match and selects
			// VoucherType <> Cash, so the two lists do not share vouchers. Its rows end with the
			// voucher date, cheque note and voucher type.
			NHibernate.IQuery querVoucherCheque =


				Session.CreateQuery(
							@"
			SELECT vou.Id,vou.Code,voucherCheque.Id,voucherCheque.ChequeNumber,voucherCheque.ChequeDate,voucherCheque.LocalAmount,voucherCheque.AmountPaid,voucherCheque.AmountLeft
            ,voucherCheque.chequeStatus
            ,bank.LocalName,bank.EnglishName
            ,lease.Id,lease.Number,lease.Code,lease.RentalValue,lease.RentalKind,lease.Kind,lease.StartDate,lease.EndDate,lease.Status,lease.Insurance,lease.ManagementRevenueValue,lease.OtherFee
            ,lease.Discount,lease.CheckOutDate,lease.CheckOuOtherCharge,lease.InsuranceReturn
            ,tenant.LocalName,tenant.EnglishName
            ,realEstateUnit.LocalName,realEstateUnit.EnglishName
            ,realEstate.LocalName,realEstate.EnglishName
            ,vou.VoucherStatus
            ,vou.VoucherDate
            ,tenant.CellPhone
            ,voucherCheque.Note
            ,vou.VoucherType

			FROM VoucherChequeVO as voucherCheque
            LEFT JOIN  voucherCheque.Bank as bank
			LEFT JOIN  voucherCheque.VoucherMain as vou
            LEFT JOIN  vou.OppositeAccount as oppositeAccount
            LEFT JOIN vou.UserEdited as userEdited
			LEFT  JOIN  vou.Cheque as cheque
            LEFT  JOIN  vou.Lease as lease
            LEFT  JOIN  lease.Tenant as tenant
            LEFT  JOIN  lease.RealEstateUnit as realEstateUnit
            LEFT  JOIN  realEstateUnit.RealEstate as realEstate
            LEFT JOIN FETCH lease.RealEstateUnit.UnitType as unitType

			WHERE
            ( lease.RealEstateUnit.RealEstate.Parent.Id IN (:realEstateIds) OR 1=:allParents OR lease.RealEstateUnit.RealEstate.Id IN (:realEstateIds))
            AND vou.Lease IS NOT NULL
            AND vou.VoucherType <> :voucherType
            AND vou.VoucherKind <> :voucherKindExlude
			" + whereDate + @"
			AND (vou.Code BETWEEN :fromCode AND :toCode)
			AND ( vou.VoucherKind =: voucherKind)
			AND ( vou.IsPost = :isPosted)
            AND( lease.RealEstateUnit.RealEstate.Id =:parentId OR 1=:allItem)
            AND ( lease.RealEstateUnit.Id =:realEstateUnitId OR 1=:allrealEstateUnit)
            AND (  lease.RealEstateUnit.CostCenter.Id = :costCenter OR 1= :AllcostCenter)
            AND (  lease.RentalKind = :rentalKind OR 1= :AllRentalKind)
            AND (  lease.Status = :status OR 1= :AllStatus)
            AND (  lease.Kind = :kind OR 1= :AllKind)
            AND ( lease.RealEstateUnit.UnitType.Id =:UnitTypeId OR 1=:allUnitType)

            ORDER BY vou.Code
			")
				.SetParameter("allParents", realEstateIds.Count == 0 ? 1 : 0)
				.SetParameterList("realEstateIds", realEstateIds == null || realEstateIds.Count == 0 ? new List<Guid>() { Guid.NewGuid() } : realEstateIds)
				.SetParameter("parentId", parentId != Guid.Empty ? parentId : Guid.Empty)
				.SetParameter("allItem", parentId != Guid.Empty ? 0 : 1)
				.SetParameter("realEstateUnitId", realEstateUnit != null ? realEstateUnit.Id : Guid.Empty)
				.SetParameter("allrealEstateUnit", realEstateUnit != null ? 0 : 1)
				.SetParameter("costCenter", costCenter != null ? costCenter.Id : Guid.Empty)
				.SetParameter("AllcostCenter", costCenter != null ? 0 : 1)
				.SetParameter("rentalKind", rentalKind != null ? rentalKind : RentPriceVO.RentalKinds.Daily)
				.SetParameter("AllRentalKind", rentalKind != null ? 0 : 1)
				.SetParameter("status", status != null ? status : LeaseVO.Statuses.Finished)
				.SetParameter("AllStatus", status != null ? 0 : 1)
				.SetParameter("kind", kind != null ? kind : LeaseVO.Kinds.New)
				.SetParameter("AllKind", kind != null ? 0 : 1)
				.SetParameter<Guid>("UnitTypeId", unitTypeId != Guid.Empty ? unitTypeId : Guid.Empty)
				.SetParameter("allUnitType", unitTypeId != Guid.Empty ? 0 : 1)
				.SetParameter("voucherKindExlude", VoucherVO.VoucherKinds.InvoiceVoucher)
				.SetParameter("fromDate", from)  //تاریخ شروع
				.SetParameter("toDate", to) //تاریخ پایان
				.SetParameter("fromCode", fromCode) //کد
				.SetParameter("toCode", toCode) //کد
				.SetParameter("voucherKind", VoucherVO.VoucherKinds.Receipt) //نوع
				.SetParameter("voucherType", VoucherVO.VoucherTypes.Cash)
				.SetParameter("isPosted", true) //نوع
				.SetReadOnly(true);

			mq.Add(querVoucherCheque);

			// The result list holds the voucher rows at index 0 and the cheque rows at index 1.
			return await mq.ListAsync();


		}

		#endregion




		/// <summary>
		/// Lists a cashier's posted vouchers for a cash-up, ordered by Number. Both flags true
		/// allow receipts and payments. Only showPaymentVouchers true binds Payment to both kind
		/// parameters, so only payments match; only showReceiptVouchers true likewise limits the
		/// list to receipts.
		/// </summary>
		public async Task<IList<VoucherVO>> GetVouchersByCashier(UserVO cashier, bool isCashedUp, bool showPaymentVouchers, bool showReceiptVouchers, bool isCashUpToDateTime, DateTime cashUpToDateTime, BranchVO branch ,RepresentativeVO representative)
		{
			if (!isCashUpToDateTime)
			{
				// Without a cut-off the given time is pushed five years later, so the CreatedDate
				// condition covers every voucher created up to that point.
				cashUpToDateTime = cashUpToDateTime.AddYears(5);
			}
			VoucherKinds paymentKind = VoucherKinds.Payment;
			if (!showPaymentVouchers)
			{
				paymentKind = VoucherKinds.Receipt;
			}


			VoucherKinds receiptKind = VoucherKinds.Receipt;
			if (!showReceiptVouchers)
			{
				receiptKind = VoucherKinds.Payment;
			}
			var whereRepresentative = string.Empty;
			// The representative condition and its parameter are added under the same null check;
			// a null representative leaves the list unrestricted by representative.
			if(representative != null)
			{
				whereRepresentative = "AND voucher.Representative.Id = :representativeId";
			}

			var query = Session.CreateQuery(
				@"
            SELECT voucher.Id ,voucher.Code ,voucher.LocalTotal,voucher.VoucherKind,voucher.VoucherDate,voucher.Note,voucher.VoucherType

			FROM VoucherVO as voucher
			WHERE
            voucher.IsCashedUp =: isCashedUp
            AND voucher.UserEdited.Id =: cashierId
            AND voucher.IsPost =: isPost
            AND ( voucher.VoucherKind= :voucherKind OR voucher.VoucherKind= :voucherKind2)
            AND (voucher.CreatedDate <= :cashUpToDateTime)
            AND (voucher.Branch.Id = :branch OR 1= :AllBranch)
            "+ whereRepresentative +@"
			ORDER BY voucher.Number ASC
			")
			.SetParameter("isCashedUp", isCashedUp)
			.SetParameter("cashierId", cashier.Id)
			.SetParameter("voucherKind", receiptKind)
			.SetParameter("voucherKind2", paymentKind)
			.SetParameter("cashUpToDateTime", cashUpToDateTime)
			.SetParameter("branch", branch !=null ? branch.Id : Guid.Empty)
			.SetParameter("AllBranch", branch == null ? 1 : 0)
			.SetParameter("isPost", true);

			if (representative != null)
			{
				query.SetParameter("representativeId", representative.Id);
			}

			// Rows come back as object[] in SELECT order and are copied into lightweight VoucherVO
			// instances. Only these seven fields are set; everything else keeps its default value.
			IList result = await query.ListAsync();

			VoucherVO voucher = new VoucherVO();
			IList<VoucherVO> vouchers = new List<VoucherVO>();
			foreach (object[] obj in result)
			{
				voucher = new VoucherVO();
				voucher.Id = (Guid)obj[0];
				voucher.Code = Convert.ToInt32(obj[1]);
				voucher.LocalTotal = Convert.ToDecimal(obj[2]);
				voucher.VoucherKind = (VoucherVO.VoucherKinds)obj[3];
				voucher.VoucherDate = Convert.ToDateTime(obj[4]);
				voucher.Note = Convert.ToString(obj[5]);
				voucher.VoucherType = (VoucherVO.VoucherTypes)obj[6];
				vouchers.Add(voucher);
			}

			return vouchers;
		}

		/// <summary>The vouchers a cash-up took in.</summary>
		public async Task<IList<VoucherVO>> GetVouchersBy(Data.VO.Accounts.Cashup.CashUpVO cashUp) =>
			await Session.CreateQuery("FROM VoucherVO as voucher WHERE voucher.VoucherCashUp.Id = :cashUp ORDER BY voucher.Number")
				.SetParameter("cashUp", cashUp.Id)
				.ListAsync<VoucherVO>();




		public async Task<IList> GetVoucher_For_InvoiceBy(System.Guid voucherId)
		{
			// Returns one row per TeacherVO linked to the voucher: [CreatedDate, IsPost,
			// IsDeleted, MovementNumber].
			var result = await ExecuteWithSessionAsync(async (currentSession) =>
			{
				return await Session.CreateQuery(
				@"
                SELECT
                voucher.CreatedDate ,voucher.IsPost,voucher.IsDeleted
                ,t.MovementNumber

			    FROM TeacherVO as t
                left  join  t.Voucher voucher
			    WHERE
                voucher.Id =: voucherId
			    "

			   )
			   .SetParameter("voucherId", voucherId)
			   .ListAsync();

			});

			return result;
		}
		//--------------------------------------
		public async Task<VoucherVO> getVoucherByInvoiceId(Guid invoiceId)
		{
			// Returns the voucher attached to the invoice, or null when the invoice has none or
			// does not exist.
			return await Session.CreateQuery(
				@"
            SELECT invoice.Voucher
            FROM InvoiceVO as invoice
            left join invoice.Voucher voucher
            WHERE
            invoice.id = :invoiceId
            ")
				.SetParameter("invoiceId", invoiceId)
				.UniqueResultAsync<VoucherVO>();
		}

        /// <summary>
        /// Builds a stub voucher from at most one row: Id, Code, Number, kind and a property
        /// carrying only its Id. When nothing matches, a new empty VoucherVO is returned instead of
        /// null, so a null check cannot detect a miss.
        /// </summary>
        public async Task<VoucherVO> GetVoucherMiniBy(int code, Guid propertyId)
		{
			IList result = await Session.CreateQuery(
				@"
            SELECT voucher.Id ,voucher.Code ,voucher.Number,voucher.VoucherKind
            ,vp.Id
			FROM VoucherVO as voucher
            INNER JOIN voucher.VoucherProperty vp
			WHERE
            voucher.Code =: code
            AND vp.Id =: propertyId

			ORDER BY voucher.Number ASC
			")
			.SetParameter("code", code)
			.SetParameter("propertyId", propertyId)
			.SetMaxResults(1)
			.ListAsync();

			VoucherVO voucher = new VoucherVO();
			foreach (object[] obj in result)
			{
				voucher = new VoucherVO();
				voucher.Id = (Guid)obj[0];
				voucher.Code = Convert.ToInt32(obj[1]);
				voucher.Number = Convert.ToInt32(obj[2]);
				voucher.VoucherKind = (VoucherVO.VoucherKinds)obj[3];
				// A fresh property object holding only the Id is created, and no query is made for
				// the property.
				voucher.VoucherProperty = new VoucherPropertiesVO();
				voucher.VoucherProperty.Id = (Guid)obj[4];
			}


			return voucher;
		}


		//داشبورد	- بنر های داشبرد
		public async Task<IList> GetVouchersDashboardDataBy(DateTime fromDate, DateTime toDate)
		{
			// A multi-query with a single query, so the result's element 0 is the list of
			// [VoucherKind, sum of LocalTotal, count] rows. There is one row for each kind dated
			// in the range, ordered by kind; kinds with no vouchers in the range yield no row.
			ISession session = Session;
			IMultiQuery mq = session.CreateMultiQuery();

			NHibernate.IQuery q = Session.CreateQuery(
				@"
            SELECT voucher.VoucherKind, Sum(voucher.LocalTotal), COUNT(*)
			FROM VoucherVO as voucher
            WHERE
			(voucher.VoucherDate BETWEEN :fromDate AND :toDate)

            Group BY  voucher.VoucherKind
            ORDER BY voucher.VoucherKind
			")
			.SetParameter("fromDate", fromDate)
			.SetParameter("toDate", toDate)
			.SetReadOnly(true);

			mq.Add(q);

			return await mq.ListAsync();

		}


    }
}
