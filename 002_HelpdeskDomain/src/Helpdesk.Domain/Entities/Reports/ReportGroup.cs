/*
 * Maps a named report group to t_report_groups, where orderBy sets its position and reports holds
 * the ReportList rows whose groupId points at it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Helpdesk.Domain.Entities.Reports
{
    [Table("t_report_groups")]
    public class ReportGroup : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DisplayName("ID")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int ID { get; set; }

        [DisplayName("Group Name"), Column("grp_name"), Required(ErrorMessage = "Please enter the Issue Summary ")]
        [MaxLength(50)]
        public virtual string grpName { get; set; }

        [DisplayName("Group Description"), Column("grp_desc")]
        public virtual string grpDesc { get; set; }

        /// <summary>
        /// This is a plain int, so a new group keeps 0 unless a value is set.
        /// </summary>
        [Column("order_by")]
        public virtual int orderBy { get; set; }

        /// <summary>
        /// It is virtual so a proxy can load it lazily when lazy loading is on.
        /// </summary>
        public virtual ICollection<ReportList> reports { get; set; }
    }
}
