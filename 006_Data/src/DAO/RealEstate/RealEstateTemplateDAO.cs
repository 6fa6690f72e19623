/*
 * Queries real estate templates: a text search over code, number and both names, optionally
 * limited to one kind, a lookup by id, the next free number, and the template a unit points to
 * through UnitType. GetNewCode and GetLastNumber run the same highest-Number query and add one,
 * returning a string and an int respectively.
 */
using Data.VO.RealEstate;
using NHibernate;

namespace Data.DAO.RealEstate;

public class RealEstateTemplateDAO : RepositoryBase
{
	/// <summary>
	/// Matches if any of the four fields contains the given text.
	/// </summary>
	public async Task<IList<RealEstateTemplateVO>> GetBy(string code)
	{
		return await Session.CreateQuery(@"
			FROM RealEstateTemplateVO as tem
			WHERE
            tem.Code LIKE :code 
			OR tem.Number LIKE :code
			OR tem.LocalName LIKE :code
			OR tem.EnglishName LIKE :code
	
			")
			.SetParameter("code", "%" + code + "%")
			.ListAsync<RealEstateTemplateVO>();
	}
	/// <summary>
	/// For example, a highest Number of 41 gives "42", and an empty table gives "1".
	/// </summary>
	public async Task<string> GetNewCode()
	{
		var lastRecord = await Session.CreateQuery(@"
			FROM RealEstateTemplateVO as tem
			Order BY tem.Number DESC
			").
			SetMaxResults(1).
			UniqueResultAsync<RealEstateTemplateVO>();
		if (lastRecord == null)
		{
			return "1";
		}

		return (lastRecord.Number + 1).ToString();
	}
	/// <summary>
	/// Returns null when no template has this id.
	/// </summary>
	public async Task<RealEstateTemplateVO> GetById(Guid id)
	{
        return await Session.CreateQuery(@"
			FROM RealEstateTemplateVO as tem
			Where tem.Id = :id
			")
            .SetParameter("id", id)
            .UniqueResultAsync<RealEstateTemplateVO>();
    }

	/// <summary>
	/// Despite the name, this returns the next number (highest plus one), or 1 when empty.
	/// </summary>
	public async Task<int> GetLastNumber()
	{
		var lastRecord = await Session.CreateQuery(@"
			FROM RealEstateTemplateVO as tem
			Order BY tem.Number DESC
			")
			.SetMaxResults(1)
			.UniqueResultAsync<RealEstateTemplateVO>();
		if (lastRecord == null)
		{
			return 1;
		}
		return  lastRecord.Number + 1;
	}

    /// <summary>
    /// Kind must match exactly, and the text may match any of the four fields.
    /// </summary>
    public async Task<IList<RealEstateTemplateVO>> GetBy(string code,RealEstateTemplateVO.Kinds kind)
	{
		return await Session.CreateQuery(@"
			FROM RealEstateTemplateVO as tem
			WHERE
            tem.Kind=:kind
            AND
            (tem.Code LIKE :code 
			OR tem.Number LIKE :code
			OR tem.LocalName LIKE :code
			OR tem.EnglishName LIKE :code)
			")
			.SetParameter("code", "%" + code + "%")
			.SetParameter("kind",kind)
			.ListAsync<RealEstateTemplateVO>();

	}

	/// <summary>
	/// Projects the unit's UnitType association, so the result is null when the unit is missing or
	/// has no UnitType.
	/// </summary>
	public async Task<RealEstateTemplateVO?> getRealEstateTemplateByRealEstateUnit(Guid realEstateUnitId)
	{
        return await Session.CreateQuery(@"
            Select realEstateUnit.UnitType
			FROM RealEstateUnitVO as realEstateUnit

			WHERE realEstateUnit.Id = :realEstateUnitId
			")
        .SetParameter("realEstateUnitId", realEstateUnitId)
        .SetMaxResults(1)
        .UniqueResultAsync<RealEstateTemplateVO>();
     }

}
