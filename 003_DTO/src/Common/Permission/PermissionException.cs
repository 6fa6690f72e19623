/*
 * Guards methods through a MethodDecorator.Fody attribute: PermissionHandler keeps a form ID and
 * an action, and its OnEntry asks PermissionManager.CheckPermission whether the current user may
 * do that action on that form. When the answer is false, OnEntry throws PermissionException, whose
 * message and properties carry the action and a process name taken from the form ID. AllowMultiple
 * lets one method carry several checks.
 */
using System;
using Data.CommonMethods;
using Data.VO.UserAccess;
using static DTO.Common.Permission.PermissionManager;

namespace DTO.Common.Permission
{
    public class PermissionException : Exception
    {
        public ActionType Action { get; set; }
        public string Process { get; set; }
        public PermissionException(ActionType action, string process)
            : base($"You do not have the necessary permissions to perform the '{action} {process}' action.")
        {
            this.Action = action;
            this.Process = process;
        }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class PermissionHandler : Attribute, MethodDecorator.Fody.Interfaces.IMethodDecorator
    {
        
        public string FormID { get; set; }
        public ActionType Action { get; set; }
        public string Process { get; set; }
        DateTime _startTime;
        public PermissionHandler( string formID, ActionType action)
        {
            FormID = formID;
            Action = action;
            // Removes every "frm" in the ID, so "frmChequesIndex" gives "ChequesIndex" and a
            // denied View reads "'View ChequesIndex' action".
            Process = formID.Replace("frm","");
        }

        public void Init(object instance, string methodName, Type[] genericArguments)
        {
            _methodName = methodName.ToString();
        }
        string _methodName = string.Empty;
        public void OnEntry()
        {
            Console.WriteLine("Checkking Permission");
            // A false result becomes PermissionException here, but CheckPermission can also throw
            // its own exception when the form has no menu entry.
            if (!PermissionManager.CheckPermission(FormID, Action))
            {
                throw new PermissionException(Action, this.Process);
            }
        }

        public void OnExit()
        {
        }

        public void OnException(Exception exception)
        {
        }

        public void Init(object instance, System.Reflection.MethodBase method, object[] args)
        {
            
        }
    }

}
