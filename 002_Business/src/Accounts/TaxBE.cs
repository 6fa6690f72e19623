/*
 * Business rules for taxes. GetNewTax prefills a tax, using the DAO's max number as both Number
 * and Code. Persist validates the tax and then saves it through a new TaxDAO, while Delete passes
 * straight to the DAO. Validation stops at the first rule that fails and throws a BEException.
 */
using System;
using System.Threading.Tasks;

using Data;
using Data.VO.Accounts;
using Data.DAO.Accounts;
namespace Business.Accounts
{
    public class TaxBE
    {
        public async Task<TaxVO> GetNewTax()
        {
           
            TaxVO tax = new TaxVO();
            TaxDAO dao = new TaxDAO();
            tax.Number = await dao.getMaxNumber();
            tax.Code = tax.Number.ToString();
            return tax;
        }

        public async Task<string> Persist(TaxVO tax)
        {
            TaxDAO dao = new TaxDAO();
            // Validation uses this same DAO and must finish before PersistAsync, so a thrown
            // BEException means PersistAsync is never called.
            await taxValidation(tax, dao);
            return await dao.PersistAsync(tax);
        }

        private async Task taxValidation(TaxVO tax, TaxDAO dao)
        {
            if (String.IsNullOrEmpty(tax.LocalName))
            {
                throw new BEException(tax.Code, BEException.MessageNumber.FieldIsRequired);
            }

            if (await dao.IsExistCode(tax))
            {
                throw new BEException(tax.Code.ToString(), BEException.MessageNumber.CodeExist);
            }

            // This check runs only for taxes marked as default. A true result from the DAO means
            // the rule is broken, so OnlyOneIsDefault is thrown.
            if (tax.IsDefault)
            {
                if (await dao.IsTaxKinUnique(tax))
                {
                    throw new BEException(tax.Name, BEException.MessageNumber.OnlyOneIsDefault);
                }
            }

            // Only values above 100 are rejected, so 100 itself passes.
            if (tax.PercentageTax > 100)
            {
                throw new BEException(tax.Name, BEException.MessageNumber.WrongPercentageValue);
            }
        }
        public async Task<string> Delete(TaxVO tax)
        {
            TaxDAO dao = new TaxDAO();
            return await dao.DeleteAsync(tax);
        }

        /// <summary>
        /// Taxes whose code or name contains the text. Taxes have no cleared mark, so both
        /// searchClearedItems values list them all.
        /// </summary>
        public async Task<IList<TaxVO>> GetTaxBy(string searchText, Data.VO.Commons.SearchClearedItems searchClearedItems = Data.VO.Commons.SearchClearedItems.Show)
            => await new TaxDAO().getTaxs(searchText ?? string.Empty);
    }
}
