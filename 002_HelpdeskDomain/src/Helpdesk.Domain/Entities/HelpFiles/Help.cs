namespace Helpdesk.Domain.Entities.HelpFiles
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_help")]
    public class Help : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [MaxLength(200)]
        [Required, Column("help_code")]
        public virtual string helpCode { get; set; }

        [Column("help_text"), Required]
        public virtual string helpText { get; set; }
    }
}
