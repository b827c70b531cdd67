namespace Helpdesk.Domain.Entities.Admin
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_survey")]
    public class Survey : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Column("survey_name")]
        [Required]
        [MaxLength(100)]
        public string surveyName { get; set; }

        [Column("survey_text")]
        [Required]
        public string surveyText { get; set; }

        public bool enabled { get; set; }

        public virtual ICollection<SurveySurveyQuestions> surveySurveyQuestions { get; set; }
    }
}
