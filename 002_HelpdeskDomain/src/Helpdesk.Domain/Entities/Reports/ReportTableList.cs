/*
 * Maps one row of lt_report_tables, pairing a required tableName with an actualTableName.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Helpdesk.Domain.Entities.Reports
{
    [Table("lt_report_tables")]
    public class ReportTableList : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DisplayName("ID")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int ID { get; set; }

        [Column("table_name")]
        [Required]
        public virtual string tableName { get; set; }

        [Column("actual_table_name")]
        [Required]
        public virtual string actualTableName { get; set; }

        /// <summary>
        /// It gathers the ReportTableColumns rows whose tableId matches this ID, and being virtual
        /// lets a proxy fill it lazily.
        /// </summary>
        public virtual ICollection<ReportTableColumns> tableColumns { get; set; }
    }
}
