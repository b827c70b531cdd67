namespace Helpdesk.Domain.Entities.Admin
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_weekend")]
    public class Weekend : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        public int weekendDay { get; set; }
    }
}
