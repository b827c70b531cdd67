using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities.Security;
using System.ComponentModel;
using System.Linq.Expressions;
using Helpdesk.Domain.Entities.Issues;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// Repesents an IEntity that is mapped to Escalation table.
    /// </summary>
    [Table("t_escalation")]
    public class Escalation : IEntity
    {
        /// <summary>
        /// Gets or sets the unique identifier for an escalation.
        /// </summary>
        [DisplayName("ID")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the escalation.
        /// </summary>
        [Column("escalation_name")]
        [Required]
        public virtual string name { get; set; }

        /// <summary>
        /// Gets or sets a boolean value indicating whether this escalation is enabled or not. 
        /// If true, the escalation is enabled.
        /// </summary>
        public virtual bool enabled { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for a client.
        /// </summary>
        [ForeignKey("client")]
        [Column("client_id")]
        public virtual int clientId { get; set; }

        [Column("project_id")]
        [ForeignKey("project")]
        public virtual int? projectId { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for a priority.
        /// </summary>
        [ForeignKey("priority")]
        [Column("priority_id")]
        public virtual int priorityId { get; set; }
        
        /// <summary>
        /// Gets or sets the unique identifier for a status.
        /// </summary>
        [ForeignKey("status")]
        [Column("status")]
        public virtual int? statusId { get; set; }
        
        /// <summary>
        /// Gets or sets the unique identifier for a user to whom the ticket should be escalated.
        /// </summary>
        [Column("escalate_to_ID")]
        [ForeignKey("escalateToUser")]
        [DisplayName("Escalate To")]
        public virtual int escalateTo { get; set; }
        
        /// <summary>
        /// Gets or sets the boolean value indicating where this table should be escalted
        /// only before the due date or after the due date. When true, the escalation should
        /// occur only before due date.
        /// </summary>
        [Column("is_escalate_before")]
        public virtual bool isEscalateBefore { get; set; }

        /// <summary>
        /// Gets or sets the number of hours before or after the due date the escalation should occur.
        /// </summary>
        [Column("escalation_hrs")]
        public virtual int escHours { get; set; }

        [Column("esc_duration_date")]
        public virtual int escDurationDate { get; set; }

        [NotMapped]
        public virtual EscalationDurationBaseType escDurationDateBase {
            get { return (EscalationDurationBaseType)escDurationDate; }
            set { escDurationDate = (int)value; }
        }

        /// <summary>
        /// Gets or sets the unique identifier for a notification that should be 
        /// generated upon escalation.
        /// </summary>
        [Column("notif_id")]
        public virtual int notificationId { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for a escalation level in a cycle. 
        /// (1,2,or 3).
        /// </summary>
        [Column("esc_level")]
        public virtual int escLevel { get; set; }

        /// <summary>
        /// Gets the IssueStatus object.
        /// </summary>
        public virtual IssueStatus status { get; set; }

        /// <summary>
        /// Gets the Priority object.
        /// </summary>
        public virtual Priority priority { get; set; }

        /// <summary>
        /// Gets the Project object.
        /// </summary>
        public virtual Project project { get; set; }

        /// <summary>
        /// Gets the client object.
        /// </summary>
        public virtual Client client { get; set; }

        /// <summary>
        /// Gets the Notification object.
        /// </summary>
        public virtual Notification notification { get; set; }

        /// <summary>
        /// Gets the User object to whom the notification needs to be escalated.
        /// </summary>
        public virtual CalvivelUser escalateToUser { get; set; }
    }

    /// <summary>
    /// The ticket date that the escalation hours are counted before or after.
    /// </summary>
    public enum EscalationDurationBaseType
    {
        TargetResolutionDate = 0,
        IdentifiedDate = 1
    }
}
