/*
 * Maps one report entry to t_report_list: its display name and description, a required
 * reportSource, link and URL names, the group it belongs to, an optional user, and flags for
 * active, custom and public use.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Entities.Security;

namespace Helpdesk.Domain.Entities.Reports
{
    [Table("t_report_list")]
    public class ReportList : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DisplayName("ID")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int ID { get; set; }

        /// <summary>
        /// ForeignKey names the reportGroup navigation below; as a plain int the link is required,
        /// so every report must belong to a group.
        /// </summary>
        [Column("group_id")]
        [ForeignKey("reportGroup")]
        public virtual int groupId { get; set; }

        [Column("report_name")]
        [DisplayName("Enter the Report name")]
        [Required(ErrorMessage = "Please enter the Report Name ")]
        public virtual string reportName { get; set; }

        [Required(ErrorMessage = "Please enter the Report Name Description")]
        [Column("report_name_desc")]
        [DisplayName("A Description of this report")]
        public virtual string reportNameDesc { get; set; }

        [Column("report_url_name")]
        public virtual string reportUrlName { get; set; }

        [Required]
        [Column("report_source")]
        public virtual string reportSource { get; set; }

        [Column("report_link_name")]
        public virtual string reportLinkName { get; set; }

        /// <summary>
        /// It is nullable, so a report can exist with no user.
        /// </summary>
        [Column("userId")]
        public virtual Nullable<int> userId { get; set; }

        [Column("report_type")]
        public virtual Nullable<int> reportType { get; set; }


        /// <summary>
        /// DefaultValue is metadata read by designers and assigns nothing itself: a new instance
        /// starts with null here and in isCustomReport, and with false in isPublicReport only
        /// because that is the bool default.
        /// </summary>
        [Column("active_yn")]
        [DefaultValue(true)]
        public virtual Nullable<bool> isActive { get; set; }

        [Column("custom_report")]
        [DefaultValue(false)]
        public virtual Nullable<bool> isCustomReport { get; set; }

        [Column("is_public")]
        [DefaultValue(false)]
        [DisplayName("Available for public viewing?")]
        public virtual bool isPublicReport { get; set; }

        [Column("param_name")]
        public virtual string paramName { get; set; }

        

        public virtual ReportGroup reportGroup { get; set; }
        public virtual CalvivelUser user { get; set; }

    }
}
