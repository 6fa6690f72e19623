/*
 * Describes one control on an employee request form: its type, a sub-kind, its size, position and
 * visibility, and the column it binds to. The three nullable sub-kind fields are kept side by
 * side, and the Kind property reads or writes whichever one matches ControlType. Because of this,
 * ControlType has to be set before Kind is assigned. ControlData holds runtime data for the
 * control and is not persisted by the mapping.
 */
using System;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Commons;
using Data.VO.Resources;

namespace Data.VO.HR.HRCommon
{
    public class EmployeeRequestPropertyDetailVO : AppBaseEntity
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum IsStatic
        {
            [DescriptionResourceKey("")]
            Static,

            [DescriptionResourceKey("")]
            Dynamic
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ControlTypes
        {
            [DescriptionResourceKey("")]
            TextBox,

            [DescriptionResourceKey("")]
            DropDown,

            [DescriptionResourceKey("")]
            DateAndTime
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum TextKinds
        {
            [DescriptionResourceKey("")]
            TextEdit,

            [DescriptionResourceKey("")]
            MemoEdit
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DropDownKinds
        {
            [DescriptionResourceKey("")]
            Users,

            [DescriptionResourceKey("")]
            CustomerSupplier,

            [DescriptionResourceKey("")]
            Branch,

            [DescriptionResourceKey("")]
            Department,

            [DescriptionResourceKey("")]
            Employee,

            [DescriptionResourceKey("")]
            Status
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DateTimeKinds
        {
            [DescriptionResourceKey("")]
            Date,

            [DescriptionResourceKey("")]
            Time,

            [DescriptionResourceKey("")]
            DateTime
        }

        /// <summary>
        /// The property is named isStatic, which differs from its enum type IsStatic only in case.
        /// </summary>
        public virtual IsStatic isStatic { get; set; }
        public virtual ControlTypes ControlType { get; set; }
        public virtual int ControlSequence { get; set; }
        public virtual string ControlName { get; set; }
        /// <summary>
        /// Only the sub-kind that matches ControlType is used through Kind. Changing ControlType
        /// does not clear the others, so stale values can stay stored.
        /// </summary>
        public virtual TextKinds? TextKind { get; set; }
        public virtual DropDownKinds? DropDownKind { get; set; }
        public virtual DateTimeKinds? DateTimeKind { get; set; }
        /// <summary>
        /// New controls start with a width of 21 and a height of 100, as these initializers set.
        /// </summary>
        public virtual int FieldWidth { get; set; } = 21;
        public virtual int FieldHeight { get; set; } = 100;
        public virtual int X { get; set; }
        public virtual int Y { get; set; }
        public virtual bool IsReadOnly { get; set; }
        public virtual bool Show { get; set; }
        public virtual string ColumnName { get; set; }
        public virtual object ControlData { get; set; }

        /// <summary>
        /// Returns the sub-kind chosen by ControlType, boxed as Enum. For example, with DropDown
        /// and DropDownKind Branch it returns DropDownKinds.Branch. A null sub-kind boxes to null.
        /// </summary>
        public virtual Enum Kind
        {
            get
            {
                switch (this.ControlType)
                {
                    case (ControlTypes.TextBox):
                        return this.TextKind;
                    case (ControlTypes.DropDown):
                        return this.DropDownKind;
                    case (ControlTypes.DateAndTime):
                        return this.DateTimeKind;
                    default:
                        return null;
                }
            }

            // Writes the value into the sub-kind field selected by the current ControlType, so
            // ControlType must already be set. Assigning null throws, because the value is unboxed
            // to a non-nullable enum. Any other ControlType leaves all three fields unchanged.
            set
            {
                switch (this.ControlType)
                {
                    case (ControlTypes.TextBox):
                        this.TextKind = (TextKinds)value;
                        break;
                    case (ControlTypes.DropDown):
                        this.DropDownKind = (DropDownKinds)value;
                        break;
                    case (ControlTypes.DateAndTime):
                        this.DateTimeKind = (DateTimeKinds)value;
                        break;
                }
            }
        }
        public virtual EmployeeRequestPropertyVO EmployeeRequestProperty { get; set; }
    }
}
