/*
 * Front-facing entry points for contract-cancellation records. Each method awaits one call and
 * returns its result unchanged. Writes and new-record setup go to the business layer: Persist and
 * GetNew build a fresh ContractCancelBE per call, while Delete and DeleteById use its shared
 * Instance. Reads, stepping from one record to the next and filtered searches go straight to a new
 * ContractCancelDAO and skip the business layer. The nested ContractCancelSearch carries the
 * filter values that GetContractsCancelBy unpacks into positional DAO arguments.
 */
using Business.Maintenance;
using Data.DAO.Maintenance;
using Data.VO.Maintenance;

namespace FDM.Maintenance
{
    public class ContractCancelFDM : FDMBase
    {
        public async Task<string> Persist(ContractCancelVO contractCancel)
        {
            return await new ContractCancelBE().Persist(contractCancel);
        }

        /// <summary>
        /// Hands the given record to the BE's GetNewCode and returns the VO that call yields, so
        /// callers should use the returned VO rather than assume the argument changed in place.
        /// </summary>
        public async Task<ContractCancelVO> GetNew(ContractCancelVO contractCancel)
        {
            return await new ContractCancelBE().GetNewCode(contractCancel);
        }

        public async Task<string> Delete(ContractCancelVO contractCancel)
        {
            return await ContractCancelBE.Instance.Delete(contractCancel);
        }

        public async Task<string> DeleteById(Guid contractCancelId)
        {
            return await ContractCancelBE.Instance.DeleteById(contractCancelId);
        }

        /// <summary>
        /// The neighbour is found relative to the record passed in, and a null result is passed
        /// through unchanged, so callers must handle it.
        /// </summary>
        public async Task<ContractCancelVO?> GetPreviousContractCancel(ContractCancelVO contractCancel)
        {
            return await new ContractCancelDAO().GetPreviousContractCancel(contractCancel);
        }

        public async Task<ContractCancelVO?> GetNextContractCancel(ContractCancelVO contractCancel)
        {
            return await new ContractCancelDAO().GetNextContractCancel(contractCancel);
        }

        public async Task<ContractCancelVO?> GetContractCancelById(Guid contractCancelId)
        {
            return await new ContractCancelDAO().GetContractCancelById(contractCancelId);
        }

        public async Task<ContractCancelVO?> GetGetContractCancelFirst()
        {
            return await new ContractCancelDAO().GetGetContractCancelFirst();
        }

        public async Task<ContractCancelVO?> GetGetContractCancelLast()
        {
            return await new ContractCancelDAO().GetGetContractCancelLast();
        }

        public class ContractCancelSearch : BaseFromToSearch
        {
            public string? FromCode { get; set; }
            public int FromNumber { get; set; }
            public int ToNumber { get; set; }
            public string? SpecialNumber { get; set; }
            public DateTime DateFrom { get; set; }
            public DateTime DateTo { get; set; }
            public MaintenanceContractVO? MaintenanceContract { get; set; }

        }
        /// <summary>
        /// Only the fields declared on ContractCancelSearch are forwarded, in the DAO's positional
        /// order. FromNumber and ToNumber are both int, and DateFrom and DateTo are both DateTime,
        /// so a change to the DAO signature must keep this order or the bounds would swap without a
        /// compile error.
        /// </summary>
        public async Task<IList<ContractCancelVO>?> GetContractsCancelBy(ContractCancelSearch search)
        {


            return await new ContractCancelDAO().GetContractsCancelBy(
                     search.FromCode
                    , search.FromNumber
                    , search.ToNumber
                    , search.SpecialNumber
                    , search.DateFrom
                    , search.DateTo
                    , search.MaintenanceContract
                    );
        }
    }
}
