/*
 * Maps one row of lt_report_tab_cols, pairing a required columnName with an actualColumnName under
 * the table that tableId names.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Helpdesk.Domain.Entities.Reports
{
    [Table("lt_report_tab_cols")]
    public class ReportTableColumns : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DisplayName("ID")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int ID { get; set; }

        /// <summary>
        /// It is a plain int bound to colTable, so every column row must belong to an existing
        /// ReportTableList row.
        /// </summary>
        [Column("table_id")]
        [ForeignKey("colTable")]
        public virtual int tableId { get; set; }

        [Column("column_name")]
        [Required]
        public virtual string columnName { get; set; }

        [Column("actual_column_name")]
        [Required]
        public virtual string actualColumnName { get; set; }

        public virtual ReportTableList colTable { get; set; }
    }
}
