/*
 * Loads lease requests through HQL on the inherited Session, either one entity by id or a filtered
 * list of flat projected rows. The list query builds its WHERE text and binds its parameters in
 * two separate passes that test the same three conditions, so the two passes must stay in step or
 * a named parameter ends up unbound or unknown.
 */
using System.Collections;
using Data.Search.RealEstate;
using Data.VO.RealEstate;
using NHibernate;

namespace Data.DAO.RealEstate;

public class LeaseRequestDAO : RepositoryBase
{

    /// <summary>
    /// Returns null when no lease request has this id.
    /// </summary>
    public async Task<LeaseRequestVO> GetLeaseRequestBy(Guid id)
    {
        return await Session.CreateQuery(@"
			FROM LeaseRequestVO as leaseRequest

			WHERE
                leaseRequest.Id =:id
        ")
    .SetParameter("id", id)
    .SetMaxResults(1)
    .UniqueResultAsync<LeaseRequestVO>();
    }

    /// <summary>
    /// Returns untyped object[] rows whose slots follow the SELECT order: nine lease fields, then
    /// four unit fields, which are null when the request has no unit because of the LEFT JOIN.
    /// </summary>
    public async Task<IList> GetLeaseRequestListBy(LeaseRequestSH search)
    {
        var where = string.Empty;

        // Each optional filter appends an AND clause, so all filters given must match together.
        if (!string.IsNullOrEmpty(search.Text))
        {
            where += @"
                AND (
                    leaseRequest.Code LIKE :text
                    OR leaseRequest.Number LIKE :text
                    OR leaseRequest.TenantName LIKE :text
                    OR leaseRequest.TenantCellPhone LIKE :text
                    OR leaseRequest.TenantEmail LIKE :text
                )";
        }

        if (search.RentalKind != null)
        {
            where += " AND leaseRequest.RentalKind = :rentalKind";
        }

        if (search.RealEstateUnit != null)
        {
            where += " AND realEstateUnit.Id = :realEstateUnitId";
        }

        // The date range is always applied and is inclusive, and rows with no StartDate pass
        // regardless of the range.
        var query = Session.CreateQuery(@"
            SELECT
                leaseRequest.Id,leaseRequest.Code,leaseRequest.Number,
                leaseRequest.TenantName,leaseRequest.TenantCellPhone,leaseRequest.TenantEmail,
                leaseRequest.RentalKind,leaseRequest.StartDate,leaseRequest.EndDate,
                realEstateUnit.Id,realEstateUnit.Code,realEstateUnit.LocalName,realEstateUnit.EnglishName
            FROM LeaseRequestVO as leaseRequest
                LEFT JOIN leaseRequest.RealEstateUnit as realEstateUnit
            WHERE
                (leaseRequest.StartDate Between :fromDate AND :toDate OR leaseRequest.StartDate IS NULL )
                " + where + @"
        ")
        .SetParameter("fromDate", search.FromDate)
        .SetParameter("toDate", search.ToDate);

        if (!string.IsNullOrEmpty(search.Text))
        {
            // Wraps the text for a contains match, so "12" is bound as "%12%" against all five
            // columns.
            query.SetParameter("text", $"%{search.Text}%");
        }

        if (search.RentalKind != null)
        {
            query.SetParameter("rentalKind", search.RentalKind.Value);
        }

        if (search.RealEstateUnit != null)
        {
            query.SetParameter("realEstateUnitId", search.RealEstateUnit.Id);
        }

        return await query.ListAsync();
    }

}
