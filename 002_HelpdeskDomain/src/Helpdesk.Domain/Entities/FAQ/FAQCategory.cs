namespace Helpdesk.Domain.Entities.FAQ
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("t_faq_category")]
    public class FAQCategory : IEntity
    {
        [DisplayName("ID")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("category_desc")]
        public virtual string categoryDesc { get; set; }

        public virtual ICollection<FAQCategoryQuestion> questions { get; set; }
    }
}
