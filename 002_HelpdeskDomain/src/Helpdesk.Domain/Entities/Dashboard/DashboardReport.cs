using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Dashboard
{
    /// <summary>
    /// 
    /// Create below db entities to test
    /// 
    /// 
    /// CREATE TABLE [dbo].[lt_dashbrd_rpts](
	///    [ID] [int] IDENTITY(1,1) NOT NULL,
	///    [report_name] [varchar](50) NOT NULL,
	///    [report_desc] [varchar](250) NOT NULL,
	///    [report_type_id] [int] NOT NULL,
	///    [tabular_report] [bit] NOT NULL,
	///    [default_report] [bit] NOT NULL,
	///    [role_name] [varchar](100) NOT NULL,
	///    [ticket_type] [varchar](20) NOT NULL,
	///    [method_name] [varchar](200) NOT NULL
    ///    ) ON [PRIMARY]
    ///    GO
    ///    
	///    ALTER TABLE [dbo].[lt_dashbrd_rpts] ADD  CONSTRAINT [DF__lt_dashbr__tabul__2CF2ADDF]  DEFAULT ((1)) FOR [tabular_report]
	///    GO
	///    ALTER TABLE [dbo].[lt_dashbrd_rpts] ADD  DEFAULT ((0)) FOR [default_report]
	///    GO
	///    ALTER TABLE [dbo].[lt_dashbrd_rpts]  WITH CHECK ADD  CONSTRAINT [fk_reporttype_reports_lt_dashbrd_rpts] FOREIGN KEY([report_type_id])
	///    REFERENCES [dbo].[lt_report_type] ([ID])
	///    GO
	///    ALTER TABLE [dbo].[lt_dashbrd_rpts] CHECK CONSTRAINT [fk_reporttype_reports_lt_dashbrd_rpts]
	///    GO
    ///    
    ///    CREATE TABLE [dbo].[t_user_dashboard_reports](
	///  [ID] [int] IDENTITY(1,1) NOT NULL,
	///  [userid] [int] NOT NULL,
	///  [report_id] [int] NOT NULL,
	///  [report_type_id] [int] NOT NULL,
	///  [displayed] [bit] NOT NULL
    ///   ) ON [PRIMARY]
    ///
    /// GO

    ///
    ///	ALTER TABLE [dbo].[t_user_dashboard_reports]  WITH CHECK ADD  CONSTRAINT [fk_lt_dashrbd_t_user_dashboard_reports] FOREIGN KEY([report_id])
	///	REFERENCES [dbo].[lt_dashbrd_rpts] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_user_dashboard_reports] CHECK CONSTRAINT [fk_lt_dashrbd_t_user_dashboard_reports]
	///	GO
	///	ALTER TABLE [dbo].[t_user_dashboard_reports]  WITH CHECK ADD  CONSTRAINT [fk_reporttype_t_user_dashboard_reports] FOREIGN KEY([report_type_id])
	///	REFERENCES [dbo].[lt_dashbrd_rpts] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_user_dashboard_reports] CHECK CONSTRAINT [fk_reporttype_t_user_dashboard_reports]
	///	GO
	///	ALTER TABLE [dbo].[t_user_dashboard_reports]  WITH CHECK ADD  CONSTRAINT [fk_user_t_user_dashboard_reports] FOREIGN KEY([userid])
	///	REFERENCES [dbo].[t_rheauser] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_user_dashboard_reports] CHECK CONSTRAINT [fk_user_t_user_dashboard_reports]
	///	GO
	///
    /// </summary>
    [Table("lt_dashbrd_rpts")]
    public class DashboardReport : Helpdesk.Domain.Abstract.IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }

        [Required(ErrorMessage="Please enter the name of the report")]
        [Column("report_name")]
        [MaxLength(50)]
        [DisplayName("Report Name")]
        public string reportName { get; set; }

        [MaxLength(250)]
        [Column("report_desc")]
        [DisplayName("Description")]
        public string reportDesc { get; set; }
        
        [DisplayName("Report Name")]
        [Column("report_type_id")]
        [ForeignKey("reportType")]
        public int reportTypeId { get; set; }

        [Column("tabular_report")]
        [DefaultValue(true)]
        public bool tabularReport { get; set; }

        [Column("default_report")]
        [DefaultValue(false)]
        public bool defaultReport { get; set; }

        [Column("role_name")]
        [MaxLength(100)]
        public virtual string roleName { get; set; }

        [Column("ticket_type")]
        [MaxLength(20)]
        public virtual string ticketType { get; set; }

        [Column("method_name")]
        [MaxLength(200)]
        public virtual string methodName { get; set; }

        public virtual Helpdesk.Domain.Entities.Admin.ReportType reportType { get; set; }
        public virtual IList<UserDashboardReports> userDashboardReports { get; set; }
    }
}
