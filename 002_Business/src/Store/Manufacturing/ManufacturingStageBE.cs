/*
 * Manages manufacturing stages. It proposes a code and number for a new stage, lists stages
 * through a DAO query mapped by column position, checks that code, number and name are unique, and
 * saves by merge. Validation also links each property user back to its stage, so it must run
 * before the merge, and Persist calls them in that order.
 */
using Data.DAO.Store.Manufacturing;
using Data.VO.Store.Manufacturing;
using Data.DAO.Commons;
using Business.Tools;

namespace Business.Store.Manufacturing
{
    public class ManufacturingStageBE
    {
        private ManufacturingStageDAO _dao = new ManufacturingStageDAO();

        public async Task<ManufacturingStageVO> GetNew()
        {
            var manufacturingStage = new ManufacturingStageVO();
            await getLastCodeNumber(manufacturingStage);
            return manufacturingStage;
        }

        public async Task<string> Delete(ManufacturingStageVO manufacturingStage)
        {
            // Deletes the caller's object as given, without first reloading it by Id.
            return await _dao.DeleteAsync(manufacturingStage);
        }

        /// <summary>
        /// Starts from the last code and number for the stage type, then keeps applying
        /// StringLib.GetLastDigit to the code until the DAO reports it unused. The loop ends only
        /// when GetLastDigit produces a code that is not already taken. The number stays as the
        /// last number returned; it is not incremented here.
        /// </summary>
        async Task getLastCodeNumber(ManufacturingStageVO manufacturingStage)
        {
            manufacturingStage.Code = await _dao.GetLastCode(manufacturingStage.GetType());
            manufacturingStage.Number = await _dao.GetLastNumber(manufacturingStage.GetType());
            manufacturingStage.Code = StringLib.GetLastDigit(manufacturingStage.Code);
            while (await _dao.IsCodeExist(manufacturingStage.GetType(), manufacturingStage.Id, manufacturingStage.Code))
            {
                manufacturingStage.Code = StringLib.GetLastDigit(manufacturingStage.Code);
            }
        }

        public async Task<IList<ManufacturingStageVO>> GetManufacturingStagesBy(string code)
        {
            IList<ManufacturingStageVO>
                manufacturingStages = new List<ManufacturingStageVO>();
            // Rows are object arrays read in the order Id, Code, Number, LocalName, EnglishName.
            // Id must be a boxed Guid, while Convert turns null into an empty string or 0.
            var list = await _dao.GetManufacturingStagesBy(code);
            Int32 j = 0;
            foreach (Object[] mf in list)
            {
                j = 0;
                ManufacturingStageVO manufacturingStage = new ManufacturingStageVO();
                manufacturingStage.Id = (Guid)mf[j++];
                manufacturingStage.Code = Convert.ToString(mf[j++]);
                manufacturingStage.Number = Convert.ToInt32(mf[j++]);
                manufacturingStage.LocalName = Convert.ToString(mf[j++]);
                manufacturingStage.EnglishName = Convert.ToString(mf[j++]);
                manufacturingStages.Add(manufacturingStage);
            }

            return manufacturingStages;
        }

        public async Task<String> Persist(ManufacturingStageVO manufacturingStage)
        {
            await validate(manufacturingStage);
            return await _dao.MergeAsync(manufacturingStage);
        }

        async Task validate(ManufacturingStageVO manufacturingStage)
        {
            if (await _dao.IsCodeExist(manufacturingStage.GetType(), manufacturingStage.Id, manufacturingStage.Code))
                throw new BEException(manufacturingStage.Code, BEException.MessageNumber.CodeExist);
            // Number uniqueness reuses the code check against the Number column, passing the
            // number as text.
            if (await _dao.IsCodeExist(manufacturingStage.GetType(), manufacturingStage.Id, manufacturingStage.Number.ToString(), "Number"))
                throw new BEException(manufacturingStage.Number + "", BEException.MessageNumber.NumerExist);
            if (await _dao.IsNameExist(manufacturingStage))
                throw new BEException(manufacturingStage.NameDisplay ?? "", BEException.MessageNumber.NameIsExist);
            // A stage that fails any check above leaves its property users unlinked. Once the
            // checks pass, every user points at this stage for the merge.
            foreach (var user in manufacturingStage.PropertyUsers)
            {
                user.ManufacturingStage = manufacturingStage;
            }
        }

        public async Task<IList<ManufacturingStageVO>> GetManufacturingStageAll()
        {
            IList<ManufacturingStageVO>
                stages = new List<ManufacturingStageVO>();
            // Uses the same DAO query as GetManufacturingStagesBy with an empty code and the same
            // column mapping, so a column change must be made in both loops.
            var list = await _dao.GetManufacturingStagesBy("");
            Int32 j = 0;
            foreach (Object[] mf in list)
            {
                j = 0;
                ManufacturingStageVO manufacturingStage = new ManufacturingStageVO();
                manufacturingStage.Id = (Guid)mf[j++];
                manufacturingStage.Code = Convert.ToString(mf[j++]);
                manufacturingStage.Number = Convert.ToInt32(mf[j++]);
                manufacturingStage.LocalName = Convert.ToString(mf[j++]);
                manufacturingStage.EnglishName = Convert.ToString(mf[j++]);
                stages.Add(manufacturingStage);
            }

            return stages;
        }
    }
}
