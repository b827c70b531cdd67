namespace Helpdesk.Domain.Entities.Issues
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;
    using Helpdesk.Domain.Entities.Security;

    [Table("t_issue_progress")]
    public class IssueProgress : IEntity // Issue Notes
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [DisplayName("ID")]
        public virtual int ID { get; set; }

        [Column("comments"), Required(ErrorMessage = "Please enter your comments "), DisplayName("Comments")]
        public virtual string progressComments { get; set; }

        [Column("issue_id"), Required, ForeignKey("issue")]
        public virtual int issueId { get; set; }

        [Column("comment_by_userid"), ForeignKey("commentByUser")]
        public virtual int? commentBy { get; set; }

        [Column("comment_by_username")]
        public virtual string commentByUsername { get; set; }

        [Column("commented_on")]
        public virtual DateTime commentedOn { get; set; }

        public virtual CalvivelUser commentByUser { get; set; }

        public virtual Issue issue { get; set; }
    }
}
