namespace Helpdesk.Domain.Entities.Customization
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("t_custom_fields")]
    public class CustomFields : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("table_name"), MaxLength(100), DisplayName("Functional Area")]
        public string tableName { get; set; }

        [Column("column_name"), MaxLength(200), DisplayName("Custom Column Name")]
        public string columnName { get; set; }

        [Column("column_display_name"), MaxLength(500),DisplayName("Column Display Name")]
        public string columnDisplayName { get; set; }

        [Column("data_type"), MaxLength(200), DisplayName("Data Type")]
        public string dataType { get; set; }

        [Column("scale_length"), MaxLength(10), DisplayName("Field Length (for Character) or Scale (for Decimals)")]
        public string scaleLength { get; set; }

        [Column("precision"),DisplayName("Precision (for Decimal types)")]
        public int precision { get; set; }

        [Column("column_editor_type"), MaxLength(200), DisplayName("Editor to use for this column")]
        public string columnEditorType { get; set; }

        [Column("required"), DisplayName("Required?"), DefaultValue(false)]
        public bool required { get; set; }

        [Column("default_value"), DisplayName("Default Value")]
        public string defaultValue { get; set; }

        [Column("list_values"), DisplayName("List of Values for Drop-down lists")]
        public string listValues { get; set; }

        [DisplayName("Active?"), DefaultValue(true)]
        public bool active { get; set; }

        public IEnumerable<CustomFieldData> fieldData { get; set; }
    }
}
