/*
 * Manages cancellation records for maintenance contracts: numbering a new cancellation, checking
 * it, marking the contract as cancelled, and deleting it. Persist runs validate first, then flips
 * the linked contract to Cancel status with the cancellation date, and then merges through the
 * DAO. DeleteById first checks that no request depends on the record, loads it, and only then
 * reaches Delete.
 */
using Business.Store;
using Data.DAO.Commons;
using Data.DAO.Maintenance;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.Store;
using System;
using System.Threading.Tasks;

namespace Business.Maintenance
{
    public class ContractCancelBE
    {
        ContractCancelDAO _dao = new ContractCancelDAO();
        /// <summary>
        /// Each access builds a new object with its own DAO, so callers share no state through it.
        /// </summary>
        public static ContractCancelBE Instance
        {
            get { return new ContractCancelBE(); }
        }

        /// <summary>
        /// The contract is only reached after validate has passed. By then the cancellation date
        /// has already been cut to its date part, so the contract gets the same midnight value.
        /// </summary>
        public async Task<string> Persist(ContractCancelVO contractCancel)
        {
           await validate(contractCancel);
            contractCancel.MaintenanceContract.Status = MaintenanceContractVO.Statuses.Cancel;
            contractCancel.MaintenanceContract.CanceledDate = contractCancel.CanceledDate;
            return await _dao.MergeAsync(contractCancel);
        }

        /// <summary>
        /// Fills the code from the DAO's last code and stamps both dates with the current moment.
        /// Nothing is stored here.
        /// </summary>
        public async Task<ContractCancelVO> GetNewCode(ContractCancelVO contractCancel)
        {
            ContractCancelVO contractCancelVO = new ContractCancelVO();
            contractCancelVO.Code = Convert.ToString(await _dao.GetLastCode());

            contractCancelVO.CanceledDate=  DateTime.Now;
            contractCancelVO.EventDate = DateTime.Now;
            return contractCancelVO;
        }

        /// <summary>
        /// The checks run in order, and the first failure throws a BEException. Code and number
        /// must be unused by other records, and a contract must be attached. The time of day is
        /// dropped only after all checks pass.
        /// </summary>
        async Task validate(ContractCancelVO contractCancel)
        {
            if (await _dao.IsCodeExist(contractCancel.GetType(), contractCancel.Id, contractCancel.Code))
            {
                throw new BEException(contractCancel.Code, BEException.MessageNumber.CodeExist);
            }

            if (await _dao.isNumberExist(contractCancel))
            {
                throw new BEException(contractCancel.Number.ToString(), BEException.MessageNumber.NumerExist);
            }

            if (contractCancel.MaintenanceContract == null)
            {
                throw new BEException("Maintenance Contract", BEException.MessageNumber.FieldIsNull);
            }

            contractCancel.CanceledDate = contractCancel.CanceledDate.Date;

        }

        public async Task<string> Delete(ContractCancelVO contractCancel)
        {
            return await _dao.DeleteAsync(contractCancel);
        }

        public async Task<string> DeleteById(Guid contractCancelId)
        {

            // A cancellation whose contract has any request cannot be removed.
            if (await _dao.IsContractHasAnyRequest(contractCancelId) > 0) { throw new BEException("", BEException.MessageNumber.CanNOTDeleteHaveDependencies); }

            // The entity is loaded again by id because Delete works on a full object, not an id.
            var contractCancel = await _dao.GetContractCancelById(contractCancelId);

            return await Delete(contractCancel);
        }
        
    }
}
