namespace Helpdesk.Domain.Entities.Customization
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("t_custom_field_data")]
    public class CustomFieldData : IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }

        [DisplayName("Referenced Table ID value")]
        [Column("ref_table_id")]
        public int referencedTableID { get; set; }

        [Column("column_id"), DisplayName("Custom Column ID"), ForeignKey("custom_field")]
        public int customColumnID { get; set; }

        [Column("table_name"), MaxLength(100), DisplayName("Functional Area")]
        public string tableName { get; set; }

        [Column("data_value"), DisplayName("Value")]
        public string dataValue { get; set; }

        public CustomFields custom_field { get; set; }
    }
}
