/*
 * Runs scheduled recurring tasks, where each task posts a fixed-asset depreciation, posts an
 * amortization instalment or copies an entry voucher, and is then marked done. RunTasks fetches
 * the tasks and hands them one at a time to RecurringTaskPersistAsync. That method picks its
 * branch from the first of FixedAsset, Amortization or EntryVoucher set on the task's
 * ScheduleRecurring. The string "Next" means the task was skipped without a full save, and some
 * skips flag it done by a single-field update.
 */
using Business.FixedAsset;
using Data.DAO.Commons;
using Data.DAO.FixedAsset;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Commons
{
    public class RecurringTaskBE
    {
        private FixedAssetBE beFixedAsset = new FixedAssetBE();
        private AmortizationBE beAmortization;

        private Business.Accounts.VoucherBE beVoucher;
        private RecurringTaskDAO dao;
        private AmortizationDAO daoAmortization;
        private FixedAssetDAO daoFixedAsset;
        /// <summary>
        /// Working record for the current task, replaced at the start of each
        /// RecurringTaskPersistAsync call so no calculation carries over between tasks.
        /// </summary>
        private DepreciationVO depreciation;
        private IList<RecurringTaskVO> recurringTasks;
        public RecurringTaskBE()
        {
            dao = new RecurringTaskDAO();
            daoAmortization = new AmortizationDAO();
            daoFixedAsset = new FixedAssetDAO();

            beAmortization = new AmortizationBE();
            beFixedAsset = new FixedAssetBE();
            beVoucher = new Business.Accounts.VoucherBE();
        }


        public async Task<string> RecurringTaskPersistAsync(RecurringTaskVO task)
        {
            depreciation = new DepreciationVO();

            if (task.ScheduleRecurring.FixedAsset != null)
            {
                depreciation.FixedAsset =  await daoFixedAsset.GetById(task.ScheduleRecurring.FixedAsset.Id);


                // A missing asset, or one with nothing left to depreciate, is skipped without
                // being flagged done.
                if (depreciation.FixedAsset == null || depreciation.FixedAsset.NetAmount <= 0)
                    return "Next";

                // A sold asset throws instead of returning, which also stops RunTasks before the
                // remaining tasks.
                if(depreciation.FixedAsset.IsSold)
                    throw new BEException(depreciation.FixedAsset.Name, BEException.MessageNumber.NoDuplicate);

                depreciation.DepreciationDate = task.TaskDate;
                depreciation = beFixedAsset.checkLastDepreciationDate( depreciation);

                // Zero or negative days since the last depreciation means no depreciation is
                // posted, and the task is flagged done.
                if (depreciation.DepreciationDaysNumber <= 0)
                {
                    await UpdateTake_IsDone(task);
                    return "Next";
                }

                    depreciation = beFixedAsset.DepreciaionCalculation(depreciation);

                var vIsInsert = await beFixedAsset.createDepreciationVoucher(depreciation, true);
                
                // The object returned by createDepreciationVoucher replaces the working record, so
                // the following lines and the saved asset use it.
                depreciation = vIsInsert;
                
                depreciation.GenerationType = Data.VO.Accounts.VoucherVO.GenerationTypes.SchedulingRecurring;


                depreciation.FixedAsset.Depreciations.Add(depreciation);


                await beFixedAsset.Persist(depreciation.FixedAsset);
            }
            else if (task.ScheduleRecurring.Amortization != null)
            {
                depreciation.Amortization = await daoAmortization.GetById(task.ScheduleRecurring.Amortization.Id);
                if (depreciation.Amortization == null)
                    return "Next";
                // Unlike a missing amortization, an exhausted one flags the task done.
                if (depreciation.Amortization.NetAmount <= 0)
                {
                    await UpdateTake_IsDone(task);
                    return "Next";
                }

                if (depreciation.Amortization.IsStopped)
                    throw new BEException(depreciation.Amortization.Name, BEException.MessageNumber.NoDuplicate);

                beAmortization = new AmortizationBE();
                depreciation.DepreciationDate = task.TaskDate;
                depreciation = beAmortization.DepreciaionCalculation(depreciation);

                if (depreciation.DepreciationAmount <= 0)
                {
                    await UpdateTake_IsDone(task);
                    return "Next";
                }

                depreciation.GenerationType = Data.VO.Accounts.VoucherVO.GenerationTypes.SchedulingRecurring;

                depreciation.Amortization.Depreciations.Add(depreciation);

                // This check comes after the instalment was added to the list but before Persist,
                // so with zero days nothing is saved.
                if(depreciation.DepreciationDaysNumber <=0)
                {
                    await UpdateTake_IsDone(task);
                    return "Next";
                }

                await beAmortization.Persist(depreciation.Amortization);
            }
            else if (task.ScheduleRecurring.EntryVoucher != null)
            {
                await beVoucher.VoucherClone(task.ScheduleRecurring.EntryVoucher.Id, task.ScheduleRecurring.EntryVoucher.VoucherProperty.Id);

            }

            task.IsDone = true;

            return await dao.PersistAsync(task);
        }

        private async Task UpdateTake_IsDone(RecurringTaskVO task)
        {
            // Writes only the IsDone field as true instead of saving the whole task.
            await dao.UpdateAsync(task, "IsDone", true);
        }

        public async Task<IList<RecurringTaskVO>> RunTasks()
        {
            recurringTasks = await dao.GetTasks(false);
            foreach (RecurringTaskVO t in recurringTasks)
            {
                await RecurringTaskPersistAsync(t);
            }

            // A task that throws stops the loop and the exception propagates. Otherwise the result
            // is the fetched tasks whose IsDone is true, which includes every task that reached
            // the final save.
            return recurringTasks.Where(o => o.IsDone == true).ToList();
        }
    }
}
