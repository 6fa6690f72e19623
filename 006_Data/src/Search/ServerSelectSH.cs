/*
 * Carries what a selection list sends to the server: the kind of records, the typed text, ids to
 * include and narrowing filters. GetNeededSearchObjects reads SearchText, Text and IdList from it.
 */
using System;
using System.Collections.Generic;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Settings;
using Data.VO.Store;

namespace Data.Search
{
    /// <summary>What a selection list asks the server for: the kind of records, the typed text and the narrowing filters.</summary>
    public class ServerSelectSH
    {
        public SearchKinds Kind { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// When both are set, GetNeededSearchObjects uses SearchText and ignores Text.
        /// </summary>
        public string SearchText { get; set; }
        public string ReferenceName { get; set; }
        public Guid CompanyId { get; set; }
        public Guid ObjectId { get; set; }
        public Guid ItemId { get; set; }
        /// <summary>
        /// Ids listed here are returned even when their names do not contain the text; null or
        /// empty adds no id matches.
        /// </summary>
        public IList<Guid> IdList { get; set; }
        public AccountVO Account { get; set; }
        public BranchVO Branch { get; set; }
        public CustomerSupplierSettingVO CustomerSupplierSetting { get; set; }
        public ItemVO.Filters Filter { get; set; }
        public IList<InvoiceItemGroupVO> InvoiceItemGroupList { get; set; }
        public IList<OrderItemGroupVO> OrderItemGroupList { get; set; }
        public IList<UserVO> SeenUserList { get; set; }
    }
}
