using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;



namespace Helpdesk.Domain.Entities.KB
{
    /// <summary>
    /// 
    /// Create below knowledgebase table in database to test:
    /// 
	/// CREATE TABLE [dbo].[t_knowledgebase](
	///	[ID] [int] IDENTITY(1,1) NOT NULL,
	///	[title] [varchar](200) NOT NULL,
	///	[details] [varchar](max) NOT NULL,
	///	[category_id] [int] NOT NULL,
	///	[subCategory_id] [int] NOT NULL,
	///	[admin_kb] [bit] NOT NULL,
	///	[end_user_kb] [bit] NOT NULL,
	///	[keywords] [varchar](200) NULL,
	///	[approved] [bit] NULL,
	///	[created_on] [datetime] NOT NULL,
	///	[created_by_ID] [int] NOT NULL,
	///	[modified_on] [datetime] NULL,
	///	[modified_by_ID] [int] NULL,
	///	[number_of_views] [int] NOT NULL,
	///	[rating] [int] NOT NULL,
	///	[total_raters] [int] NOT NULL,
	///	[average_rating] [decimal](3, 1) NULL
	///	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
    ///	GO
    /// Add the following as the relationship constraints:
    /// 
	///	ALTER TABLE [dbo].[t_knowledgebase] ADD  CONSTRAINT [DF__t_knowled__admin__2BC97F7C]  DEFAULT ((0)) FOR [admin_kb]
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase] ADD  CONSTRAINT [DF__t_knowled__end_u__2CBDA3B5]  DEFAULT ((0)) FOR [end_user_kb]
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase] ADD  DEFAULT ((0)) FOR [number_of_views]
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase] ADD  DEFAULT ((0)) FOR [rating]
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase] ADD  DEFAULT ((0)) FOR [total_raters]
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase]  WITH CHECK ADD  CONSTRAINT [FK_t_knowledbase_createdBy] FOREIGN KEY([created_by_ID])
	///	REFERENCES [dbo].[t_rheauser] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase] CHECK CONSTRAINT [FK_t_knowledbase_createdBy]
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase]  WITH CHECK ADD  CONSTRAINT [FK_t_knowledbase_modifiedBy] FOREIGN KEY([modified_by_ID])
	///	REFERENCES [dbo].[t_rheauser] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_knowledgebase] CHECK CONSTRAINT [FK_t_knowledbase_modifiedBy]
	///	GO
	/// </summary>
    [Table("t_knowledgebase")]
    public class KnowledgeBase : Helpdesk.Domain.Abstract.IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [DisplayName("ID")]
        public int ID { get; set; }
        
        [DisplayName("Title")]
        [Required(ErrorMessage = "Please enter the title for this KB article")]
        public virtual string title { get; set; }

        [DisplayName("Details")]
        [Required(ErrorMessage = "Please enter the KB article details")]
        public virtual string details { get; set; }

        [Required(ErrorMessage = "Please select the category related to this KB article")]
        [Column("category_id")]
        [ForeignKey("category")]
        [DisplayName("Category")]
        public virtual int categoryId { get; set; }

        [Required(ErrorMessage = "Please select the sub-category related to this KB article")]
        [Column("subCategory_id")]
        [ForeignKey("subCategory")]
        [DisplayName("Sub-Category")]
        public virtual int subCategoryId { get; set; }

        
        [Column("admin_kb")]
        [DisplayName("Technician Only")]
        public virtual bool adminKB { get; set; }
        
        [Column("end_user_kb")]
        [DisplayName("End-user Only")]
        public virtual bool endUserKB { get; set; }
        
        [DisplayName("Keywords")]
        public virtual string keywords { get; set; }
        
        [DisplayName("Approved")]
        public virtual bool? approved { get; set; }

        [Required]
        [Column("created_on")]
        public virtual DateTime createdOn { get; set; }


        /// <summary>
        /// Carries the ID of the user who created the record.
        /// </summary>
        [Required]
        [Column("created_by_ID")]
        [ForeignKey("createdByUser")]
        public virtual int createdBy { get; set; }

        [Column("modified_on")]
        public virtual DateTime? modifiedOn { get; set; }


        /// <summary>
        /// Represents the ID of the user who modified the record.
        /// Holds the value of NULL if the record has not been modified.
        /// </summary>
        [Column("modified_by_ID")]
        [ForeignKey("modifiedByUser")]
        public virtual int? modifiedBy { get; set; }

        [DisplayName("Viewed")]
        [Column("number_of_views")]
        public virtual int numberOfViews { get; set; }

        public int? rating { get; set; }
        

        [Column("total_raters")]
        public int? totalRaters { get; set; }

        [Column("average_rating")]
        public virtual decimal? averageRating { get; set; }

        public virtual ICollection<Entities.Issues.Attachment> attachments { get; set; }
        public virtual Security.CalvivelUser createdByUser { get; set; }
        public virtual Security.CalvivelUser modifiedByUser { get; set; }
        public virtual Entities.Admin.Category category { get; set; }
        public virtual Entities.Admin.Category subCategory { get; set; }
    }
}
