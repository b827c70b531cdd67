using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    ///
    /// Create below t_sla table in database to test:
    ///
    /// CREATE TABLE [dbo].[t_sla](
    ///  [ID] [int] IDENTITY(1,1) NOT NULL,
    ///  [sla_name] [varchar](50) NOT NULL,
    ///  [subCategory_id] [int] NULL,
    ///  [category_id] [int] NULL,
    ///  [urgency_id] [int] NULL,
    ///  [priority_id] [int] NOT NULL,
    ///  [client_id] [int] NOT NULL,
    ///  [project_id] [int] NULL,
    ///  [sla_period_type] [int] NOT NULL,
    ///  [sla_period] [int] NOT NULL
    ///  ) ON [PRIMARY]
    ///
    /// GO
    /// 
    /// ALTER TABLE [dbo].[t_sla]  WITH CHECK ADD  CONSTRAINT [FK_mt_sla_catgy] FOREIGN KEY([category_id])
    /// REFERENCES [dbo].[lt_category] ([ID])
    /// GO
    /// 
    /// ALTER TABLE [dbo].[t_sla] CHECK CONSTRAINT [FK_mt_sla_catgy]
    /// GO
    /// 
    /// Add the following constraints
    /// 
    /// ALTER TABLE [dbo].[t_sla]  WITH CHECK ADD  CONSTRAINT [FK_sla_client] FOREIGN KEY([client_id])
    /// REFERENCES [dbo].[lt_client] ([ID])
    /// GO
    /// ALTER TABLE [dbo].[t_sla] CHECK CONSTRAINT [FK_sla_client]
    /// GO
    /// ALTER TABLE [dbo].[t_sla]  WITH CHECK ADD  CONSTRAINT [FK_sla_priority] FOREIGN KEY([priority_id])
    /// REFERENCES [dbo].[lt_priority] ([ID])
    /// GO
    /// ALTER TABLE [dbo].[t_sla] CHECK CONSTRAINT [FK_sla_priority]
    /// GO
    /// ALTER TABLE [dbo].[t_sla]  WITH CHECK ADD  CONSTRAINT [FK_sla_project] FOREIGN KEY([project_id])
    /// REFERENCES [dbo].[lt_project] ([ID])
    /// GO
    /// ALTER TABLE [dbo].[t_sla] CHECK CONSTRAINT [FK_sla_project]
    /// GO
    /// ALTER TABLE [dbo].[t_sla]  WITH CHECK ADD  CONSTRAINT [FK_sla_urgency] FOREIGN KEY([urgency_id])
    /// REFERENCES [dbo].[lt_urgency] ([ID])
    /// GO
    /// ALTER TABLE [dbo].[t_sla] CHECK CONSTRAINT [FK_sla_urgency]
    /// GO
    /// 
    ///	ALTER TABLE [dbo].[t_sla]  WITH CHECK ADD  CONSTRAINT [FK_t_sla_subCat] FOREIGN KEY([Subcategory_id])
	///	REFERENCES [dbo].[lt_category] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_sla] CHECK CONSTRAINT [FK_t_sla_subCat]
	///	GO
	///	ALTER TABLE [dbo].[t_sla]  WITH CHECK ADD  CONSTRAINT [FK_t_sla_category] FOREIGN KEY([category_id])
	///	REFERENCES [dbo].[lt_category] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_sla] CHECK CONSTRAINT [FK_t_sla_category]
	///	GO
	///
    /// </summary>
    [Table("t_sla")]
    public class SLA : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Column("sla_name")]
        [Required(ErrorMessage = "Please enter a name to identify this SLA")]
        public virtual string name { get; set; }

        [ForeignKey("subCategory")]
        [Column("Subcategory_id")]
        public virtual int? subCategoryID { get; set; }

        [ForeignKey("category")]
        [Column("category_id")]
        public virtual int? categoryId { get; set; }

        [ForeignKey("urgency")]
        [Column("urgency_id")]
        public virtual int? urgencyId { get; set; }

        [ForeignKey("priority")]
        [Column("priority_id")]
        [Required(ErrorMessage = "Please select the priority for this SLA")]
        public virtual int priorityId { get; set; }

        [Column("client_id")]
        [ForeignKey("client")]
        public virtual int clientId { get; set; }


        [ForeignKey("project")]
        [Column("project_id")]
        public virtual int? projectId { get; set; }

        [Column("sla_period_type")]
        public virtual int slaPeriodType { get; set; }        
        [NotMapped]
        public virtual SlaPeriodType periodType
        {
            get { return (SlaPeriodType)this.slaPeriodType; }
            set { this.slaPeriodType = (int)value; }
        }

        [Column("sla_period")]
        public virtual int period { get; set; }

        public virtual Category category { get; set; }
        public virtual Category subCategory { get; set; }
        public virtual Urgency urgency { get; set; }
        public virtual Priority priority { get; set; }
        public virtual Client client { get; set; }
        public virtual Project project { get; set; }
    }

    public enum SlaPeriodType
    {
        Minute = 0,
        Hour = 1,
        Day = 2,
        Month = 3
    }
    
}
