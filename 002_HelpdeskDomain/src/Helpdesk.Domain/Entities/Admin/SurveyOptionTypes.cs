namespace Helpdesk.Domain.Entities.Admin
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_survey_option_types")]
    public class SurveyOptionTypes : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Column("code_desc")]
        public virtual string codeDesc { get; set; }
    }
}
