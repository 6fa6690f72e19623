/*
 * Manages manufacturing property records. It lists them, seeds one default when the store is
 * empty, proposes a code and numbers for a new record, and checks that code and name are unique
 * before saving. The listing reads raw rows from the DAO and maps them by column position. The
 * default seed goes through the same Persist path as user saves, so it is validated too.
 */
using Data.DAO.Store.Manufacturing;
using Data.VO.Store.Manufacturing;
using Business.Tools;
using Data.VO.Store;
using Data.DAO;
using Data.DAO.Commons;

namespace Business.Store.Manufacturing
{
    public class ManufacturingPropertyBE
    {
        private ManufacturingPropertyDAO _dao = new ManufacturingPropertyDAO();

        public async Task<IList<ManufacturingPropertyVO>> GetManufacturingProperties()
        {
            var list = await _dao.getManufacturingPropertyList();
            // An empty store gets one default property and is queried again. If validation of that
            // default throws, the exception propagates out of this method.
            if (list == null || list.Count == 0)
            {
                await createDefaultProperties();
                list = await _dao.getManufacturingPropertyList();
            }

            IList<ManufacturingPropertyVO>
                properties = new List<ManufacturingPropertyVO>();
            if (list == null)
            {
                return properties;
            }
            // Each row is an object array read by position, so the column order Id, Code,
            // AutoNumber, IdNumber, IsDefault, ImageIco, LocalName, EnglishName must match the DAO
            // query. Id and ImageIco are cast directly. The other columns go through Convert,
            // which turns null into 0, false or an empty string.
            Int32 j = 0;
            foreach (Object[] mp in list)
            {
                j = 0;
                var property = new ManufacturingPropertyVO();
                property.Id = (Guid)mp[j++];
                property.Code = Convert.ToString(mp[j++]);
                property.AutoNumber = Convert.ToInt32(mp[j++]);
                property.IdNumber = Convert.ToInt32(mp[j++]);
                property.IsDefault = Convert.ToBoolean(mp[j++]);
                property.ImageIco = (byte[])mp[j++];
                property.LocalName = Convert.ToString(mp[j++]);
                property.EnglishName = Convert.ToString(mp[j++]);
                properties.Add(property);
            }

            return properties;
        }

        /// <summary>
        /// The seed is marked as default with code MP01 and both numbers set to 1. It is linked to
        /// the first purchase invoice property and the first sale invoice property.
        /// </summary>
        private async Task createDefaultProperties()
        {
            var property = new ManufacturingPropertyVO();
            property.Code = "MP01";
            property.AutoNumber = 1;
            property.IdNumber = 1;
            property.IsDefault = true;
            property.LocalName = "فاتورة شراء التصنيع";
            property.EnglishName = "Manufacturing purchase invoice";
            property.InvoicePurchaseProperty = await _dao.getFirstInvoiceProperty(InvoiceVO.Kinds.Purchase);
            property.InvoiceSaleProperty = await _dao.getFirstInvoiceProperty(InvoiceVO.Kinds.Sale);
            await Persist(property);
        }

        public async Task<ManufacturingPropertyVO> GetNew()
        {
            var manufacturingProperty = new ManufacturingPropertyVO();
            await getLastCodeNumber(manufacturingProperty);
            // AutoNumber is used exactly as the DAO returns it; it is not incremented here.
            manufacturingProperty.AutoNumber = await _dao.getLastNumber();
            return manufacturingProperty;
        }

        public async Task<String> Persist(ManufacturingPropertyVO manufacturingProperty)
        {
            await validate(manufacturingProperty);
            return await _dao.PersistAsync(manufacturingProperty);
        }

        async Task validate(ManufacturingPropertyVO manufacturingProperty)
        {
            // A blank code skips the duplicate-code check, but the name check always runs.
            if (!string.IsNullOrEmpty(manufacturingProperty.Code) && await _dao.IsCodeExist(manufacturingProperty.GetType(), manufacturingProperty.Id, manufacturingProperty.Code))
            {
                throw new BEException(manufacturingProperty.Code, BEException.MessageNumber.CodeExist);
            }

            if (await _dao.IsNameExist(manufacturingProperty))
            {
                throw new BEException(manufacturingProperty.NameDisplay ?? "", BEException.MessageNumber.NameIsExist);
            }
        }

        async Task getLastCodeNumber(ManufacturingPropertyVO manufacturingProperty)
        {
            manufacturingProperty.Code = await _dao.GetLastCode(typeof(ManufacturingPropertyVO));
            manufacturingProperty.Code = StringLib.GetLastDigit(manufacturingProperty.Code);
            manufacturingProperty.Number = await _dao.GetLastNumber(typeof(ManufacturingPropertyVO));
        }

        public async Task<string> Delete(ManufacturingPropertyVO mp)
        {
            // Reloads the property by Id so the delete acts on the stored entity rather than on
            // the caller's object.
            mp = await _dao.GetEntityById<ManufacturingPropertyVO>(mp.Id);

            return await _dao.DeleteAsync(mp);
        }
    }
}
