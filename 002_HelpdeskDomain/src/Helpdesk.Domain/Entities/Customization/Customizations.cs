namespace Helpdesk.Domain.Entities.Customization
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("t_customizations")]
    public class Customizations : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("theme"), DisplayName("Theme")]
        public string theme { get; set; }

        [Column("analytics_code")]
        [DisplayName("Your Analytics Code (Example:google analytics).  Please do not enter the <script> tag")]
        public string analyticsCode { get; set; }

        [Column("support_url"), MaxLength(500)]
        [DisplayName("Help Desk Support URL.")]
        public string supportUrl { get; set; }

        [Column("password_expiry_days"), DisplayName("Password Expiry Days (Default 30)")]
        public int passwordExpiryDays { get; set; }

        [DisplayName("Maximum Number of Rows to return when finding matching Incidents/SRs (Default 10)")]
        [Column("max_search_results")]
        public int maxSearchResults { get; set; }

        [Column("support_email_id"), MaxLength(500)]
        [RegularExpression(@"^[a-z0-9_\+-]+(\.[a-z0-9_\+-]+)*@[a-z0-9-]+(\.[a-z0-9-]+)*\.([a-z]{2,4})$", ErrorMessage = "Please enter a valid email address")]
        [Required(ErrorMessage = "Please enter a valid email address")]
        [DisplayName("Your Support Email ID")]
        [DataType(DataType.EmailAddress)]
        public string supportEmail { get; set; }

        [DisplayName("Help Desk Support Team Name"), MaxLength(500)]
        [Column("support_team_name")]
        public string supportTeamName { get; set; }

        [Column("forum_name"), MaxLength(500), DisplayName("Forum Name")]
        public string forumName { get; set; }

        [Column("copyright_info"), DisplayName("Your Copyright Information"), MaxLength(1000)]
        public string copyrightInfo { get; set; }

        [Column("add_register_link"), DisplayName("Add Register Link to Login pages?")]
        public bool addRegisterLink { get; set; }

        [Column("default_client_id"), DisplayName("Default Client"), ForeignKey("client")]
        public int defaultClientId { get; set; }
        [DisplayName("Email Admin On Error?")]
        [Column("email_admin_on_error")]
        public bool emailAdminOnError { get; set; }

        [Column("display_custom_fields_to_client"), DisplayName("Display Custom Fields to End-Users?"),DefaultValue(true)]
        public bool displayCustomFieldsToClients { get; set; }

        [Column("default_ticket_rating_field"), DisplayName("Default string to use for ticket ratings")]
        public string defaultTicketRatingString { get; set; }

        [Column("display_all_tickets_to_tech"), DisplayName("Display all tickets to technicians?")]
        public bool displayAllTicketsToTech { get; set; }

        public virtual Helpdesk.Domain.Entities.Admin.Client client { get; set; }
    }
}
