namespace Helpdesk.Domain.Entities.Admin
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_survey_surveyQuestions")]
    public class SurveySurveyQuestions : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [ForeignKey("survey")]
        public int surveyId { get; set; }

        [ForeignKey("surveyQuestion")]
        public int surveyQuestionId { get; set; }

        [InverseProperty("surveySurveyQuestions")]
        public virtual Survey survey { get; set; }

        public virtual SurveyQuestions surveyQuestion { get; set; }
    }
}
