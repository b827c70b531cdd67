using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Helpdesk.Domain.Entities.Feedback
{
    /// <summary>
    /// Represents a user's answers to a survey.
    /// </summary>
    [Table("t_user_feedback")]
    public class UserFeedback : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("client_id")]
        public virtual int clientId { get; set; }

        [Column("feedback_date")]
        public virtual DateTime feedbackDate { get; set; }

        [Column("submitted_by_user_id")]
        public virtual int feedbackSubmittedByUserId { get; set; }

        [Column("survey_id")]
        public virtual int surveyId { get; set; }

        public virtual ICollection<UserFeedbackAnswers> feedbackAnswers { get; set; }
    }

    /// <summary>
    /// Represents the answer to one question of a survey.
    /// </summary>
    [Table("t_user_feedback_answers")]
    public class UserFeedbackAnswers : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("feedback_id")]
        [ForeignKey("feedback")]
        public virtual int feedbackId { get; set; }

        [Column("question_id")]
        public virtual int questionId { get; set; }

        public virtual string answer { get; set; }

        [InverseProperty("feedbackAnswers")]
        public virtual UserFeedback feedback { get; set; }
    }
}
