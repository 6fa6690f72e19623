/*
 * Gives access to HR base-information entries: lookups by kind and search text, a blank entry for
 * a kind, save, delete, and first/previous/next/last navigation, each handed to HRDictionaryBE.
 * Reading one entry by id is the exception. It goes to HRDictionaryDAO and may save the entry
 * through the BE before returning it.
 */
using Business.HR;
using Business.HR.HRCommon;
using Data;
using Data.DAO.HR;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR
{
    public class HRDictionaryFDM
    {
        /// <summary>
        /// دریافت لیست آیتم های جدول اطلاعات پایه
        /// </summary>
        /// <param name="kind"> نوع جدول اطلاعات پایه</param>
        /// <param name="code">قمست جستجو</param>
        /// <returns>لیست آیتم های مورد نظر</returns>
        public async Task<IList<HRDictionaryVO>> GetBy(HRDictionaryVO.EntityKinds kind, string code)
        {
            return await new HRDictionaryBE().GetBy(
                kind,
                code);
        }

        public async Task<HRDictionaryVO> getNewHRDictionary(HRDictionaryVO.EntityKinds entityKind)
        {
            return await new HRDictionaryBE().getNewHRDictionary(entityKind);
        }

        public async Task<HRDictionaryVO> GetBy(Guid id)
        {
            // Expects a non-null record, because a null from the DAO throws at the first property
            // check below.
            var retVal = await new HRDictionaryDAO().GetBy(id);
            // The entry is re-saved through the BE only when all three conditions hold: it is of
            // the basic-salary kind, its code is exactly "bs01", and IsDefault is false. The code
            // check is case-sensitive, so "BS01" skips the save. The same object is returned
            // either way.
            if (retVal.SalaryElementKind == HRDictionaryVO.SalaryElementKinds.BasicSaraly
                && retVal.Code.Equals("bs01")
                && !retVal.IsDefault)
            {
                await new HRDictionaryBE().Persist(retVal);
            }
            return retVal;
        }

        public async Task<string> Persist(HRDictionaryVO instanse)
        {
            var HRDictionaryBE = new HRDictionaryBE();
            return await HRDictionaryBE.Persist(instanse);
        }

        public async Task<string> Delete(HRDictionaryVO instanse)
        {
            return await new HRDictionaryBE().Delete(instanse);

        }

        /// <summary>
        /// The navigation methods return a Guid rather than an entry, which GetBy(Guid) can then
        /// load.
        /// </summary>
        public async Task<Guid> GetFirst(HRDictionaryVO.EntityKinds entityKind)
        {
            return await new HRDictionaryBE().GetFirst(
                entityKind);
        }

        public async Task<Guid> GetPrevious(HRDictionaryVO hRDictionary)
        {
            return await new HRDictionaryBE().GetPrevious(
                hRDictionary);
        }

        public async Task<Guid> GetNext(HRDictionaryVO hRDictionary)
        {
            return await new HRDictionaryBE().GetNext(hRDictionary);
        }

        public async Task<Guid> GetLast(HRDictionaryVO.EntityKinds entityKind)
        {
            return await new HRDictionaryBE().GetLast(
                entityKind);
        }

    }
}
