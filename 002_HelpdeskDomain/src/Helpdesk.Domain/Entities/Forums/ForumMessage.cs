namespace Helpdesk.Domain.Entities.Forums
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;
    using Helpdesk.Domain.Entities.Security;

    [Table("t_forum_message")]
    public class ForumMessage : IEntity
    {
        [DisplayName("ID")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity), Key]
        public int ID { get; set; }

        [Required, ForeignKey("thread"), Column("thread_id")]
        public int threadId { get; set; }

        [Column("authorid"), ForeignKey("authorUser"), Required]
        public int authorId { get; set; }

        [Column("message_body"), Required(ErrorMessage = "Please enter your reply")]
        public string msgBody { get; set; }

        [Column("created_on"), Required]
        public DateTime createdDate { get; set; }

        [Column("is_answer"), DefaultValue(false)]
        public bool isAnswer { get; set; }

        public virtual CalvivelUser authorUser { get; set; }

        public virtual ForumThread thread { get; set; }
    }
}
