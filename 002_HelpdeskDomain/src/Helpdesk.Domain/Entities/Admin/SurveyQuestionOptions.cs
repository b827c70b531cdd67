namespace Helpdesk.Domain.Entities.Admin
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_survey_question_options")]
    public class SurveyQuestionOptions : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [ForeignKey("surveyQuestion")]
        public virtual int surveyQuestionId { get; set; }

        [ForeignKey("surveyOption")]
        public virtual int surveyOptionsId { get; set; }

        public virtual SurveyQuestions surveyQuestion { get; set; }

        public virtual SurveyOptions surveyOption { get; set; }
    }
}
