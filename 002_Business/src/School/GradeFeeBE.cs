/*
 * Manages grade fee records, which are separated by Kind: codes and numbers must be unique within
 * a kind, while name and grade reuse are checked across records through QueryExtension and the
 * DAO. A new record gets the next free code and number for its kind plus one blank item line.
 * Persist validates, drops lines without an item, numbers the rest and merges. Listing maps flat
 * query rows to fee objects with a partly filled grade.
 */
using Data;
using Data.DAO.Commons;
using Data.DAO.School;
using Data.VO.School;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.School
{
    public class GradeFeeBE
    {

        private GradeFeeDAO _dao = new GradeFeeDAO();


        /// <summary>
        /// Each row must hold id, code, number, local name, English name, then the grade's code,
        /// local name and English name, in that order; the id is cast directly to Guid.
        /// </summary>
        public async Task<IList<GradeFeeVO>> GetGradeFeeBy(string code, GradeFeeVO.Kinds kind)
        {
            IList lstClassRoom = await _dao.GetGradeFeeBy(code, kind);
            IList<GradeFeeVO> gradeFees = new List<GradeFeeVO>();
            int i = 0;
            foreach (object[] objects in lstClassRoom)
            {
                i = 0;
                GradeFeeVO gradeFee = new GradeFeeVO();
                gradeFee.Id = (Guid)objects[i++];
                gradeFee.Code = Convert.ToString(objects[i++]);
                gradeFee.Number = Convert.ToInt32(objects[i++]);
                gradeFee.LocalName = Convert.ToString(objects[i++]);
                gradeFee.EnglishName = Convert.ToString(objects[i++]);
                gradeFee.Grade = new Data.VO.Accounts.CustomerSupplierVO();
                gradeFee.Grade.Code = Convert.ToString(objects[i++]);
                gradeFee.Grade.LocalName = Convert.ToString(objects[i++]);
                gradeFee.Grade.EnglishName = Convert.ToString(objects[i++]);

                gradeFees.Add(gradeFee);
            }
            return gradeFees;
        }

        /// <summary>
        /// A blank item line is appended after loading so an edit form has an empty row; Persist
        /// later removes it because its Item is null.
        /// </summary>
        public async Task<GradeFeeVO> getGradeFeeIdBy(Guid gradeFeeId)
        {
            GradeFeeVO gradeFee = await _dao.getBy(gradeFeeId);
            gradeFee.GradeFeeItems.Add(new GradeFeeItemVO());

            return gradeFee;
        }


        public async Task<string> Persist(GradeFeeVO gradeFee)
        {
            await validate(gradeFee);

            return await _dao.MergeAsync(gradeFee);
        }

        private async Task validate(GradeFeeVO gradeFee)
        {
            //Code Validated
            if (await QueryExtension.IsCodeExist(_dao, gradeFee.GetType(), gradeFee.Id, gradeFee.Code, "Code", $"AND entity.Kind = '{gradeFee.Kind}'"))
                throw new BEException(gradeFee.Code, BEException.MessageNumber.CodeExist);
            if (await QueryExtension.IsCodeExist(_dao, gradeFee.GetType(), gradeFee.Id, gradeFee.Number.ToString(), "Number", $"AND entity.Kind = '{gradeFee.Kind}'"))
                throw new BEException(gradeFee.Number.ToString(), BEException.MessageNumber.NumerExist);
            if (await QueryExtension.IsNameExist<GradeFeeVO>(_dao, gradeFee, "", ""))
                throw new BEException(gradeFee.NameDisplay ?? "", BEException.MessageNumber.NameIsExist);

            // Grade is required; the next check asks the DAO whether this grade is already taken
            // by another record.
            if (gradeFee.Grade == null)
                throw new BEException("Grade", BEException.MessageNumber.FieldIsNull);
            if (gradeFee.Grade != null && (await _dao.IsGradeExist(gradeFee)))
                throw new BEException(gradeFee.Grade.Name ?? "", BEException.MessageNumber.NameIsExist);

            // Lines without an item are dropped and the rest numbered from 1, e.g. three kept
            // lines become 1, 2 and 3.
            gradeFee.GradeFeeItems = gradeFee.GradeFeeItems.Where(o => o.Item != null).ToList();

            int i = 1;
            foreach (GradeFeeItemVO feeItem in gradeFee.GradeFeeItems)
            {
                feeItem.ItemSequence = i++;
                var x = gradeFee.Kind;
            }
        }


        public async Task<GradeFeeVO> GetNewGradeFee(GradeFeeVO.Kinds kind)
        {
            GradeFeeVO gradeFee = new GradeFeeVO();
            gradeFee.Kind = kind;

            await getLastCodeNumber(gradeFee);
            gradeFee.GradeFeeItems = new List<GradeFeeItemVO>();
            gradeFee.GradeFeeItems.Add(new GradeFeeItemVO());

            return gradeFee;
        }

        /// <summary>
        /// Uses the DAO's own last-code and last-number lookups, then advances the code with
        /// GetLastDigit until no record of the same kind holds it.
        /// </summary>
        private async Task getLastCodeNumber(GradeFeeVO gradeFee)
        {
            gradeFee.Code = await _dao.GetLastCode(gradeFee);
            gradeFee.Number = await _dao.GetLastNumber(gradeFee);
            gradeFee.Code = Tools.StringLib.GetLastDigit(gradeFee.Code);

            while (await QueryExtension.IsCodeExist(_dao, gradeFee.GetType(), gradeFee.Id, gradeFee.Code, "Code", $"AND entity.Kind = '{gradeFee.Kind}'"))
                gradeFee.Code = Tools.StringLib.GetLastDigit(gradeFee.Code);
        }


        public async Task<string> Delete(GradeFeeVO gradeFee)
        {

            // Reloaded by id so the stored entity is the one deleted.
            gradeFee = await _dao.getBy(gradeFee.Id);

            return await _dao.DeleteAsync(gradeFee);
        }

    }
}
