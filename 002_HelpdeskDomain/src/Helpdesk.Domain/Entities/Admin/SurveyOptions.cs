namespace Helpdesk.Domain.Entities.Admin
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_survey_options")]
    public class SurveyOptions : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Column("option_text")]
        public virtual string optionText { get; set; }

        [Column("option_type_id"), ForeignKey("optionType")]
        public virtual int optionTypeId { get; set; }

        public virtual SurveyOptionTypes optionType { get; set; }

        public virtual IEnumerable<SurveyQuestions> questions { get; set; }

        public virtual ICollection<SurveyQuestionOptions> surveyQuestionOptions { get; set; }
    }
}
