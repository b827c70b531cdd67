namespace Helpdesk.Domain.Entities.FAQ
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("t_faq_category_question")]
    public class FAQCategoryQuestion : IEntity
    {
        [DisplayName("ID")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [ForeignKey("category")]
        [DisplayName("Category")]
        [Column("category_id")]
        public virtual int categoryCode { get; set; }

        [DisplayName("Question")]
        [Required]
        public virtual string question { get; set; }

        [Required]
        [DisplayName("Answer")]
        public virtual string answer { get; set; }

        public virtual FAQCategory category { get; set; }
    }
}
