namespace Helpdesk.Domain.Entities.Admin
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_survey_questions")]
    public class SurveyQuestions : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Column("question_text")]
        [Required(ErrorMessage = "Please enter the survey question text")]
        [MaxLength(500)]
        public virtual string questionText { get; set; }

        public virtual IEnumerable<Survey> survey { get; set; }

        public virtual ICollection<SurveyQuestionOptions> surveyQuestionOptions { get; set; }
    }
}
