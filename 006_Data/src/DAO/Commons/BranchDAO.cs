/*
 * Reads BranchVO records through NHibernate HQL on the Session inherited from RepositoryBase. Most
 * methods select scalar columns and copy each object[] row into a new BranchVO by position, so the
 * SELECT column order and the index order in the mapping code must stay in step. The branch whose
 * Type is Company serves as the company-level record: its name, image, contact, pharmacy and
 * e-invoicing settings are read from it. Pharmacy settings are looked up on the current user's
 * branch first and fall back to the Company branch. New branch numbers come from the current
 * maximum plus one.
 */
using System;
using System.Linq;
using Data.VO.Commons;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using NHibernate.Linq;
using System.Linq.Expressions;

namespace Data.DAO.Commons
{
	public class BranchDAO : RepositoryBase
	{
		/// <summary>
		/// Finds branches of one Type whose Code, LocalName, EnglishName or Number contains the
		/// text; code "12" becomes the pattern "%12%", and an empty code gives "%%", which matches
		/// every branch of that Type.
		/// </summary>
		public virtual async Task<IList<BranchVO>> GetBy(string code, BranchVO.Types type)
		{

			var query = $@"
	        SELECT a.Id,a.Code,a.Number,a.LocalName,a.EnglishName,a.Type
	        FROM BranchVO AS a
	        WHERE
			a.Type =: type
			AND
			(
			a.Code LIKE :code
		    OR a.LocalName LIKE :code
		    OR a.EnglishName LIKE :code
		    OR a.Number LIKE :code
			)
			";

			var list = await Session.CreateQuery(query)
									  .SetParameter("code", "%" + code + "%")
									  .SetParameter("type", type)
									  .SetCacheable(true)
									  .ListAsync();
			IList<BranchVO> branchs = new List<BranchVO> { };
			foreach (object[] row in list)
			{
				// j walks the row in SELECT order (Id, Code, Number, LocalName, EnglishName,
				// Type); Id, Number and Type are unboxed, so a null in those columns would throw.
				byte j = 0;
				branchs.Add(new BranchVO()
				{
					Id = (Guid)row[j++],
					Code = (string)row[j++],
					Number = (int)row[j++],
					LocalName = (string)row[j++],
					EnglishName = (string)row[j++],
					Type = (BranchVO.Types)row[j++]
				});
			}
			return branchs;
		}

        /// <summary>
        /// Returns raw object[] rows of Id, Code, LocalName and EnglishName rather than BranchVO; a
        /// null or empty str leaves out the WHERE clause and lists every branch.
        /// </summary>
        public async Task<IList> GetByAll(string str)
        {
            string queryCondition = String.Empty;
            if (!string.IsNullOrEmpty(str))
            {
                queryCondition = @"WHERE
			                           a.Code LIKE :code
		                            OR a.LocalName LIKE :code
		                            OR a.EnglishName LIKE :code
		                            OR a.Number LIKE :code";
            }

			var query = $@"
            SELECT 
                 a.Id
                ,a.Code
                ,a.LocalName
                ,a.EnglishName
	        FROM BranchVO AS a
	        {queryCondition}
			";

			var result = Session.CreateQuery(query);
			// The :code parameter appears in the query only when str is non-empty, so binding
			// follows the same test as the condition text above.
			if (!string.IsNullOrEmpty(str))
			{
				result.SetParameter("code", "%" + str + "%");
			}
			return await result.ListAsync();

		}

        /// <summary>
        /// Returns null when neither the user's branch nor the Company branch yields a row.
        /// </summary>
        public async Task<BranchVO> GetPharmacySetting()
        {
            var query = $@"
			SELECT branch.PharamcyUserName,branch.PharamcyPassword,branch.PharamcyGLN
            ,branch.PharamcyAutoPost,branch.PharmacyIntegrationEnable
            ,branch.PharamcyCodeReadFrom

			FROM UserVO as user
            LEFT JOIN  user.Branch as branch
			WHERE user.Id =:userId
			";

            var list = await Session.CreateQuery(query)
                                      .SetCacheable(true)
                                      .SetParameter("userId", AppBaseEntity.Instance.UserCurrentStatic.Id)
                                      .ListAsync();

            BranchVO branch = null;

            branch = await populatePharmacySetting(list);

            // A user with no branch still yields one row of nulls through the LEFT JOIN;
            // Convert.ToString turns that null into an empty string, so this test also sends that
            // case to the Company fallback.
            if (branch==null || string.IsNullOrEmpty(branch.PharamcyUserName))
            {
                var companyQuery = $@"
			SELECT branch.PharamcyUserName,branch.PharamcyPassword,branch.PharamcyGLN
            ,branch.PharamcyAutoPost,branch.PharmacyIntegrationEnable
            ,branch.PharamcyCodeReadFrom

			FROM BranchVO as branch
			WHERE branch.Type =:type
			";

                list = await Session.CreateQuery(companyQuery)
                                     .SetCacheable(true)
                                     .SetParameter("type", BranchVO.Types.Company)
                                     .ListAsync();

                branch = await populatePharmacySetting(list);
            }

            return branch;
        }

        /// <summary>
        /// Convert maps null columns to "", false and 0; with several rows the last one wins, and
        /// an empty list gives null.
        /// </summary>
        private async Task<BranchVO> populatePharmacySetting(IList list)
        {
            BranchVO branch = null;

            foreach (object[] row in list)
            {
                branch = new BranchVO();
                branch.PharamcyUserName = Convert.ToString(row[0]);
                branch.PharamcyPassword = Convert.ToString(row[1]);
                branch.PharamcyGLN = Convert.ToString(row[2]);
                branch.PharamcyAutoPost = Convert.ToBoolean(row[3]);
                branch.PharmacyIntegrationEnable = Convert.ToBoolean(row[4]);
                branch.PharamcyCodeReadFrom = Convert.ToInt32(row[5]);
            }

            return branch;
        }

        /// <summary>
        /// Reads e-invoicing settings plus the names, address and VAT number from the Company
        /// branch with ZatcaEnable true; returns null when none matches and the last row when
        /// several do.
        /// </summary>
        public async Task<BranchVO> GetZATCASetting()
        {
            var query = $@"
            SELECT branch.ZatcaEnable,branch.CertificateContent,branch.PrivateKey,branch.ZatcaLink
            ,branch.BinarySecurityToken,branch.Secret,branch.EInvoicePath
            ,branch.LocalName,branch.EnglishName,branch.Address,branch.VatRegNo,branch.UnitNameEnglish

            FROM BranchVO as branch

            WHERE branch.Type =:type
            AND branch.ZatcaEnable = :zatcaEnable
            ";

            var list = await Session.CreateQuery(query)
                                      .SetCacheable(true)
                .SetParameter("type", BranchVO.Types.Company)
                .SetParameter("zatcaEnable", true)
                .ListAsync();
           

            BranchVO branch = null;

            int i = 0;
            foreach (object[] row in list)
            {
                // i is reset for each row so every row is read from column 0.
                i = 0;
                branch = new BranchVO();
                branch.ZatcaEnable = Convert.ToBoolean(row[i++]);
                branch.CertificateContent = Convert.ToString(row[i++]);
                branch.PrivateKey = Convert.ToString(row[i++]);
                branch.ZatcaLink = Convert.ToString(row[i++]);
                branch.BinarySecurityToken = Convert.ToString(row[i++]);
                branch.Secret = Convert.ToString(row[i++]);
                branch.EInvoicePath = Convert.ToString(row[i++]);
                branch.LocalName = Convert.ToString(row[i++]);
                branch.EnglishName = Convert.ToString(row[i++]);
                branch.Address = Convert.ToString(row[i++]);
                branch.VatRegNo = Convert.ToString(row[i++]);
                branch.UnitNameEnglish = Convert.ToString(row[i++]);
                
            }

            return branch;
        }

		/// <summary>
		/// Expects at most one Company row, since SingleOrDefault fails when more than one matches;
		/// returns null when there is none.
		/// </summary>
		public async Task<byte[]> GetCompanyImageIco()
		{
			return await Session.QueryOver<BranchVO>().Where(o => o.Type == BranchVO.Types.Company).Select(o => o.ImageIco).SingleOrDefaultAsync<byte[]>();
		}
		/// <summary>
		/// Always returns a BranchVO: with no Company row its names and ImageIco stay at their
		/// defaults. SetMaxResults(1) keeps only the first row.
		/// </summary>
		public async Task<BranchVO> GetCompanyNameImageIco()
		{
			var query = $@"
			SELECT branch.LocalName,branch.EnglishName,branch.ImageIco
			FROM BranchVO as branch
			WHERE branch.Type =:type
			";
			var  list = await Session.CreateQuery(query).SetMaxResults(1).SetParameter("type", BranchVO.Types.Company).SetReadOnly(true).ListAsync();

			BranchVO branch = new BranchVO();
		   
			foreach (object[] row in list)
			{
				branch.LocalName = (string)row[0];
				branch.EnglishName = (string)row[1];
				if(row[2] != null)
				{
					branch.ImageIco = (byte[])row[2];
				}
				
				
			}
			return branch;
		}
		 
		
		/// <summary>
		/// Same lookup as GetCompanyNameImageIco without the image column.
		/// </summary>
		public async Task<BranchVO> GetCompanyName()
		{
			var query = $@"
			SELECT branch.LocalName,branch.EnglishName
			FROM BranchVO as branch
			WHERE branch.Type =:type
			";
			var  list = await Session.CreateQuery(query).SetMaxResults(1).SetParameter("type", BranchVO.Types.Company).SetReadOnly(true).ListAsync();

			BranchVO branch = new BranchVO();
		   
			foreach (object[] row in list)
			{
				branch.LocalName = (string)row[0];
				branch.EnglishName = (string)row[1];
				
				
				
			}
			return branch;
		}

		/// <summary>
		/// Loads the full entity by Id; returns null when no branch matches.
		/// </summary>
		public virtual async Task<BranchVO> GetBy(Guid id)
		{

			var query = $@"
	        FROM BranchVO AS a
	        WHERE a.Id =:id";

			return await Session.CreateQuery(query).SetParameter("id", id).SetCacheable(true).UniqueResultAsync<BranchVO>();
		}

		/// <summary>
		/// Next branch number is the highest Number plus one, for example highest 7 gives 8; a
		/// result of 0 gives 1.
		/// </summary>
		public async Task<int> getLastNumber()
		{
			var query = $@"
			SELECT MAX(bra.Number) FROM BranchVO as bra
			";
			int result =  await Session.CreateQuery(query).SetMaxResults(1).UniqueResultAsync<int>();
			if (result == 0)
			{
				return 1;
			}
			else
			{
				return result = result + 1;
			}
		}

		/// <summary>
		/// Matches Code exactly, with no wildcards; returns null when no branch has that code.
		/// </summary>
		public async Task<BranchVO> GetBranchByCode(string code)
		{
			var query = $@"
			FROM BranchVO as branch
			WHERE branch.Code =:code
			";

			return await Session.CreateQuery(query)
								 .SetParameter("code", code)
								 .SetCacheable(true)
								 .UniqueResultAsync<BranchVO>();
		}

		/// <summary>
		/// Counts branches of the same Type other than the given one, so a branch being saved is
		/// not counted against itself; true means at least one other branch of that Type exists,
		/// such as a second Company.
		/// </summary>
		public async Task<bool> checkCompanyNumbers(BranchVO branch)
		{

			var query = $@"
	        SELECT COUNT(bra.Id)
	        FROM BranchVO AS bra
	        WHERE bra.Type =:type
			AND bra.Id <> :id

			";

			var count = await Session.CreateQuery(query)
									   .SetParameter("type", branch.Type)
									   .SetParameter("id", branch.Id)
									   .UniqueResultAsync<long>();
			return (count) > 0;
		}

		/// <summary>
		/// Loads the Company branch together with its Contact fields; returns an empty BranchVO
		/// with no Contact when no Company row exists.
		/// </summary>
		public async Task<BranchVO> GetMainBranch()
		{
			var query = $@"
			SELECT branch.Id,branch.Code,branch.Number,branch.LocalName,branch.EnglishName,branch.ImageIco,
			branch.Contact.LocalName,branch.Contact.EnglishName,branch.Contact.HomeAdrees,branch.Contact.WorkAdrees,branch.Contact.LandPhone,
			branch.Contact.CellPhone,branch.Contact.Email,branch.Contact.Fax
			FROM BranchVO as branch
			WHERE branch.Type =:type
			";
			var list = await Session.CreateQuery(query).SetMaxResults(1).SetParameter("type", BranchVO.Types.Company).SetReadOnly(true).ListAsync();
			BranchVO branch = new BranchVO();
			foreach (object[] row in list)
			{
				byte j = 0;
				branch.Id = (Guid)row[j++];
				branch.Code = (string)row[j++];
				branch.Number = (int)row[j++];
				branch.LocalName = (string)row[j++];
				branch.EnglishName = (string)row[j++];

				// Column 5 is ImageIco; j moves past it whether or not it is null, so the Contact
				// fields are read from columns 6 to 13.
				if (row[j] != null)
				{
					branch.ImageIco = (byte[])row[j];
				}
				j++;
				branch.Contact = new ContactVO()
				{
					LocalName = (string)row[j++],
					EnglishName = (string)row[j++],
					HomeAdrees = (string)row[j++],
					WorkAdrees = (string)row[j++],
					LandPhone = (string)row[j++],
					CellPhone = (string)row[j++],
					Email = (string)row[j++],
					Fax = (string)row[j++]
				};
			}
			return branch;
		}
		/// <summary>
		/// Lists only branches whose Type is Branch, so the Company row is excluded.
		/// </summary>
		public async Task<IList<BranchVO>> GetSubBranch()
		{

			var query = $@"
			SELECT branch.Id,branch.Code,branch.Number,branch.LocalName,branch.EnglishName
			FROM BranchVO as branch
			WHERE branch.Type =:type
			";
			var list = await Session.CreateQuery(query).SetParameter("type", BranchVO.Types.Branch).SetReadOnly(true).ListAsync();
			IList<BranchVO> branchs = new List<BranchVO> { };
		   
			foreach (object[] row in list)
			{
				BranchVO branch=new BranchVO();
				byte j = 0;
				branch.Id = (Guid)row[j++];
				branch.Code = (string)row[j++];
				branch.Number = (int)row[j++];
				branch.LocalName = (string)row[j++];
				branch.EnglishName = (string)row[j++];
				branchs.Add(branch);
			}
			return branchs;
		}

      
        /// <summary>
        /// Returns raw [Id, Code] rows for the given codes; codes with no branch simply produce no
        /// row.
        /// </summary>
        public async Task<IList> GetBranchListBy(IList<string> branchCodeList)
        {
            var query = $@"
			SELECT 
                branch.Id,branch.Code
			FROM BranchVO as branch
			WHERE 
                branch.Code IN (:branchCodeList)
			";
            var list = await Session.CreateQuery(query)
                                      .SetParameterList("branchCodeList", branchCodeList)
			                         .SetReadOnly(true)
			                         .ListAsync();
            return list;
        }
    }
}
