using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Dashboard
{
    /// <summary>
    /// 
    /// CREATE TABLE [dbo].[t_user_dashboard_reports](
    ///  [ID] [int] IDENTITY(1,1) NOT NULL,
    ///  [userid] [int] NOT NULL,
    ///  [report_id] [int] NOT NULL,
    ///  [report_type_id] [int] NOT NULL,
    ///  [displayed] [bit] NOT NULL
    ///   ) ON [PRIMARY]
    ///
    /// GO

    ///
    ///  ALTER TABLE [dbo].[t_user_dashboard_reports]  WITH CHECK ADD  CONSTRAINT [fk_lt_dashrbd_t_user_dashboard_reports] FOREIGN KEY([report_id])
    ///  REFERENCES [dbo].[lt_dashbrd_rpts] ([ID])
    ///  GO
    ///  ALTER TABLE [dbo].[t_user_dashboard_reports] CHECK CONSTRAINT [fk_lt_dashrbd_t_user_dashboard_reports]
    ///  GO
    ///  ALTER TABLE [dbo].[t_user_dashboard_reports]  WITH CHECK ADD  CONSTRAINT [fk_reporttype_t_user_dashboard_reports] FOREIGN KEY([report_type_id])
    ///  REFERENCES [dbo].[lt_dashbrd_rpts] ([ID])
    ///  GO
    ///  ALTER TABLE [dbo].[t_user_dashboard_reports] CHECK CONSTRAINT [fk_reporttype_t_user_dashboard_reports]
    ///  GO
    ///  ALTER TABLE [dbo].[t_user_dashboard_reports]  WITH CHECK ADD  CONSTRAINT [fk_user_t_user_dashboard_reports] FOREIGN KEY([userid])
    ///  REFERENCES [dbo].[t_rheauser] ([ID])
    ///  GO
    ///  ALTER TABLE [dbo].[t_user_dashboard_reports] CHECK CONSTRAINT [fk_user_t_user_dashboard_reports]
    ///  GO
    ///
    /// </summary>
    [Table("t_user_dashboard_reports")]
    public class UserDashboardReports : Helpdesk.Domain.Abstract.IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }

        [ForeignKey("user")]
        [Required(ErrorMessage = "Please select the user")]
        [DisplayName("Username")]
        [Column("userid")]
        public virtual int UserId { get; set; }

        [ForeignKey("dashboardReport")]
        [DisplayName("Report Name")]
        [Column("report_id")]
        [Required(ErrorMessage="Please enter the name of the report")]
        public virtual int reportId { get; set; }

        [Required(ErrorMessage="Please enter the report type")]
        [DisplayName("Report Type")]
        [Column("report_type_id")]
        [ForeignKey("report_type")]
        public virtual int reportTypeId { get; set; }

        [Required]
        public virtual bool displayed { get; set; }
        
        public virtual DashboardReport dashboardReport { get; set; }
        public virtual Helpdesk.Domain.Entities.Admin.ReportType report_type { get; set; }
        public virtual Helpdesk.Domain.Entities.Security.CalvivelUser user { get; set; }

    }
}
