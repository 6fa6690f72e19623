/*
 * Defines the shapes in which account data is read, created, edited and searched. The read shape
 * nests its parent account and its branch as full objects. The add and edit shapes refer to the
 * parent only by its long ParentNumber, so a caller sends a number rather than a nested record.
 * The read shape pairs its account-type, node-type and cash-flow enum fields from AccountVO with
 * separate string description fields.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using DTO.Models.Commons;
using static Data.VO.Accounts.AccountVO;

namespace DTO.Models.Accounts
{
    #region Gets

    public class AccountDTO : DTOBaseWithName
    {
        public virtual long Number { get; set; }
        public virtual string AccountCode { get; set; }
        /// <summary>
        /// Holds the parent as a full nested AccountDTO, so a chain of ancestors can travel in one
        /// object; with no initializer it defaults to null.
        /// </summary>
        public AccountDTO Parent { get; set; }
        public AccountVO.AccountTypes AccountType { get; set; }
        public string AccountTypeDescription { get; set; }
        public virtual AccountVO.NodeTypes Type { get; set; }
        public virtual string TypeDescription { get; set; }
        public virtual AccountVO.CashFlows CashFlow { get; set; }
        public virtual string CashFlowDescription { get; set; }
        public virtual decimal Budget { get; set; }
        public virtual bool IsAccountAllocation { get; set; }
        public virtual string Note { get; set; }
        /// <summary>
        /// Balance, credit and debit are independent settable values, and nothing in this class
        /// derives the balance from the other two.
        /// </summary>
        public virtual decimal LocalBalance { get; set; }
        public virtual decimal LocalCredit { get; set; }
        public virtual decimal LocalDebit { get; set; }
        public BranchDTO Branch { get; set; }
        public AccountDTO() : base() { }

    }
    public class AccountGet
    {
        public long Number { get; set; }
    }

    #endregion

    #region Adds

    public class AccountAdd : AddBaseWithName
    {
        public virtual long Number { get; set; }
        public virtual string AccountCode { get; set; }
        /// <summary>
        /// The parent is given by number only, unlike the nested AccountDTO.Parent on the read
        /// shape.
        /// </summary>
        public long ParentNumber { get; set; }
        public AccountVO.AccountTypes AccountType { get; set; }
        public virtual AccountVO.NodeTypes Type { get; set; }
        public virtual AccountVO.CashFlows CashFlow { get; set; }
        public virtual decimal Budget { get; set; }
        public virtual string Note { get; set; }

    }

    #endregion

    #region Edits

    /// <summary>
    /// Unlike AccountAdd, this has no base class and no node-type field, so the two name fields are
    /// declared directly here.
    /// </summary>
    public class AccountEdit
    {
        public virtual long Number { get; set; }

        public virtual string AccountCode { get; set; }
        public string LocalName { get; set; }
        public string EnglishName { get; set; }
        public long ParentNumber { get; set; }
        public AccountVO.AccountTypes AccountType { get; set; }
        public virtual AccountVO.CashFlows CashFlow { get; set; }


        public virtual decimal Budget { get; set; }
        public virtual bool IsAccountAllocation { get; set; }
        public virtual string Note { get; set; }
    }

    #endregion

    #region Searches

    /// <summary>
    /// Adds no fields of its own, so paging and filtering come entirely from SearchPagedBase.
    /// </summary>
    public class AccountSearch : SearchPagedBase
    {
        public AccountSearch() : base() { }
    }

    #endregion
}
