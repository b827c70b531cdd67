namespace Helpdesk.Domain.Entities.Forums
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;
    using Helpdesk.Domain.Entities.Admin;
    using Helpdesk.Domain.Entities.Security;

    [Table("t_forum_thread")]
    public class ForumThread : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Column("category_id"), ForeignKey("category"), Required(ErrorMessage = "You have to select a category for this thread"), DisplayName("Category")]
        public int categoryId { get; set; }

        [Required(ErrorMessage = "Author is a required field"), ForeignKey("authorUser"), Column("authorid")]
        public int authorId { get; set; }

        [Column("title"), DisplayName("Title")]
        [Required(ErrorMessage = "Please enter the title for this forum thread"), MaxLength(200)]
        public string title { get; set; }

        [DisplayName("Details")]
        [Required(ErrorMessage = "Please enter your question details")]
        public string body { get; set; }

        [Column("created_on"), Required]
        public DateTime createdDate { get; set; }

        [DisplayName("Tags/Keywords")]
        [MaxLength(200)]
        public string tags { get; set; }

        [Column("num_views"), DisplayName("Number of Views")]
        public int numberView { get; set; }

        [Column("is_email_response"), DisplayName("Do you want an email sent to you for each response?")]
        public bool isEmailReponses { get; set; }

        [Column("is_answered"), DisplayName("Answered")]
        public bool isAnswered { get; set; }

        [Column("is_duplicate"), DisplayName("Duplicate Thread")]
        public bool isDuplicate { get; set; }

        public virtual ICollection<ForumMessage> messages { get; set; }

        public virtual ForumCategory category { get; set; }

        public virtual CalvivelUser authorUser { get; set; }
    }
}
