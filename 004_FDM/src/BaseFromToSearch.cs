using System;
using Data;
using Data.VO.Commons;
using Data.VO.HR;
using Data.CommonMethods;
namespace FDM
{
    public class BaseFromToSearch
    {
        #region Variables
        protected DateTime _from;
        protected DateTime _to;
        private BranchVO _branch;
        /// <summary>
        /// Set once Branch is assigned null, so the getter can return null instead of falling back
        /// to the user's branch.
        /// </summary>
        private bool branchIsNull = false;
        #endregion

        #region Properties

        public DateTime From
        {
            // Drops the time of day, so a stored 14:30 reads back as 00:00:00 on the same day.
            get { return new DateTime(_from.Year, _from.Month, _from.Day, 0, 0, 0); }
            set { _from = value; }
        }

        public DateTime To
        {
            // Moves the stored day to its last second, 23:59:59, so the range covers the whole end
            // day.
            get { return new DateTime(_to.Year, _to.Month, _to.Day, 23, 59, 59); }
            set { _to = value; }
        }

        public string Code { get; set; }

        public BranchVO Branch
        {
            get
            {

                // When the user has a branch, a stored branch that differs from it, or an explicit
                // null, is returned; otherwise the user's branch is. Without a user branch, the
                // stored value is also written to SearchParameterVO.Instance.Branch.
                if (AppBaseEntity.Instance.UserCurrentStatic.Branch != null)
                {
                    if ((_branch != null && AppBaseEntity.Instance.UserCurrentStatic.Branch.Id != _branch.Id))
                        return _branch;
                    if (branchIsNull)
                        return _branch;
                    return AppBaseEntity.Instance.UserCurrentStatic.Branch;
                }
                else
                    return SearchParameterVO.Instance.Branch = _branch;
            }
            set
            {
                _branch = value;
                if (_branch == null)
                    branchIsNull = true;
            }
        }
        #endregion
        public BaseFromToSearch()
        {
            // Through From and To, these defaults read as midnight seven days ago to 23:59:59
            // tomorrow.
            _from = DateTime.Now.AddDays(-7);
            _to = DateTime.Now.Date.AddDays(1);
        }
    }

    public class BaseFromToSearchWithEmployee : BaseFromToSearch
    {

        #region Variables
        private EmployeeVO _employee;
        #endregion
        #region Properties
        public EmployeeVO Employee
        {
            get
            {
                try
                {
                    // On the web, when an online user key exists and that user is service
                    // personnel, their own employee is returned and the setter is ignored. Any
                    // exception falls back to the stored value.
                    if (UserSessionManager.RuntimePlatform == Data.CommonMethods.RuntimePlatforms.Web && OnlineUserSessionManager.IskeyExist && OnlineUserSessionManager.CurrentOnlineUser.UserKind == Data.VO.Online.OnlineUserVO.OnlineUserKind.ServicePersonel)
                    {
                        return OnlineUserSessionManager.CurrentOnlineUser.Employee;
                    }
                    else
                        return _employee;
                }
                catch (Exception)
                {
                    return _employee;
                }
            }
            set { _employee = value; }
        }
        #endregion

    }

}
