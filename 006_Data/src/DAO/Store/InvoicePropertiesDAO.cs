using System.Collections;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>Invoice properties: the settings a kind of invoice is made with.</summary>
public class InvoicePropertiesDAO : RepositoryBase
{
    public async Task<InvoicePropertiesVO> GetBy(Guid id) => await Session.GetAsync<InvoicePropertiesVO>(id);

    /// <summary>The properties whose code or name contains the text; manufacturing ones only when asked.</summary>
    public async Task<IList<InvoicePropertiesVO>> GetBy(string text, bool isManufacturing)
    {
        return await Session.CreateQuery(@"
            FROM InvoicePropertiesVO as property
            WHERE (property.Code LIKE :text OR property.LocalName LIKE :text OR property.EnglishName LIKE :text)
            AND (property.IsManufacturing = :isManufacturing OR 1 = :all)
            ORDER BY property.IdNumber")
            .SetParameter("text", "%" + (text ?? "") + "%")
            .SetParameter("isManufacturing", true)
            .SetParameter("all", isManufacturing ? 0 : 1)
            .ListAsync<InvoicePropertiesVO>();
    }

    /// <summary>
    /// The properties whose code or name contains the text that the user may use: those assigned to
    /// the user and those assigned to nobody (an administrator, or no user, sees them all), of no
    /// branch or of the user's branch.
    /// </summary>
    public static async Task<IList<InvoicePropertiesVO>> GetBy(string text, UserVO user)
    {
        if (user?.UserType == UserVO.UserTypes.Admin)
            user = null;
        return await Session.CreateQuery(@"
            FROM InvoicePropertiesVO as property
            WHERE (property.Code LIKE :text OR property.LocalName LIKE :text OR property.EnglishName LIKE :text)
            AND (property.Branch IS NULL OR property.Branch.Id = :branchId OR 1 = :allBranches)
            AND (1 = :allUsers
                OR property.Id IN (SELECT propertyUser.InvoiceProperty.Id FROM PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :userId)
                OR (SELECT COUNT(*) FROM PropertyUserVO as propertyUser WHERE propertyUser.InvoiceProperty.Id = property.Id) = 0)
            ORDER BY property.IdNumber")
            .SetParameter("text", "%" + (text ?? "") + "%")
            .SetParameter("branchId", user?.Branch?.Id ?? Guid.Empty).SetParameter("allBranches", user?.Branch == null ? 1 : 0)
            .SetParameter("userId", user?.Id ?? Guid.Empty).SetParameter("allUsers", user == null ? 1 : 0)
            .ListAsync<InvoicePropertiesVO>();
    }

    /// <summary>Rows of id, code, names and kind of the properties whose code contains the text.</summary>
    public async Task<IList> GetInvoicePropertiesBy(string code, bool isManufacturing)
    {
        return await Session.CreateQuery(@"
            SELECT property.Id, property.Code, property.LocalName, property.EnglishName, property.InvoiceKind
            FROM InvoicePropertiesVO as property
            WHERE property.Code LIKE :code AND (property.IsManufacturing = :isManufacturing OR 1 = :all)
            ORDER BY property.IdNumber")
            .SetParameter("code", "%" + (code ?? "") + "%")
            .SetParameter("isManufacturing", true)
            .SetParameter("all", isManufacturing ? 0 : 1)
            .ListAsync();
    }

    /// <summary>
    /// The default property of the kind (point of sale or not); with no default marked, the first
    /// property of the kind.
    /// </summary>
    public async Task<InvoicePropertiesVO> GetInvoicePropertyDefault(InvoiceVO.Kinds kind, bool isPointOfSale = false)
    {
        return await Session.CreateQuery(@"
            FROM InvoicePropertiesVO as property
            WHERE property.InvoiceKind = :kind AND property.IsPointOfSale = :isPointOfSale
            ORDER BY property.IsDefault DESC, property.IdNumber ASC")
            .SetParameter("kind", kind)
            .SetParameter("isPointOfSale", isPointOfSale)
            .SetMaxResults(1)
            .UniqueResultAsync<InvoicePropertiesVO>();
    }

    public async Task<Guid> GetInvoicePropertyDefaultId(InvoiceVO.Kinds kind, bool isPointOfSale = false)
        => (await GetInvoicePropertyDefault(kind, isPointOfSale))?.Id ?? Guid.Empty;

    /// <summary>The invoice types (cash, credit...) the property allows.</summary>
    public async Task<IList<InvoicePropertyTypeVO>> getInvoicePropertyType(Guid invoicePropertyId)
    {
        return await Session.CreateQuery("FROM InvoicePropertyTypeVO as propertyType WHERE propertyType.InvoiceProperty.Id = :id")
            .SetParameter("id", invoicePropertyId)
            .ListAsync<InvoicePropertyTypeVO>();
    }

    /// <summary>The default touch-screen point-of-sale property of sales, or null.</summary>
    public async Task<InvoicePropertiesVO> GetDefaultPOSTouchProperty()
    {
        return await Session.CreateQuery(@"
            FROM InvoicePropertiesVO as property
            WHERE property.InvoiceKind = :kind AND property.IsTouchScreen = :touch AND property.IsDefault = 1")
            .SetParameter("kind", InvoiceVO.Kinds.Sale)
            .SetParameter("touch", true)
            .SetMaxResults(1)
            .UniqueResultAsync<InvoicePropertiesVO>();
    }

    /// <summary>True when another default property has the same kind and screen.</summary>
    public async Task<bool> CheckIsUniqueDefault(InvoicePropertiesVO property)
    {
        return await Session.CreateQuery(@"
            SELECT COUNT(*) FROM InvoicePropertiesVO as property
            WHERE property.IsDefault = 1 AND property.InvoiceKind = :kind AND property.IsPointOfSale = :pos
            AND property.IsTouchScreen = :touch AND property.Id <> :id")
            .SetParameter("kind", property.InvoiceKind)
            .SetParameter("pos", property.IsPointOfSale)
            .SetParameter("touch", property.IsTouchScreen)
            .SetParameter("id", property.Id)
            .UniqueResultAsync<long>() > 0;
    }

    public Task<bool> CheckCode(InvoicePropertiesVO property) => Exists(property, "Code", property.Code);

    public Task<bool> IsNameExist(InvoicePropertiesVO property) => Exists(property, "LocalName", property.LocalName);

    private async Task<bool> Exists(InvoicePropertiesVO property, string field, string value)
    {
        return await Session.CreateQuery($"SELECT COUNT(*) FROM InvoicePropertiesVO as property WHERE property.{field} = :value AND property.Id <> :id")
            .SetParameter("value", value)
            .SetParameter("id", property.Id)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>True when another row of the entity type, under the same parent, has the name.</summary>
    public async Task<bool> IsPropertyNameExist(Type type, Guid id, string parentProperty, Guid parentId, string localName)
    {
        return await Session.CreateQuery($@"
            SELECT COUNT(*) FROM {type.Name} as row
            WHERE row.{parentProperty}.Id = :parentId AND row.LocalName = :name AND row.Id <> :id")
            .SetParameter("parentId", parentId)
            .SetParameter("name", localName)
            .SetParameter("id", id)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>The next auto number: the highest plus 1, or 1.</summary>
    public async Task<int> getLastNumber()
        => (await Session.CreateQuery("SELECT MAX(property.AutoNumber) FROM InvoicePropertiesVO as property").UniqueResultAsync<int?>() ?? 0) + 1;

    public async Task<int> getLastIdNumber()
        => (await Session.CreateQuery("SELECT MAX(property.IdNumber) FROM InvoicePropertiesVO as property").UniqueResultAsync<int?>() ?? 0) + 1;
}
