/*
 * Reads voucher property settings (VoucherPropertiesVO) and their types through the shared
 * NHibernate Session. It supports searches, per-user menus, next-number generation, duplicate
 * checks and default lookups by voucher kind and branch. The search paths leave out settings of
 * kind InvoiceVoucher. The branch-aware lookup falls back to the default setting for the kind when
 * the branch has no match. Optional WHERE fragments are appended only with their parameters, so
 * each bound name appears in the query text.
 */
using Data.VO.Accounts;
using NHibernate;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Accounts
{
    public class VoucherPropertiesDAO : RepositoryBase
    {
        /// <summary>
        /// Searches non-invoice settings by Code, Number, LocalName or EnglishName containing the
        /// text. The linked accounts, cost center and currency are fetched in the same query.
        /// </summary>
        public async Task<IList<VoucherPropertiesVO>> GetBy(string code)
        {
            return await Session.CreateQuery(@"
			FROM VoucherPropertiesVO as vou
            LEFT JOIN FETCh vou.AccountOpposite
            LEFT JOIN FETCh vou.AccountDiscount
            LEFT JOIN FETCh vou.AccountBank
            LEFT JOIN FETCh vou.AccountPDC
            LEFT JOIN FETCh vou.CostCenter
            LEFT JOIN FETCh vou.Currency

			WHERE
			vou.VoucherKind <> :invoiceVoucher
			AND
(
			vou.Code Like : code
			OR vou.Number Like : code
			OR vou.LocalName Like : code
            OR vou.EnglishName Like : code
)
			")
    .SetParameter("code", "%" + code + "%")
    .SetParameter("invoiceVoucher", VoucherVO.VoucherKinds.InvoiceVoucher)
    .SetCacheable(true)
    .ListAsync<VoucherPropertiesVO>();
        }

        /// <summary>
        /// Returns projected rows in the order Id, Code, LocalName, EnglishName, VoucherKind. A
        /// null or empty code lists every setting, including invoice ones.
        /// </summary>
        public async Task<IList> GetVoucherPropertiesBy(string code)
        {
            string condition = "";
            if (!string.IsNullOrEmpty(code))
            {
                // This fragment is the only place the :code parameter appears, which is why the
                // parameter is bound under the same test below.
                condition=@"WHERE
			       voucherProperties.Code Like : code
			    OR voucherProperties.Number Like : code
			    OR voucherProperties.LocalName Like : code
                OR voucherProperties.EnglishName Like : code";
            }

          var query=  Session.CreateQuery(@"
            SELECT 
                 voucherProperties.Id
                ,voucherProperties.Code
                ,voucherProperties.LocalName
                ,voucherProperties.EnglishName
                ,voucherProperties.VoucherKind
			FROM VoucherPropertiesVO as voucherProperties
            " + condition + @"
			
			").SetCacheable(true);

            if(!string.IsNullOrEmpty(code))
            {
                query.SetParameter("code", "%" + code + "%");
            }

            var result = await query.ListAsync();
            return result;
        }

        /// <summary>
        /// Next free Number across all settings. The highest-numbered setting is read and one is
        /// added, so Number 9 gives 10. An empty table gives 1.
        /// </summary>
        public async Task<int> getLastNumber()
        {
            VoucherPropertiesVO voucher = await Session.CreateQuery(@"
			FROM VoucherPropertiesVO as voucher
			Order BY voucher.Number DESC
			").SetMaxResults(1).UniqueResultAsync<VoucherPropertiesVO>();

            if (voucher == null)
                return 1;
            return voucher.Number + 1;
        }

        /// <summary>
        /// Same rule as getLastNumber but over IdNumber.
        /// </summary>
        public async Task<int> getLastIdNumber()
        {
            VoucherPropertiesVO voucher = await Session.CreateQuery(@"
			FROM VoucherPropertiesVO as voucher
			Order BY voucher.IdNumber DESC
			").SetMaxResults(1).UniqueResultAsync<VoucherPropertiesVO>();

            if (voucher == null)
                return 1;
            return voucher.IdNumber + 1;
        }

        /// <summary>
        /// True when another setting of the same VoucherKind already uses this Code. The setting's
        /// own Id is excluded, so editing it does not clash with itself.
        /// </summary>
        public async Task<bool> CheckCode(VoucherPropertiesVO prop)
        {
            int count = (await Session.CreateQuery(@"
			FROM VoucherPropertiesVO as vou
			WHERE
			vou.Code = : code
            AND vou.Id <> :id
            AND vou.VoucherKind = :kind
			")
    .SetParameter("code", prop.Code)
    .SetParameter("id", prop.Id)
    .SetParameter("kind", prop.VoucherKind)
    .ListAsync<VoucherPropertiesVO>()).Count;
            if (count == 0)
                return false;
            return true;
        }

        /// <summary>Whether another setting (of another Id) already has this local or English name.</summary>
        public async Task<bool> IsNameExist(VoucherPropertiesVO prop) =>
            await Session.CreateQuery(@"SELECT COUNT(vou.Id) FROM VoucherPropertiesVO as vou
            WHERE (vou.LocalName = :localName OR vou.EnglishName = :englishName) AND vou.Id <> :id")
                .SetParameter("localName", prop.LocalName).SetParameter("englishName", prop.EnglishName).SetParameter("id", prop.Id)
                .UniqueResultAsync<long>() > 0;

        /// <summary>
        /// برگه های مخصوص کاربر و برگه های عمومی را برمیگرداند
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static async Task<IList<VoucherPropertiesVO>> GetBy(string code, UserVO user)
        {

            string conditionBranch = string.Empty;
            // An administrator is treated like having no user. That sets AllUsers to 1 below and
            // skips the branch filter, so every non-invoice setting is returned.
            if (user.UserType == UserVO.UserTypes.Admin)
                user = null;

            // For a user with a branch, settings of that branch and settings with no branch are
            // kept.
            if (user != null && user.Branch != null)
            {
                conditionBranch = $@"AND (branch IS NULL OR branch.Id= :branchId)";
            }

            // A setting is visible to a user in two cases. It is either assigned to that user
            // through PropertyUserVO, or it has no user assignment at all. For a null user,
            // Guid.Empty is bound, which matches no assignment, and the AllUsers flag opens every
            // setting.
            var query= Session.CreateQuery(@"
            SELECT vou.Id,vou.LocalName,vou.EnglishName,vou.ImageIco,vou.VoucherKind
			FROM VoucherPropertiesVO as vou

            LEFT JOIN vou.Branch as branch

			WHERE
            vou.VoucherKind <> :voucherKind
            " + conditionBranch + @"
            AND
            (
                vou.Id IN (SELECT propertyUser.VoucherProperty.Id from PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user)
                OR 1 =:AllUsers
                OR
                (
                    (SELECT COUNT(*) from PropertyUserVO as propertyUser WHERE propertyUser.VoucherProperty.Id = vou.Id) = 0
                )
            )
			").SetParameter("user", user != null ? user.Id : System.Guid.Empty)
                    .SetParameter("AllUsers", user == null ? 1 : 0)
                    .SetParameter("voucherKind", VoucherVO.VoucherKinds.InvoiceVoucher)
                    .SetReadOnly(true);

            if (user != null && user.Branch != null)
            {
                query.SetParameter("branchId", user.Branch.Id);
            }
            
            var props = await query.ListAsync();

            IList<VoucherPropertiesVO> result = new List<VoucherPropertiesVO>();

            // Each projected row is turned into a partial VoucherPropertiesVO. Only Id, names,
            // icon and kind are set, and all other members keep their defaults.
            foreach (IList item in props)
            {
                VoucherPropertiesVO v = new VoucherPropertiesVO();
                v.Id = (System.Guid)item[0];
                v.LocalName = System.Convert.ToString(item[1]);
                v.EnglishName = System.Convert.ToString(item[2]);
                v.ImageIco = (byte[])item[3];
                v.VoucherKind = (VoucherVO.VoucherKinds)item[4];

                result.Add(v);
            }
            return result;
        }

        /// <summary>
        /// Finds the setting attached to a voucher. It returns null when no voucher has this id.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetVoucherPropertyBy(System.Guid voucherId)
        {
            return await Session.CreateQuery(@"
            SELECT vou.VoucherProperty
			FROM VoucherVO as vou
            LEFT  JOIN  vou.VoucherProperty voucherProperty

			WHERE

            vou.id = :voucherId
			")
    .SetParameter("voucherId", voucherId)
    .UniqueResultAsync<VoucherPropertiesVO>();
        }

        /// <summary>
        /// Lookup by IdNumber. UniqueResultAsync expects at most one match and throws if several
        /// settings share an IdNumber.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetByIdNumber(int IdNumber)
        {
            return await Session.CreateQuery(@"
			FROM VoucherPropertiesVO as vou
			WHERE
            vou.IdNumber = :IdNumber
			")
    .SetParameter("IdNumber", IdNumber)
    .UniqueResultAsync<VoucherPropertiesVO>();
        }

        /// <summary>
        /// Returns the setting flagged IsDefault for the kind. Without a branch, defaults of every
        /// branch match, so more than one default makes UniqueResultAsync throw.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetVoucherPropertyDefault(VoucherVO.VoucherKinds voucherKind, Data.VO.Commons.BranchVO branch = null)
        {
            string conditionBranch = null;

            if (branch != null)
            {
                conditionBranch = "AND vou.Branch.Id = :branchId";
            }

            var query = Session.CreateQuery(@"
			FROM VoucherPropertiesVO as vou
            LEFT JOIN FETCh vou.AccountOpposite
            LEFT JOIN FETCh vou.AccountDiscount
            LEFT JOIN FETCh vou.AccountBank
            LEFT JOIN FETCh vou.AccountPDC
            LEFT JOIN FETCh vou.CostCenter
            LEFT JOIN FETCh vou.Currency
            LEFT JOIN FETCh vou.Branch
            LEFT JOIN FETCh vou.VoucherPropertyGrid

			WHERE
            vou.VoucherKind= :voucherKind
            AND vou.IsDefault =1
            " + conditionBranch + @"
			")
    .SetParameter("voucherKind", voucherKind);

            if (branch != null)
            {
                query.SetParameter("branchId", branch.Id);
            }

            return await query.UniqueResultAsync<VoucherPropertiesVO>();
        }

  

        /// <summary>
        /// Same filter as GetVoucherPropertyDefault, but only the Id is selected, so no related
        /// entities are loaded.
        /// </summary>
        public async Task<System.Guid> GetVoucherPropertyDefaultId(VoucherVO.VoucherKinds voucherKind, Data.VO.Commons.BranchVO branch = null)
        {
            string conditionBranch = null;

            if (branch != null)
            {
                conditionBranch = "AND property.Branch.Id = :branchId";
            }

            var query = Session.CreateQuery(@"
                SELECT property.Id
			    FROM VoucherPropertiesVO as property

			    WHERE
                    property.VoucherKind= :voucherKind
                    AND property.IsDefault = 1
                    " + conditionBranch + @"
			    ")
    .SetParameter("voucherKind", voucherKind);

            if (branch != null)
            {
                query.SetParameter("branchId", branch.Id);
            }

            return await query.UniqueResultAsync<System.Guid>();
        }

        

        /// <summary>
        /// Loads one setting by id with its grid, accounts, cost center and currency fetched.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetBy(System.Guid id)
        {
            return await Session.CreateQuery(@"
			FROM VoucherPropertiesVO as vou

            LEFT JOIN FETCh vou.VoucherPropertyGrid as vpg
            LEFT JOIN FETCh vou.AccountOpposite
            LEFT JOIN FETCh vou.AccountDiscount
            LEFT JOIN FETCh vou.AccountBank
            LEFT JOIN FETCh vou.AccountPDC
            LEFT JOIN FETCh vou.CostCenter
            LEFT JOIN FETCh vou.Currency

			WHERE
            vou.Id = : id

			")
    .SetParameter("id", id)
    .UniqueResultAsync<VoucherPropertiesVO>();
        }

        /// <summary>
        /// Returns the first setting of the kind in whatever order the database yields. It is
        /// read-only, so changes made to it are not written back by the session.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetVoucherPropertyBy(VoucherVO.VoucherKinds voucherKind)
        {
            return await Session.CreateQuery(@"
			FROM VoucherPropertiesVO as vou
            LEFT JOIN FETCh vou.AccountOpposite
            LEFT JOIN FETCh vou.AccountDiscount
            LEFT JOIN FETCh vou.AccountBank
            LEFT JOIN FETCh vou.AccountPDC
            LEFT JOIN FETCh vou.CostCenter
            LEFT JOIN FETCh vou.Currency
            LEFT JOIN FETCh vou.Branch
            LEFT JOIN FETCh vou.VoucherPropertyGrid

			WHERE
            vou.VoucherKind= :voucherKind
			")
    .SetParameter("voucherKind", voucherKind)
    .SetReadOnly(true)
    .SetMaxResults(1)
    .UniqueResultAsync<VoucherPropertiesVO>();
        }

        /// <summary>
        /// Lists the type rows of one setting as read-only, cacheable entities.
        /// </summary>
        public async Task<IList<VoucherPropertyTypeVO>> getVoucherPropertyType(System.Guid voucherPropertyId)
        {
            return await Session.CreateQuery(@"
			FROM VoucherPropertyTypeVO as propertyType
			WHERE
			propertyType.VoucherProperty.Id = :voucherPropertyId
			")
    .SetParameter("voucherPropertyId", voucherPropertyId)
    .SetReadOnly(true)
    .SetCacheable(true)
    .ListAsync<VoucherPropertyTypeVO>();
        }

        /// <summary>
        /// Same filter as getVoucherPropertyType, but only the VoucherType values are returned.
        /// </summary>
        public async Task<IList<VoucherVO.VoucherTypes>> getVoucherTypes(System.Guid voucherPropertyId)
        {
            return await Session.CreateQuery(@"
            SELECT propertyType.VoucherType
			FROM VoucherPropertyTypeVO as propertyType
			WHERE
			propertyType.VoucherProperty.Id = :voucherPropertyId
			")
    .SetParameter("voucherPropertyId", voucherPropertyId)
    .SetCacheable(true)
    .ListAsync<VoucherVO.VoucherTypes>();
        }

        /// <summary>
        /// Takes the first setting of the kind within the branch, or of any branch when branch is
        /// null.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetVoucherPropertyBy(VoucherVO.VoucherKinds voucherKind, Data.VO.Commons.BranchVO branch)
        {
            string conditionBranch = string.Empty;
            if (branch != null)
            {
                conditionBranch = "AND vou.Branch.Id = :branchId";
            }

            var query = Session.CreateQuery(@"
                FROM VoucherPropertiesVO vou
                WHERE vou.VoucherKind = :voucherKind
                " + conditionBranch + @"
            ")
                .SetParameter("voucherKind", voucherKind)
                .SetMaxResults(1);

            if (branch != null)
            {
                query.SetParameter("branchId", branch.Id);
            }

            VoucherPropertiesVO voucherProperty = await query.UniqueResultAsync<VoucherPropertiesVO>();
            if(voucherProperty == null)
            {
                // When nothing matches, the kind's default is looked up without a branch. A branch
                // with no setting of its own therefore receives a default from any branch.
                voucherProperty = await GetVoucherPropertyDefault(voucherKind);
            }
            return voucherProperty;
        }

    }
}
