/*
 * Shared persisted state for entities: a Guid id, the editing user, the owning branch exposed as
 * Company, and an on-hold flag with the user holding it.
 */
using System;
using Data.VO.Commons;

namespace Data
{
    public class EntityBase
    {

        public virtual Guid Id { get; set; }
        private UserVO _userEdited;
        public virtual UserVO UserEdited
        {
            get { return _userEdited; }
            set { _userEdited = value; }
        }
        public virtual BranchVO Company { get; set; }

        public virtual bool IsOnHold { get; set; }

        public virtual UserVO? UserHolding { get; set; }


        public virtual SearchParameterVO? SearchParameter { get; set; }
    }
}
