/*
 * Describes built-in request form controls by name, English and local caption, control type and
 * one optional sub-kind, and carries a control's value by name in DynamicControlData. Constructors
 * that omit controlName build it from a type prefix and the English name with spaces removed.
 */
using Data.VO.Commons;

namespace Data.VO.HR.HRCommon
{
    public class StaticControl
    {
        /// <summary>
        /// Takes the control name as given; controlType defaults to TextBox.
        /// </summary>
        public StaticControl(string controlName, string englishName, string localName, EmployeeRequestPropertyDetailVO.ControlTypes controlType = EmployeeRequestPropertyDetailVO.ControlTypes.TextBox)
        {
            ControlName = controlName;
            EnglishName = englishName;
            LocalName = localName;
            ControlType = controlType;
        }
        public StaticControl(string englishName, string localName, EmployeeRequestPropertyDetailVO.ControlTypes controlType = EmployeeRequestPropertyDetailVO.ControlTypes.TextBox)
        {
            // Always uses the "tb" prefix even when controlType is DropDown or DateAndTime; a null
            // englishName throws here.
            ControlName = "tb" + englishName.Replace(" ", "");
            EnglishName = englishName;
            LocalName = localName;
            ControlType = controlType;
        }
        /// <summary>
        /// Forces TextBox and sets only TextKind, leaving the dropdown and date kinds null.
        /// </summary>
        public StaticControl(string englishName, string localName, EmployeeRequestPropertyDetailVO.TextKinds textKind)
        {
            ControlName = "tb" + englishName.Replace(" ", "");
            EnglishName = englishName;
            LocalName = localName;
            ControlType = EmployeeRequestPropertyDetailVO.ControlTypes.TextBox;
            TextKind = textKind;
        }
        /// <summary>
        /// Forces DropDown and sets only DropDownKinds, leaving TextKind and DateTimeKind null.
        /// </summary>
        public StaticControl(string controlName, string englishName, string localName, EmployeeRequestPropertyDetailVO.DropDownKinds dropDownKinds)
        {
            ControlName = controlName;
            EnglishName = englishName;
            LocalName = localName;
            ControlType = EmployeeRequestPropertyDetailVO.ControlTypes.DropDown;
            DropDownKinds = dropDownKinds;
        }
        public StaticControl(string englishName, string localName, EmployeeRequestPropertyDetailVO.DropDownKinds dropDownKinds)
        {
            // Example: "Job Title" becomes "cbJobTitle".
            ControlName = "cb" + englishName.Replace(" ", "");
            EnglishName = englishName;
            LocalName = localName;
            ControlType = EmployeeRequestPropertyDetailVO.ControlTypes.DropDown;
            DropDownKinds = dropDownKinds;
        }
        /// <summary>
        /// Forces DateAndTime and sets only DateTimeKind.
        /// </summary>
        public StaticControl(string controlName, string englishName, string localName, EmployeeRequestPropertyDetailVO.DateTimeKinds dateTimeKind)
        {
            ControlName = controlName;
            EnglishName = englishName;
            LocalName = localName;
            ControlType = EmployeeRequestPropertyDetailVO.ControlTypes.DateAndTime;
            DateTimeKind = dateTimeKind;
        }
        public StaticControl(string englishName, string localName, EmployeeRequestPropertyDetailVO.DateTimeKinds dateTimeKind)
        {
            // Example: "Start Date" becomes "dtStartDate".
            ControlName = "dt" + englishName.Replace(" ", "");
            EnglishName = englishName;
            LocalName = localName;
            ControlType = EmployeeRequestPropertyDetailVO.ControlTypes.DateAndTime;
            DateTimeKind = dateTimeKind;
        }

        public string ControlName { get; set; }

        public string EnglishName { get; set; }

        public string LocalName { get; set; }

        public EmployeeRequestPropertyDetailVO.ControlTypes ControlType { get; set; }

        /// <summary>
        /// TextKind, DropDownKinds and DateTimeKind are nullable so that a control carries only the
        /// sub-kind matching its ControlType.
        /// </summary>
        public EmployeeRequestPropertyDetailVO.TextKinds? TextKind { get; set; }

        public EmployeeRequestPropertyDetailVO.DropDownKinds? DropDownKinds { get; set; }

        public EmployeeRequestPropertyDetailVO.DateTimeKinds? DateTimeKind { get; set; }
    }

    /// <summary>
    /// Pairs a control name with its value, typed as object so any control's data fits, and an
    /// optional dropdown kind.
    /// </summary>
    public class DynamicControlData
    {
        public string ControlName { get; set; }

        public object ControlData { get; set; }
        public virtual EmployeeRequestPropertyDetailVO.DropDownKinds? DropDownKind { get; set; }
    }
}
