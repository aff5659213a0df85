using System;
namespace OfficeSuite.Organizer.Data
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ColumnTypeAttribute : Attribute
    {
        /// <summary>
        /// Marks a field whose column type is given for the generated storage code; initOnly fields
        /// are set only when the entity is loaded.
        /// </summary>
        public ColumnTypeAttribute(Type columnType, bool initOnly = false)
        {
            ColumnType = columnType;
            InitOnly = initOnly;
        }

        public Type ColumnType { get; }

        /// <summary>
        /// Init only members are only set once, when the entity is initialized from the database.
        /// 
        /// For example: createdAt and updatedAt should be init-only. There is no point in modifying the createdAt member after the entity has been instantiated.
        /// </summary>
        public bool InitOnly { get; }
        /// <summary>
        /// Visibility, documentation text and change-callback generation for the generated member.
        /// </summary>
        public MemberAccess SetVisibility { get; set; }
        public string? Documentation { get; set; }
        public bool GeneratePropertyChangedCallback { get; set; }
    }
}
