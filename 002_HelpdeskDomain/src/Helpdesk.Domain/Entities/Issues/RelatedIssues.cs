using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Helpdesk.Domain.Entities.Issues
{
    /// <summary>
    /// 
    /// CREATE TABLE [dbo].[t_related_issues](
    /// [ID] [int] IDENTITY(1,1) NOT NULL,
    /// [parent_issue_id] [int] NOT NULL,
    /// [related_issue_id] [int] NOT NULL
    /// ) ON [PRIMARY]
    ///
    /// GO

    ///
    ///	ALTER TABLE [dbo].[t_related_issues]  WITH CHECK ADD  CONSTRAINT [FK_t_related_issues_t_issue] FOREIGN KEY([parent_issue_id])
	///	REFERENCES [dbo].[t_issue] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_related_issues] CHECK CONSTRAINT [FK_t_related_issues_t_issue]
	///	GO
	///	ALTER TABLE [dbo].[t_related_issues]  WITH CHECK ADD  CONSTRAINT [FK_t_related_issues_t_issue1] FOREIGN KEY([related_issue_id])
	///	REFERENCES [dbo].[t_issue] ([ID])
	///	GO
	///	ALTER TABLE [dbo].[t_related_issues] CHECK CONSTRAINT [FK_t_related_issues_t_issue1]
	///	GO
    ///
    /// </summary>>
    [Table("t_related_issues")]
    public class RelatedIssues : Helpdesk.Domain.Abstract.IEntity
    {
        [DisplayName("ID")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("parent_issue_id")]
        [DisplayName("Parent Issue")]
        [ForeignKey("parentIssue")]
        [Required]
        public int parentIssueId { get; set; }

        [Required]
        [ForeignKey("relatedIssue")]
        [Column("related_issue_id")]
        [DisplayName("Related Issue")]
        public int relatedIssueId { get; set; }

        [InverseProperty("parentOfIssues")]
        public virtual Issue parentIssue { get; set; }

        [InverseProperty("relatedToIssues")]
        public virtual Issue relatedIssue { get; set; }
    }
}
